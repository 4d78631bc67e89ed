/*
 * A popup for combining items. OnShow reads the compose id, fetches the "Item:compose" port, hooks
 * the progress bar and calls Init. Init computes how many combinations the bag allows, lists the
 * ingredients, sets the bar range from 0 to that maximum and picks the button label. The compose
 * button either opens the store, when nothing can be combined and the result item allows buying,
 * or queues a reward animation and sends a request for the bar's count. On success the animation
 * plays, a toast is shown and the popup closes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UI;

public class ItemComposePopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public long itemcomposeid;
    }

    private long composeid;
    private ItemComposeInfo composeInfo;
    private HubPort mItemCompose;
    bool gotoBuy = false;
    int selectedNum = 0;
    int maxcancompose = 0;

    public Icon tarItem;
    public UILabel tarNum;
    public StandardProgressBar spb;
    public GameObject itemsmore;
    public GameObject itemsless;
    public UIScrollView scrollview;
    public UIGrid scrollroot;
    public UIGrid notscrollroot;
    public Icon itemtemplate;
    public UIButton useBtn;
    public UILabel notEnoughTips;
    public UILabel buttonLabel;

    private void Init()
    {
        composeInfo = ConfigManager.inst.DB_ItemCompose.GetItemComposeInfo(composeid);
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem((int)composeInfo.compose_result_item_id);
        // A positive gotoBuy value enables the store path, which is used when the maximum is 0.
        gotoBuy = info.gotoBuy > 0;
        tarItem.SetData(info.ImagePath, new string[2] { info.LocName, info.LocDescription });
        maxcancompose = GetMaxCanCompose();
        // The target label starts at the maximum. For example, a maximum of 3 with a result value
        // of 2 shows "6".
        tarNum.text = (maxcancompose * composeInfo.compose_result_item_value).ToString();
        ArrangeItems();

        spb.Init(0, maxcancompose);
        if (maxcancompose == 0 && gotoBuy)
        {
            // Only the store case enables the button here. Otherwise it waits for a bar change.
            useBtn.isEnabled = true;
            buttonLabel.text = Utils.XLAT("id_uppercase_get_more");
        }
        else
        {
            buttonLabel.text = Utils.XLAT("event_synthesize_button");
        }

        notEnoughTips.gameObject.SetActive(maxcancompose == 0);
    }

    private void ArrangeItems()
    {
        // More than three ingredients go into the scrolling grid; three or fewer use the fixed
        // grid.
        if (composeInfo.ComposeItems.Count > 3)
        {
            itemsmore.SetActive(true);
            itemsless.SetActive(false);
            GenerateItems(scrollroot.transform);
            scrollroot.Reposition();
            scrollview.ResetPosition();
        }
        else
        {
            itemsmore.SetActive(false);
            itemsless.SetActive(true);
            GenerateItems(notscrollroot.transform);
        }
        // The template is hidden only after cloning, so clones keep the template's active state.
        itemtemplate.gameObject.SetActive(false);
    }

    private void GenerateItems(Transform parent)
    {
        foreach (KeyValuePair<long, int> kvp in composeInfo.ComposeItems)
        {
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem((int)kvp.Key);
            int hasitemnum = ItemBag.Instance.GetItemCount((int)kvp.Key);
            // Shows owned over needed, for example "2/5", wrapped in NGUI colour tags when there
            // are too few.
            StringBuilder sb = new StringBuilder(hasitemnum + "/" + kvp.Value);
            if (hasitemnum < kvp.Value)
            {
                sb.Insert(0, "[ff0000]");
                sb.Append("[-]");
            }
            GameObject obj = GameObject.Instantiate(itemtemplate.gameObject) as GameObject;
            obj.transform.parent = parent;
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<Icon>().SetData(info.ImagePath, new string[1] { sb.ToString() });
        }
    }

    private int GetMaxCanCompose()
    {
        // The result is the minimum over ingredients of owned divided by needed, rounded down. For
        // example, 7/3 gives 2 and 10/2 gives 5, so the result is 2. An empty ingredient list
        // returns int.MaxValue.
        int result = int.MaxValue;
        foreach (KeyValuePair<long, int> kvp in composeInfo.ComposeItems)
        {
            int hasitemnum = ItemBag.Instance.GetItemCount((int)kvp.Key);
            int cancompose = hasitemnum / kvp.Value;
            if (cancompose < result)
            {
                result = cancompose;
            }
        }
        return result;
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.CloseTopPopup();
    }

    public void OnComposeBtnPressed()
    {
        // When nothing can be combined and the item allows buying, the button leads to the store
        // instead.
        if (maxcancompose == 0 && gotoBuy)
        {
            Utils.ShowIAPStore();
            UIManager.inst.ClosePopup(this.ID, null);
            return;
        }
        RewardsCollectionAnimator.Instance.Clear();
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem((int)composeInfo.compose_result_item_id);
        ItemRewardInfo.Data showdata = new ItemRewardInfo.Data();
        // The reward animation is queued with the total result count before the request is sent,
        // and it plays only in the response callback.
        showdata.count = (int)(spb.CurrentCount * composeInfo.compose_result_item_value);
        showdata.icon = info.ImagePath;
        RewardsCollectionAnimator.Instance.items.Add(showdata);

        Hashtable postData = new Hashtable();
        postData.Add("compose_id", composeInfo.internalId);
        // The amount sent is the number of combinations chosen on the bar; the animation count
        // above multiplies it by the result value.
        postData.Add("amount", spb.CurrentCount);
        mItemCompose.SendRequest(postData, (bool ret, object d) =>
        {
            // The success handling runs only when ret is true.
            if (!ret)
            {
                RewardsCollectionAnimator.Instance.Clear();
                return;
            }
            // Plays the queued reward entry; the failure path clears the queue instead.
            RewardsCollectionAnimator.Instance.CollectItems(false);
            UIManager.inst.ShowBasicToast("toast_event_synthesis_success");
            UIManager.inst.CloseTopPopup();
        }, true);
    }

    private void OnProcessBarChange(int value)
    {
        tarNum.text = (value * composeInfo.compose_result_item_value).ToString();
        // With 0 selected, the button stays enabled only for the store case.
        if (value == 0)
        {
            if (maxcancompose == 0 && gotoBuy)
            {
                useBtn.isEnabled = true;
            }
            else
            {
                useBtn.isEnabled = false;
            }
        }
        else
        {
            useBtn.isEnabled = true;
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        composeid = (orgParam as Parameter).itemcomposeid;
        mItemCompose = MessageHub.inst.GetPortByAction("Item:compose");
        spb.onValueChanged += OnProcessBarChange;
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        // Unhooks before base.OnHide so a reopened popup does not receive the handler twice.
        spb.onValueChanged -= OnProcessBarChange;
        base.OnHide(orgParam);
    }
}

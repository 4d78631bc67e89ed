/*
 * Shows an item the player must spend, with the owned count against the required count. When
 * enough is owned, the action button uses needvalue of the item; otherwise it closes all popups
 * and opens the runes view from the HUD. Pressing the icon starts a delayed item tip, releasing
 * stops it, and clicking shows it at once. After a use, the caller's callback gets the result and
 * the popup closes, releasing its icon.
 */
using UnityEngine;
using System.Collections;
using UI;

public class UseItemCannotGoldPopup: Popup {

	public class Parameter: Popup.PopupParameter {
		public string titleText;
		public string contentText;
		public string btnText;
        /// <summary>
        /// Required count. It is compared with the bag count to colour the owned label and to pick
        /// the button action.
        /// </summary>
        public int needvalue;
		public System.Collections.Hashtable param;
		public ItemStaticInfo itemStaticInfo;
		public System.Action<bool, object> callback;
	}

	public UILabel titleLabel;
	public UILabel itemNameLabel;
	public UILabel itemDescLabel;
	public UITexture itemIconTexture;
    public UITexture backgroud;
    public Transform border;
    public UIButton actionBtn;
    public UILabel ownedValueLabel;
    public UILabel actionBtnLabel;

    private UseItemCannotGoldPopup.Parameter m_Parameter;
    private ItemStaticInfo itemStaticInfo;


    public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		m_Parameter = orgParam as UseItemCannotGoldPopup.Parameter;
        itemStaticInfo = m_Parameter.itemStaticInfo;
        UpdateUI ();
	}


    public void OnItemPress()
    {
        Utils.DelayShowTip(itemStaticInfo.internalId, border, 0L, 0L, 0);
    }

    public void OnItemRelese()
    {
        Utils.StopShowItemTip();
    }

    public void OnItemClick()
    {
        Utils.ShowItemTip(itemStaticInfo.internalId, border, 0L, 0L, 0);
    }

    private void UpdateUI()
    {
        titleLabel.text = m_Parameter.titleText;
        actionBtnLabel.text = m_Parameter.btnText;

        itemNameLabel.text = itemStaticInfo.LocName;
        Utils.SetItemBackground(backgroud, itemStaticInfo.internalId);
        Utils.SetItemName(itemNameLabel, itemStaticInfo.internalId);


        itemDescLabel.text = m_Parameter.contentText;
        int ownValue = ItemBag.Instance.GetItemCount(itemStaticInfo.internalId);
        // For example, owning 3 with needvalue 5 wraps 3 in the first colour tag, then appends
        // [-]/5, and wires the button to the store.
        string color = ownValue < m_Parameter.needvalue ? "[FF0000FF]" : "[00FF00FF]";
        ownedValueLabel.text = color + ownValue + "[-]/"+m_Parameter.needvalue;
        BuilderFactory.Instance.HandyBuild(itemIconTexture, m_Parameter.itemStaticInfo.ImagePath, null, true, false, string.Empty);
        if (ownValue < m_Parameter.needvalue)
        {
            // Handlers are cleared before adding, so only one action stays bound across repeated
            // UpdateUI calls.
            actionBtn.onClick.Clear();
            actionBtn.onClick.Add(new EventDelegate(OnIAPBtnPressed));
        }
        else
        {
            actionBtn.onClick.Clear();
            actionBtn.onClick.Add(new EventDelegate(OnUseBtnPressed));
        }
    }

    public void OnIAPBtnPressed()
    {
        //跳转至充值界面
        OpenIAPStore();
    }

    public void OpenIAPStore()
    {
        UIManager.inst.CloseAllPopup(null);
        UIManager.inst.publicHUD.OnRunesClicked();
    }

	public void OnUseBtnPressed() {
        ItemBag.Instance.UseItem(itemStaticInfo.ID, m_Parameter.param, (bool arg1, object arg2) => {
            OnUse(arg1, arg2);
        },m_Parameter.needvalue);
    }

    public void OnUse(bool arg1, object arg2)
    {
        if (m_Parameter.callback != null)
        {
            m_Parameter.callback(arg1, arg2);
        }
        OnCloseButtonClick();
    }

    public void OnCloseButtonClick() {
        // Releases the icon built in UpdateUI and unbinds the button before closing.
        BuilderFactory.Instance.Release(itemIconTexture);
        actionBtn.onClick.Clear();
        UIManager.inst.ClosePopup(ID, null);
	}
}

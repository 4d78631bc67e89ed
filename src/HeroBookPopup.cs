/*
 * Lists every parliament hero in a scrollable grid. OnShow loads the item prefab and asks the
 * server for the hero list. Only a successful reply calls UpdateUI, which destroys the previous
 * items and creates one per config hero, ordered by quality. Each item is greyed when the player
 * has no card for that hero. Clicking an item opens the detail popup for that hero's template id.
 */
using DB;
using UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroBookPopup : Popup
{
    [SerializeField]
    private UIGrid _GridContainer;
    [SerializeField]
    private UIScrollView _ScrollView;

    /// <summary>
    /// Loaded in OnShow before the request is sent, so it is set by the time the reply triggers
    /// CreateHeroBookItem.
    /// </summary>
    private GameObject _HeroBookItemTemplate;
    private List<ParliamentHeroItem> _AllParliamentHeroItem = new List<ParliamentHeroItem>();

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        _HeroBookItemTemplate = AssetManager.Instance.HandyLoad("Prefab/UI/Common/ParliamentHeroItem") as GameObject;
        RequestManager.inst.SendRequest("legend:getHeroList", (Hashtable)null, (bool result, object data) => 
        {
            if (result)
            {
                UpdateUI();
            }
        }, true);
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
    }

    public void OnButtonCloseClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }

    protected void UpdateUI()
    {
        DestroyAllHeroBookItem();

        List<ParliamentHeroInfo> _parliamentHeroInfos = ConfigManager.inst.DB_ParliamentHero.GetParliamentHeroInfoListOrderByQuality();
        foreach (ParliamentHeroInfo info in _parliamentHeroInfos)
        {
            // Copied to a local so each click handler captures its own hero id.
            int heroTemplateId = info.internalId;
            ParliamentHeroItem heroItem = CreateHeroBookItem();
            heroItem.SetData(info, true);
            // A null card means the player does not own this hero, which turns the item grey.
            LegendCardData legendCardData = DBManager.inst.DB_LegendCard.Get(PlayerData.inst.uid, info.internalId);
            if (info != null)
            {
                heroItem.SetGrey(info.quality, legendCardData == null);
            }
            heroItem.OnClickdCallback += () => 
            {
                HeroBookDetailPopup.Parameter param = new HeroBookDetailPopup.Parameter();
                param.UserId = PlayerData.inst.uid;
                param.HeroTemplateId = heroTemplateId;
                UIManager.inst.OpenPopup("ParliamentHero/HeroBookDetailPopup", param);
            };
        }

        _GridContainer.Reposition();
        _ScrollView.ResetPosition();
    }

    protected ParliamentHeroItem CreateHeroBookItem()
    {
        GameObject go = Instantiate(_HeroBookItemTemplate) as GameObject;
        go.transform.SetParent(_GridContainer.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        ParliamentHeroItem heroBookItem = go.GetComponent<ParliamentHeroItem>();
        // Forwards drags on the item to the scroll view, so the list scrolls when a drag starts on
        // an item.
        heroBookItem.SetDragScrollView(_ScrollView);
        _AllParliamentHeroItem.Add(heroBookItem);
        return heroBookItem;
    }

    protected void DestroyAllHeroBookItem()
    {
        foreach (ParliamentHeroItem obj in _AllParliamentHeroItem)
        {
            if (obj != null)
            {
                // Detached before the deferred Destroy so the grid's Reposition in UpdateUI
                // ignores the old items.
                obj.gameObject.transform.SetParent(null);
                Destroy(obj.gameObject);
            }
        }
        _AllParliamentHeroItem.Clear();
    }
}

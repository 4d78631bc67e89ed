/*
 * Shows the login announcements as a column of subject tabs beside a single content view. OnShow
 * takes the list from the parameter and builds one pooled tab per non-null item, with the first
 * item selected. A selected tab reports its index, which is looked up in itemDic to fill the title
 * and the content view. OnHide unhooks and releases the tabs, clears the list and the dictionary,
 * and hides the content view.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;

/// <summary>
/// Login announcement popup.
/// </summary>
public class LoginAnnouncementPopup : Popup
{
	public class Parameter : PopupParameter
	{
		public List<AnnouncementData> dataList;
	}

	public UILabel title;
	public GameObject tabPrefab;
	public GameObject tabRoot;
	public UITable tabTable;
	public UIScrollView scrollView;
	public AnnouncementItemRender announcementItemRender;   

	private List<AnnouncementData> dataList;
    private GameObjectPool objPool = new GameObjectPool();

    private Dictionary<int, AnnouncementData> itemDic = new Dictionary<int, AnnouncementData>();
    private List<AnnounceSubjectTabRender> itemList = new List<AnnounceSubjectTabRender>();

	private void UpdateUI()
	{
		UpdateSubjectTabs();
	}

	private void UpdateSubjectTabs()
	{
		if (dataList != null && dataList.Count > 0) 
		{
			for (int index = 0; index < dataList.Count; index ++) 
			{
				AnnouncementData data = dataList [index];

				if (data != null) 
				{
					// The tab index is the item's position in dataList, so null items leave gaps
					// in the indices rather than shifting later tabs.
					GenerateSubjectTab (data, index, index == 0);
				}
			}

			RepositionContainer ();
		}
	}

	private void GenerateSubjectTab(AnnouncementData data, int tabIndex, bool defaultSelected)
  	{
        objPool.Initialize(tabPrefab, tabRoot);
        GameObject childItem = objPool.AddChild(tabTable.gameObject);
        NGUITools.SetActive(childItem, true);
        AnnounceSubjectTabRender tabRender = childItem.GetComponent<AnnounceSubjectTabRender>();

		if (null != tabRender) 
		{
            // Dictionary.Add throws on a repeated index, so tabs are built once per show; OnHide
            // clears itemDic before the next one.
            itemDic.Add(tabIndex, data);
            // Subscribing before SetData matters: the default-selected tab fires
            // OnCurrentCatalogClicked inside SetData, which fills the content view for the first
            // item straight away.
            tabRender.OnCurrentCatalogClicked += OnSubjectTabClicked;
			tabRender.SetData(data.subject, tabIndex, defaultSelected);
            itemList.Add(tabRender);
		}
	}

	private void OnSubjectTabClicked(int tabIndex)
  	{
        if (itemDic.ContainsKey(tabIndex))
        {
            var data = itemDic[tabIndex];
            if (data != null)
            {
                title.text = data.subject;
                announcementItemRender.ClearData();
                announcementItemRender.FeedData(data);
                announcementItemRender.Show();
            }
        }
	}

	public void OnCloseBtnPressed()
	{
		UIManager.inst.CloseTopPopup (null);
	}

    private void ClearTabs()
  	{
		for (int index = 0; index < itemList.Count; index ++) 
		{
            itemList[index].OnCurrentCatalogClicked -= OnSubjectTabClicked;
            var itemObj = itemList[index].gameObject;
            itemObj.SetActive(false);
            objPool.Release(itemObj);
		}

		if (dataList != null) 
		{
			// When AnnouncementPopupController opens the popup, this is the same list object that
			// the payload singleton holds, so clearing it here empties that list too.
			dataList.Clear ();
			dataList = null;
		}
        itemList.Clear();
        itemDic.Clear();
        objPool.Clear();
	}

	private void RepositionContainer()
  	{
		tabTable.Reposition ();

		scrollView.ResetPosition ();
	}

	private void HideView()
  	{
		if (null != announcementItemRender) 
		{
			announcementItemRender.Hide ();
		}
	}

	public override void OnShow (UIControler.UIParameter orgParam)
  	{
		base.OnShow (orgParam);

        var parameter = orgParam as Parameter;
        if (parameter != null && parameter.dataList != null)
        {
            dataList = parameter.dataList;
        }

		UpdateUI ();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
  	{
		base.OnHide (orgParam);

        ClearTabs();

		HideView ();
	}
}

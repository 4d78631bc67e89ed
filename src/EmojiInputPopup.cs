/*
 * Emoji picker popup with two tabs. Tab 0 lays out the type-0 emojis over swipeable pages with a
 * page indicator, and tab 1 shows the favourites on a single page with the indicator hidden. Both
 * tabs share one pool of EmojiPage objects under the grid and hide all of them before drawing.
 * Opening the popup wires the callbacks and selects tab 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EmojiInputPopup :UI.Popup{
	public const string POPUP_TYPE = "Emoji/EmojiInputPopup";
	public UIScrollView scrollView;
	public UIGrid grid;
	public EmojiPage pageTemplate;
	public EmojiIndex emojiIndex;
	public UICenterOnChild centerOnChild;
	public PageTabsMonitor pageTabsMonitor;
	bool showNormal;

	/// <summary>
	/// No extra fields; the popup needs no input beyond the base parameter.
	/// </summary>
	public class Parameter : UI.Popup.PopupParameter{}

	public override void OnOpen(UI.UIControler.UIParameter orgParam){
		base.OnOpen(orgParam);

		Init();
	}
	public override void OnClose(UI.UIControler.UIParameter orgParam){
		base.OnClose(orgParam);
	}
	public void OnNormalClick(){
		pageTabsMonitor.SetCurrentTab(0, true);
	}
	public void OnFavClick(){
		pageTabsMonitor.SetCurrentTab(1, true);
	}

	void Init(){
		// Each time the grid is laid out, the scroll view snaps back to its start so that a redraw
		// begins at the first page.
		grid.onReposition = ()=>{
			scrollView.ResetPosition();
		};
		pageTabsMonitor.onTabSelected += (obj)=>{
			if(obj == 0){
				showNormal = true;
				DrawNormal();
			}else{
				showNormal = false;
				DrawFavor();
			}
			// The page indicator is only shown for the normal tab.
			emojiIndex.gameObject.SetActive(showNormal);
		};
		pageTabsMonitor.SetCurrentTab(0, true);
	}

	List<EmojiPage> pages = new List<EmojiPage>();
	void DrawNormal(){
		List<Emoji> emojiList = EmojiManager.Instance.GetEmojiListByGroup(0);
		pages.ForEach((obj)=>obj.gameObject.SetActive(false));
		int MAXCount = pageTemplate.MAXCount;
		// Rounds up, so for example 50 emojis with MAXCount 21 give 3 pages of 21, 21 and 8.
		int pageCount = Mathf.CeilToInt(1f * emojiList.Count / MAXCount);
		for(int i = 0;i < pageCount; i++){
			EmojiPage page;
			if(i < pages.Count){
				page = pages[i];
			}else{
				page =  NGUITools.AddChild(grid.gameObject, pageTemplate.gameObject).GetComponent<EmojiPage>();
				pages.Add(page);
			}
			page.gameObject.name = i.ToString();
			page.gameObject.SetActive(true);
			// Slices this page's share of the list; on the 3rd page of the example above,
			// GetRange(42, min(50-42, 21)) takes 8 emojis.
			page.FeedContent(emojiList.GetRange(i * pageTemplate.MAXCount, Mathf.Min(emojiList.Count - i * MAXCount, MAXCount)));
		}
		emojiIndex.Init(pageCount);

		// Pages are named by their index, so the centred page's name gives the indicator position.
		centerOnChild.onCenter = (GameObject centeredObject)=>{
			int index = int.Parse(centeredObject.name);
			emojiIndex.Index = index;
		};
		// This assumes at least one page exists.
		centerOnChild.CenterOn(pages[0].transform);
		grid.repositionNow = true;

		emojiIndex.Index = 0;
	}
	void DrawFavor(){
		List<Emoji> emojiList = EmojiManager.Instance.GetFavorEmojiList();
		int MAXCount = pageTemplate.MAXCount;
		pages.ForEach((obj)=>obj.gameObject.SetActive(false));
		// Favourites always use just page 0, capped at MAXCount emojis; an empty favourites list
		// gives GetRange(0, 0), which is an empty page.
		for(int i = 0; i < 1; i++){
			EmojiPage page;
			if(i < pages.Count){
				page = pages[i];
				page.gameObject.name = i.ToString();
			}else{
				page =  NGUITools.AddChild(grid.gameObject, pageTemplate.gameObject).GetComponent<EmojiPage>();
				pages.Add(page);
			}
			page.gameObject.SetActive(true);
			page.FeedContent(emojiList.GetRange(i * pageTemplate.MAXCount, Mathf.Min(emojiList.Count - i * MAXCount, MAXCount)));
		}
		grid.repositionNow = true;
	}
}

/*
 * Lays out one page of emoji cells in a grid. FeedContent hides the existing cells, reuses or
 * clones the template for each emoji and names each cell by its index. It passes each cell the
 * template widget's size and then lays the grid out in that numeric order. MAXCount is the page
 * capacity: cells per grid line times ROW_LIMIT.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//负责显示单页表情(比如：表情界面最上方的最近使用那行表情；收藏那一行)
public class EmojiPage : MonoBehaviour{
    public UIGrid grid;

    public GameObject renderTemplate;

	public UIWidget widget;

	public int ROW_LIMIT = 3;

	List<GameObject> renders = new List<GameObject>();
	
	/// <summary>
	/// Cells beyond the new list's length stay hidden but are kept for reuse.
	/// </summary>
	public void FeedContent(List<Emoji> emojiList){
        renders.ForEach((GameObject obj)=>{
            obj.SetActive(false);
        });
		var contentWidget = renderTemplate.GetComponent<UIWidget>();
        for(int i = 0; i < emojiList.Count; i++){
            GameObject render;
            if(i < renders.Count){
                render = renders[i];
            }else{
                render = NGUITools.AddChild(grid.gameObject, renderTemplate);
                renders.Add(render);
            }
            render.SetActive(true);
            render.name = i.ToString();
            render.GetComponent<EmojiPanelContainer>().ShowEmoji(emojiList[i], contentWidget.width, contentWidget.height);
		}
		grid.sorting = UIGrid.Sorting.Custom;
		grid.onCustomSort = (Transform x, Transform y)=>{
			// Names are compared as numbers, so "10" comes after "9" instead of before "2" as a
			// string sort would place it.
			return int.Parse(x.name).CompareTo(int.Parse(y.name));
		};
		grid.Reposition();
	}

	public int MAXCount{
        get{
            // For example, 7 per line × 3 rows gives 21 emojis per page.
            return grid.maxPerLine * ROW_LIMIT;
        }
    }
}

/*
 * Page indicator made of toggles. Init hides every existing toggle, then reuses or clones one per
 * page and names it by its index; extra toggles stay hidden in the list. Setting Index turns every
 * toggle off and then turns one on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EmojiIndex : MonoBehaviour {
    public UIGrid grid;

    public GameObject toggleTemplate;

    List<UIToggle> toggleList = new List<UIToggle>();

    int index = 0;
    public int Index{
        get{
            return index;
        }
        set{
            index = value;
            toggleList.ForEach((obj)=>{
                obj.Set(false);
            });
            // The value must be below toggleList.Count, or the indexer throws.
            toggleList[index].Set(true);
        }
    }

    public void Init(int count){
        toggleList.ForEach((obj)=>{
            obj.gameObject.SetActive(false);
        });
        for(int i = 0; i < count; i++){
            UIToggle toggle;
            if(i < toggleList.Count){
                toggle = toggleList[i];
            }else{
                toggle = NGUITools.AddChild(grid.gameObject, toggleTemplate).GetComponent<UIToggle>();
                toggleList.Add(toggle);
            }
            toggle.gameObject.name = i.ToString();
            toggle.gameObject.SetActive(true);
        }
        // The new or reused toggles are laid out again so that hidden ones leave no gaps.
        grid.Reposition();
    }
}

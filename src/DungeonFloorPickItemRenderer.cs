/*
 * Toggle row for choosing one dungeon floor. It writes the localized floor label into two
 * desc/frame pairs and shows only one pair: index 0 when unchecked, index 1 when checked. When the
 * user changes the toggle, it reports the floor number and the new state through
 * onDungeonFloorPicked. UpdateFloorPickStatus sets the toggle from outside the row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DungeonFloorPickItemRenderer : MonoBehaviour
{
    public UILabel[] dungeonFloorDescs;
    public UISprite[] dungeonFloorFrames;
    public UIToggle dungeonFloorPickToggle;

    public Action<int, bool> onDungeonFloorPicked;

    private int _dungeonFloor;

    public void SetData(int dungeonFloor)
    {
        _dungeonFloor = dungeonFloor;
        UpdateUI();
    }

    public void UpdateFloorPickStatus(bool floorChecked)
    {
        dungeonFloorPickToggle.value = floorChecked;
        UpdateUI();
    }

    public void OnFloorPickToggleChanged()
    {
        UpdateUI();
        if (onDungeonFloorPicked != null)
        {
            onDungeonFloorPicked(_dungeonFloor, dungeonFloorPickToggle.value);
        }
    }

    private void UpdateUI()
    {
        // The floor number fills the "0" placeholder of the localized string.
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("0", _dungeonFloor.ToString());
        string floorDesc = I2.Loc.ScriptLocalization.GetWithPara("dragon_knight_dungeon_floor_num", para, true);

        // Every pair is filled and hidden first, then only the pair for the current toggle state
        // is shown. The two arrays are indexed together, so the frames array needs at least as
        // many entries as the descs array.
        for (int i = 0; i < dungeonFloorDescs.Length; i++)
        {
            dungeonFloorDescs[i].text = floorDesc;
            NGUITools.SetActive(dungeonFloorDescs[i].gameObject, false);
            NGUITools.SetActive(dungeonFloorFrames[i].gameObject, false);
        } 

        int index = dungeonFloorPickToggle.value ? 1 : 0;
        NGUITools.SetActive(dungeonFloorDescs[index].gameObject, true);
        NGUITools.SetActive(dungeonFloorFrames[index].gameObject, true);
    }
}

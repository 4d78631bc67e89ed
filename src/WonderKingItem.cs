/*
 * Renders one king history row with a portrait, name, localized rank and date. Rows for former
 * kings get grey text, while the current king's row keeps the prefab's label colors.
 */
using UnityEngine;
using System.Collections.Generic;

public class WonderKingItem : MonoBehaviour
{
    public UITexture texture;
    public UILabel rank;
    public UILabel userName;
    public UILabel time;

    public void SetData(WonderKingUIData data)
    {
        CustomIconLoader.Instance.requestCustomIcon(texture, DB.UserData.GetPortraitIconPath(data.Portrait), data.Icon, false);
        userName.text = data.UserName;
        // A light grey (177 of 255 on each channel) goes on the name and a darker grey (122) on
        // the rank and date, and only when the row is not the current king.
        Color c = new Color(177f / 255f, 177f / 255f, 177f / 255f, 1);
        if (!data.IsCurrentKing)
        {
            userName.color = c;
        }
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("0", data.Rank.ToString());
        // The rank fills parameter "0" of the localized template, and the same dictionary is then
        // cleared and reused for the date.
        rank.text = I2.Loc.ScriptLocalization.GetWithPara("throne_history_king_num", para);
        c = new Color(122f / 255f, 122f / 255f, 122f / 255f, 1f);
        if (!data.IsCurrentKing)
        {
            rank.color = c;
        }
        para.Clear();
        para.Add("0", Utils.FormatTimeYYYYMMDD(data.Time, "/"));
        time.text = I2.Loc.ScriptLocalization.GetWithPara("throne_history_king_date", para);
        if (!data.IsCurrentKing)
        {
            time.color = c;
        }
    }

    /// <summary>
    /// Releases the portrait texture requested in SetData.
    /// </summary>
    public void Clear()
    {
        BuilderFactory.Instance.Release(texture);
    }
}

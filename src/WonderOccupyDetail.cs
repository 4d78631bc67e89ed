/*
 * Fills the occupier panel for a wonder or wonder tower. It shows the tower or wonder header
 * according to the data type, and an optional colony kingdom line built from extraData. For a
 * wonder it shows the king or occupy label according to the wonder state. When an occupier exists,
 * it shows the occupier's alliance symbol and name, portrait and user name.
 */
using System.Collections;
using UnityEngine;

public class WonderOccupyDetail : MonoBehaviour
{
    public AllianceSymbol symbol;
    public UILabel allianceName;

    public UITexture icon;
    public UILabel userName;
    public GameObject tower;
    public GameObject wonder;
    public GameObject content;

    public UILabel kingLabel;
    public UILabel occupyLabel;

    public UILabel kingdomName;
    public UILabel kingdomDesc;

    public void SetData(StateUIBaseData data, object extraData)
    {
        NGUITools.SetActive(tower, data.Type == StateUIBaseData.DataType.Tower);
        NGUITools.SetActive(wonder, data.Type == StateUIBaseData.DataType.Avalon);

        // kingdomName is optional in the prefab, but when it is present kingdomDesc is used too.
        // Both stay hidden unless a colony kingdom label can be built.
        if (kingdomName != null)
        {
            NGUITools.SetActive(kingdomName.gameObject, false);
            NGUITools.SetActive(kingdomDesc.gameObject, false);
            if (extraData != null)
            {
                Hashtable ht = extraData as Hashtable;
                string colony_kingdom_name = string.Empty;
                string colony_kingdom_id = string.Empty;
                string colony_kingdom_info = string.Empty;
                if (ht != null && ht.ContainsKey("colony_kingdom") && ht["colony_kingdom"] != null)
                    colony_kingdom_name = ht["colony_kingdom"].ToString();
                if (ht != null && ht.ContainsKey("colony_kingdom_id") && ht["colony_kingdom_id"] != null)
                    colony_kingdom_id = ht["colony_kingdom_id"].ToString();
                
                // A name and id give "Foo #12". An id alone gives the localized id_kingdom text
                // followed by #12. With neither, nothing is shown.
                if (!string.IsNullOrEmpty(colony_kingdom_name))
                    colony_kingdom_info = string.Format("{0} #{1}", colony_kingdom_name, colony_kingdom_id);
                else if (!string.IsNullOrEmpty(colony_kingdom_id))
                    colony_kingdom_info = string.Format("{0} #{1}", Utils.XLAT("id_kingdom"), colony_kingdom_id);

                if (!string.IsNullOrEmpty(colony_kingdom_info))
                {
                    NGUITools.SetActive(kingdomName.gameObject, true);
                    NGUITools.SetActive(kingdomDesc.gameObject, true);
                    kingdomName.text = colony_kingdom_info;
                    kingdomDesc.text = I2.Loc.ScriptLocalization.Get("throne_invasion_enemy_occupation_kingdom");
                }
            }
        }

        // A protected wonder shows the king label and any other state shows the occupy label.
        // Towers leave both labels as they were.
        if (data.Type == StateUIBaseData.DataType.Avalon)
        {
            DB.WonderData wonderData = data.Data as DB.WonderData;
            if (wonderData.State == "protected")
            {
                NGUITools.SetActive(kingLabel.gameObject, true);
                NGUITools.SetActive(occupyLabel.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(kingLabel.gameObject, false);
                NGUITools.SetActive(occupyLabel.gameObject, true);
            }
        }
        // With no occupier, the whole content block is hidden and the portrait request is skipped.
        if (data.Occupyer == null)
        {
            NGUITools.SetActive(content, false);
            
            return;
        }
        NGUITools.SetActive(content, true);
        // Without an alliance, the symbol and the alliance name are hidden; with one, both are
        // filled from the occupier.
        if (!data.Occupyer.IsJoinAlliance)
        {
            NGUITools.SetActive(symbol.gameObject, false);
            NGUITools.SetActive(allianceName.gameObject, false);
        }
        else
        {
            symbol.SetSymbols(data.Occupyer.Symbol);
            allianceName.text = data.Occupyer.AllianceName;
        }


        CustomIconLoader.Instance.requestCustomIcon(icon, DB.UserData.GetPortraitIconPath(data.Occupyer.Portrait), data.Occupyer.Icon, false);
        userName.text = data.Occupyer.UserName;
    }

    /// <summary>
    /// Releases the portrait texture requested in SetData.
    /// </summary>
    public void Clear()
    {
        BuilderFactory.Instance.Release(icon);
    }
}

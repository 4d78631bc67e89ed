/*
 * Fills one troop line in a rally slot's detail list with a class icon, a name and a unit count
 * taken from a Unit.
 */
using UnityEngine;
using DB;

public class RallySlotBarDetail : MonoBehaviour {

    [System.Serializable]
    protected class Panel
    {
        public UISprite troopIcon;
        public UILabel troopName;
        public UILabel troopCount;
    }

    [SerializeField]
    private Panel panel;

    #region UI Call
    public void Setup(Unit unit)
    {
        panel.troopIcon.spriteName = _GetTroopSpriteName(unit);
        panel.troopName.text = _GetTroopName(unit);
        panel.troopCount.text = unit.Count.ToString();
    }

    /// <summary>
    /// The substrings are tested in order and the first one contained in the troop class id wins. A
    /// class id matching none of them yields an empty sprite name.
    /// </summary>
    private string _GetTroopSpriteName(Unit unit)
    {
        if (unit.Definition.Troop_Class_ID.Contains("infantry"))
        {
            // spear
            return "pic_infantry";
        }
        else if (unit.Definition.Troop_Class_ID.Contains("ranged"))
        {
            // archer
            return "pic_ranged";
        }
        else if (unit.Definition.Troop_Class_ID.Contains("cavalry"))
        {
            // horse archer
            return "pic_cavalry";
        }
        else if (unit.Definition.Troop_Class_ID.Contains("mage"))
        {
            return "pic_artillery_close";
        }
        else if (unit.Definition.Troop_Class_ID.Contains("seige"))
        {
            return "pic_artillery_distance";
        }
        else
        {
            return string.Empty;
        }
    }

    private string _GetTroopName(Unit unit)
    {
        // The displayed name is the unit's Class value as stored, with no localization lookup.
        return unit.Class;
    }
    #endregion
}

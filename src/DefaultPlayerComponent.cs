/*
 * Shows a player card and moves the map to that player's location. Init hides the object when data
 * is not DefaultPlayerComponentData. Otherwise it fills the portrait, coordinates, name with
 * alliance acronym, level and troop total, and keeps d for OnGotoOwnerClick, which reads k, x and
 * y from it.
 */
using UI;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using DB;

public class DefaultPlayerComponent : ComponentRenderBase
{
    public UITexture iconTexture;
    public UILabel kxyLabel;
    public UILabel cityDefenceLabel;
    public UILabel playerLabel;
    public UILabel lvLabel;

    public UILabel troopAmountLabel;

    public string lv;
    public string cityDefence;

    private DefaultPlayerComponentData d;

    public DefaultPlayerComponentData PlayerData
    {
        get
        {
            return d;
        }
    }

    public override void Init()
    {
        base.Init();
        d = this.data as DefaultPlayerComponentData;
        if (d == null)
        {
            gameObject.SetActive(false);
            return;
        }
        // portrait must parse as an int to build the portrait path.
        CustomIconLoader.Instance.requestCustomIcon(iconTexture, DB.UserData.BuildPortraitPath(int.Parse(d.portrait)), d.icon);

        // Coordinates appear only when k is set; OnGotoOwnerClick parses the same k.
        if (!string.IsNullOrEmpty(d.k))
        {
            kxyLabel.text = string.Format("[u]X:{0} Y:{1}[-]", d.x, d.y);
        }
        else
        {
            kxyLabel.text = string.Empty;
        }

        cityDefenceLabel.text = d.city_defence;

        // An acronym "ABC" and name "Hero" give "(ABC)Hero"; an empty acronym gives just "Hero".
        playerLabel.text = string.Format("{0}{1}", string.IsNullOrEmpty(d.acronym) ? string.Empty : "(" + d.acronym + ")", d.user_name);
        lvLabel.text = lv;

        cityDefenceLabel.text = cityDefence;

        // The inspector value lv is the default and is replaced only when the data has a non-empty
        // level.
        if (!string.IsNullOrEmpty(d.level))
        {
            lvLabel.text = d.level;
        }

        //troop amount
        if (!string.IsNullOrEmpty(d.troopAmount) && troopAmountLabel!=null)
        {
            troopAmountLabel.text = Utils.XLAT("id_total_troops") + d.troopAmount;
        }
    }

    public void OnGotoOwnerClick()
    {
        // If the target cannot be reached, shows a toast and stops. Otherwise it stores the
        // pending goto coordinate, loads the world map unless already in PVP mode, then closes
        // popups and the dialog.
        if (!MapUtils.CanGotoTarget(int.Parse(d.k)))
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"), null, 4.0f);
            return;
        }
        PVPMap.PendingGotoRequest = new Coordinate(int.Parse(d.k), int.Parse(d.x), int.Parse(d.y));

        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {  //back to world
            CitadelSystem.inst.OnLoadWorldMap();
        }
        UIManager.inst.CloseAllPopup();
        UIManager.inst.CloseDlg();
    }
}

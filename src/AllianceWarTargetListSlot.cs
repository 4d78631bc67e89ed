/*
 * Shows one target player: the name, prefixed with the alliance acronym when the player has an
 * alliance, the portrait, and the city coordinates. Clicking the slot closes the open dialog and
 * all popups, then moves the map to the player's city tile. It does this only when city data
 * existed at the last Setup call.
 */
using System;
using DB;
using UI;
using UnityEngine;

public class AllianceWarTargetListSlot : MonoBehaviour {

    [Serializable]
    public class Panel
    {
        public UITexture portrait;
        public UILabel userName;
        public UILabel location;
    }

    [SerializeField]
    Panel panel;

    long uid;
    Coordinate location;
    bool hasLocation;

    public void Setup(long uid)
    {
        UserData userData = DBManager.inst.DB_User.Get(uid);
        CityData cityData = DBManager.inst.DB_City.Get(uid);

        // For an unknown user, the name and portrait keep their previous values, which matters
        // because slots are reused.
        if (userData != null)
        {
            var alliance = DBManager.inst.DB_Alliance.Get(userData.allianceId);
            if (alliance != null)
            {
                // For example, acronym ABC and user name Rex show as [ABC]Rex.
                panel.userName.text = string.Format("[{0}]{1}", alliance.allianceAcronym, userData.userName);
            }
            else
            {
                panel.userName.text = userData.userName;
            }
            CustomIconLoader.Instance.requestCustomIcon(panel.portrait, userData.PortraitIconPath, userData.Icon);
        }
        // hasLocation is reset on every Setup, so a reused slot without a city cannot jump to the
        // previous player's location.
        hasLocation = cityData != null;
        if (cityData != null)
        {
            // The location is kept for the click handler. Without city data the slot has no
            // location to jump to.
            location = cityData.cityLocation;
            panel.location.text = location.ToString();
        }
        else
        {
            panel.location.text = string.Empty;
        }
    }

    public void OnTargetSlotClick()
    {
        if (!hasLocation)
        {
            return;
        }
        // The dialog and popups are closed before jumping, so the map tile is not left covered by
        // UI.
        UIManager.inst.CloseDlg();
        UIManager.inst.CloseAllPopup();
        LPTile t = new LPTile();
        t.k = location.K;
        t.x = location.X;
        t.y = location.Y;
        LinkerHub.Instance.LHGotoTile(t);
    }

    public void Reset()
    {
        // Editor-time lookup of the slot's labels and portrait by fixed child paths.
        panel.portrait = transform.Find("Portrait").GetComponent<UITexture>();
        panel.userName = transform.Find("name").GetComponent<UILabel>();
        panel.location = transform.Find("Coord/LocationText").GetComponent<UILabel>();
    }
}

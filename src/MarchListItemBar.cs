/*
 * Renders one row of a march list: type label, state title, destination coordinates, icon, troop
 * count, a progress bar with remaining time, and which action buttons are visible. Assigning
 * marchId loads the march record from the march database and draws it at once. After that, while
 * the row is enabled, it redraws itself from the cached record on every oscillator second tick.
 * The buttons recall the march, open the speed-up or detail popups for it, or move the view to it.
 * MarchState values are treated as bit flags and tested with masks throughout.
 */
using UnityEngine;
using System;
using DB;
using UI;

public class MarchListItemBar : MonoBehaviour
{
    public const MarchData.MarchState STATE_NOT_UPDATE = MarchData.MarchState.invalid;
    /// <summary>
    /// States in this mask hide the progress bar. A march whose state shares no bit with it, such
    /// as marching, encamped or gathering, gets the bar and a countdown.
    /// </summary>
    public const MarchData.MarchState STATE_NOT_SHOW_PROGRESS_BAR = MarchData.MarchState.back | MarchData.MarchState.station | MarchData.MarchState.combact | MarchData.MarchState.returning | MarchData.MarchState.done;
    /// <summary>
    /// The goto button sends encamped or gathering marches to their army circle instead of to a map
    /// location. The same two states are the ones that show the speed-up button.
    /// </summary>
    MarchData.MarchState GoTroopsState = MarchData.MarchState.encamped | MarchData.MarchState.gathering;
    #region Data
    /// <summary>
    /// Cached record for _marchId. It is null when the id is zero, which makes SetInfo return
    /// without drawing.
    /// </summary>
    MarchData _marchData;
    long _marchId;
    public long marchId
    {
        get
        {
            return _marchId;
        }
        set
        {
            _marchId = value;
            // A non-zero id loads the record and draws it immediately with the current server
            // time, so the row is filled before the next second tick. Zero drops the record, and
            // later ticks then leave the widgets as they were.
            if (_marchId != 0)
            {
                _marchData = DBManager.inst.DB_March.Get(_marchId);
                SetInfo(NetServerTime.inst.ServerTimestamp);
            }
            else
            {
                _marchData = null;
            }
        }
    }

    #endregion

    /// <summary>
    /// Widget references assigned in the inspector. SetInfo writes to most of them on every tick,
    /// so those must be set.
    /// </summary>
    [System.Serializable]
    protected class Panel
    {
        public UISprite playerIcon;

        public UILabel marchType;
        public UILabel title;
        public UILabel coordinateK;
        public UILabel coordinateX;
        public UILabel coordinateY;

        public GameObject marchProgressContainer;
        public UILabel marchProgressDescription;
        public UILabel marchProgessInfo;
        public UISlider marchProgressBar;

        public UILabel troopsCount;

        public UIButton BT_Cancle;
        public UIButton BT_SpeedUp;
        public UIButton BT_Info;
        public UIButton BT_Goto;
    }

    #region Script
    [SerializeField]
    Panel panel;

    public void OnEnable()
    {
        // Subscribes to the once-per-second tick. OnDisable removes the subscription, so only
        // enabled rows redraw.
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public void OnDisable()
    {
        // Unsubscribes only while the oscillator reports it is available, so disabling never goes
        // through Oscillator.Instance when IsAvailable is false.
        if( Oscillator.IsAvailable )
            Oscillator.Instance.secondEvent -= OnSecond;
    }

    public void OnSecond(int serverTime)    // runs every seceond due to oscillator.
    {
        SetInfo(serverTime);
    }

    private void SetInfo(int serverTime)
    {
        // With no record there is nothing to draw, and the widgets keep whatever they last showed.
        if (_marchData == null)
            return;

        panel.marchType.text = GetTypeName(_marchData.type);
        panel.title.text = GetTitleInfo(_marchData.state);
        panel.coordinateK.text = _marchData.endLocation.K.ToString();
        panel.coordinateX.text = _marchData.endLocation.X.ToString();
        panel.coordinateY.text = _marchData.endLocation.Y.ToString();
        RefreshMarchIcon();

        // The progress group is shown only when the state shares no bit with
        // STATE_NOT_SHOW_PROGRESS_BAR.
        if ((_marchData.state & STATE_NOT_SHOW_PROGRESS_BAR) == 0)
        {
            panel.marchProgressContainer.SetActive(true);
            panel.marchProgressDescription.text = GetProgressState(_marchData.state);
            // Remaining seconds are clamped at zero, so an overdue march shows zero instead of a
            // negative time. For example, endTime 1200 at server time 1250 gives -50, which is
            // shown as 0.
            int remainTime = _marchData.endTime - serverTime;
            if (remainTime < 0)
                remainTime = 0;

            panel.marchProgessInfo.text = Utils.FormatTime(remainTime);
            // The elapsed fraction is the elapsed seconds multiplied by the stored reciprocal of
            // the duration. For example, startTime 1000, a duration of 200 (reciprocal 0.005) and
            // server time 1050 give 50 * 0.005 = 0.25.
            panel.marchProgressBar.value = ((float)(serverTime - _marchData.startTime)) * _marchData.timeDuration.oneOverTimeDuration;
        }
        else
        {
            panel.marchProgressContainer.SetActive(false);
        }

        panel.troopsCount.text = _marchData.troopsInfo.totalCount.ToString();
        
        // Recall is offered while the march is stationed, marching or returning. Speed-up is
        // offered only while it is encamped or gathering.
        panel.BT_Cancle.gameObject.SetActive( (_marchData.state & (MarchData.MarchState.station | MarchData.MarchState.marching | MarchData.MarchState.returning)) > 0 );
        panel.BT_SpeedUp.gameObject.SetActive( (_marchData.state & (MarchData.MarchState.encamped | MarchData.MarchState.gathering)) > 0 );

        // A marching rally hides both buttons, overriding the masks above. Because this uses exact
        // equality, only a state of marching alone matches.
        if (_marchData.type == MarchData.MarchType.rally && _marchData.state == MarchData.MarchState.marching)
        {
            panel.BT_Cancle.gameObject.SetActive(false);
            panel.BT_SpeedUp.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Picks the row icon from the march type. Each recognised case sets the atlas and sprite and
    /// returns. Anything that breaks out of the switch gets the missing icon set at the end.
    /// </summary>
    void RefreshMarchIcon()
    {
        switch (_marchData.type)
        {
            case MarchData.MarchType.attack:
            case MarchData.MarchType.city_attack:
            case MarchData.MarchType.encamp_attack:
            case MarchData.MarchType.gather_attack:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "item_icon_combat";
                    return;
                }
            case MarchData.MarchType.encamp:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "kingdom_map_btn";
                    return;
                }
            case MarchData.MarchType.gather:
                {
                    // Gather icons depend on what occupies the destination tile. A missing tile,
                    // or a tile type not listed below, breaks out to the missing icon.
                    TileData tileData = PVPMapData.MapData.GetReferenceAt(_marchData.endLocation);
                    if (tileData == null)
                        break;

                    switch (tileData.TileType)
                    {
                        case TileType.Resource1:
                            panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                            panel.playerIcon.spriteName = "food_icon";
                            return;
                        case TileType.Resource2:
                            panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                            panel.playerIcon.spriteName = "wood_icon";
                            return;
                        case TileType.Resource3:
                            panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                            panel.playerIcon.spriteName = "ore_icon";
                            return;
                        case TileType.Resource4:
                            panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                            panel.playerIcon.spriteName = "silver_icon";
                            return;
                        case TileType.PitMine:
                            panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                            panel.playerIcon.spriteName = "dragon_fossil_icon";
                            return;
                        case TileType.City:
                            // The city case is the only one that uses the second atlas.
                            panel.playerIcon.atlas = UIManager.inst.atlasGUI_2;
                            panel.playerIcon.spriteName = "icon_my_city";
                            return;
                        default:
                            break;
                    }
                    break;
                }
            case MarchData.MarchType.wonder_attack:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "icons_mini_honor";
                    return;
                }
            case MarchData.MarchType.scout:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "icon_help";
                    return;
                }
            case MarchData.MarchType.rally:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "war_rally_icon";
                    return;
                }
            case MarchData.MarchType.reinforce:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "reinforce_icon";
                    return;
                }
            case MarchData.MarchType.trade:
                {
                    panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
                    panel.playerIcon.spriteName = "trading_icon";
                    return;
                }
            default:
                break;
        }
        panel.playerIcon.atlas = UIManager.inst.atlasBasicGui;
        panel.playerIcon.spriteName = "icon_missing";
    }

    /// <summary>
    /// The four attack variants share one label. Types not listed here display their enum name; for
    /// example, rally shows as "rally".
    /// </summary>
    string GetTypeName(MarchData.MarchType type)
    {
        switch(type)
        {
            case MarchData.MarchType.attack:
            case MarchData.MarchType.city_attack:
            case MarchData.MarchType.encamp_attack:
            case MarchData.MarchType.gather_attack:
                return "Attacking";
            case MarchData.MarchType.encamp:
                return "Encamping";
            case MarchData.MarchType.gather:
                return "Gathering";
            case MarchData.MarchType.scout:
                return "Scouting";

            default:
                return type.ToString();
        }
    }

    /// <summary>
    /// Title and progress text are both the state's enum ToString form, so a combination of flags
    /// shows as that combined form.
    /// </summary>
    string GetTitleInfo(MarchData.MarchState state)
    {
        return state.ToString();
    }

    string GetProgressState(MarchData.MarchState state)
    {
        return state.ToString();
    }

    /// <summary>
    /// Asks the march system to recall the march by id, and does nothing when no record is cached.
    /// </summary>
    public void PressCancleButton()
    {
        if (_marchData != null)
        {
            GameEngine.Instance.marchSystem.Recall(_marchId);
        }

    }

    /// <summary>
    /// Reads the record fresh from the database rather than using the cached copy. It passes that
    /// record to the speed-up popup, which drives its countdown and requests from it.
    /// </summary>
    public void PressSpeedUpButton()
    {
        var param = new MarchSpeedUpPopup.Parameter();
        param.marchData = DBManager.inst.DB_March.Get(_marchId);
        UIManager.inst.OpenPopup("MarchSpeedUpPopup", param);
    }

    /// <summary>
    /// Passes only the march id to the detail popup.
    /// </summary>
    public void PressInfoButton()
    {
        MarchDetailPopUp.Parameter detailPara = new MarchDetailPopUp.Parameter();
        detailPara.marchId = _marchId;
        UIManager.inst.OpenPopup("MarchDetailPopUp", detailPara);
    }

    public void PressGotoButton()
    {
        // Goto works only in PVP mode with a loaded record, and the current dialog is closed
        // before the view moves.
        if (_marchData == null || GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode )
            return;

        UIManager.inst.CloseDlg();
        // Encamped or gathering troops open the army circle for this march. Other states center
        // the map on targetLocation, which is a different field from the endLocation shown in the
        // coordinates.
        if ( (_marchData.state & GoTroopsState) > 0 )
        {
            UIManager.inst.OpenKingdomArmyCircle( _marchData.marchId);
        }
        else
        {
            PVPSystem.Instance.Map.GotoLocation( _marchData.targetLocation );
        }
    }

    public void PressHeroButton()
    {

    }
    #endregion
}

/*
 * Shows the dungeon entry screen: the spirit gauge, the floor reached, a countdown to the dungeon
 * end time, the player's rank and a pooled list of leaderboard rows built from the hashtables
 * passed in. OnShow copies the parameter into fields and subscribes to a per-second tick, two
 * database update events and a timeout message. It then fills the countdown, the list and the
 * other labels; OnHide unsubscribes and sends the rows back to the pool. The enter button resumes
 * the current dungeon, starts floor 1, or opens a floor picker whose callback sends the enter
 * request, and a successful response closes this popup and switches the game mode.
 */
using UI;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using I2.Loc;
using DB;

public class DragonKnightDungeonEntryPopup : Popup
{
    /// <summary>
    /// Filled in by the opener. Rank entries are read as Hashtables with name, acronym, portrait,
    /// icon and level keys. A myRank of zero or less is shown as "-", and rankEndTime is forwarded
    /// to the rewards popup.
    /// </summary>
    public class Parameter : Popup.PopupParameter
    {
        public ArrayList dungeonRankList;
        public long myRank;
        public int rankEndTime;
    }

    public GameObject noRankTipsNode;

    public UILabel dungeonSpirit;
    public UILabel dungeonLevel;
    public UILabel dungeonEndTime;
    public UILabel dungeonEnterButtonText;
    public UILabel dungeonYourRank;
    public UIProgressBar spiritProgress;
    public UITexture dungeonPlayerTexture;
    public UITexture dungeonFinishTexture;
    public UILabel dungeonFinishName;
    public UILabel dungeonFinishHint;
    public UIButton dungeonEnterButton;
    public UIScrollView scrollView;
    public UIGrid grid;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    /// <summary>
    /// These are set only when OnShow receives a Parameter, so a null parameter or one of another
    /// type leaves the previous values in place.
    /// </summary>
    private ArrayList _dungeonRankList;
    private long _myRank;
    private int _rankEndTime;

    /// <summary>
    /// Rows are keyed by their zero-based position in the rank list, so ClearData can find and
    /// return every live row to the pool.
    /// </summary>
    private Dictionary<int, DungeonRankItemRenderer> _itemDict = new Dictionary<int, DungeonRankItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter data = orgParam as Parameter;

        if (data != null)
        {
            _dungeonRankList = data.dungeonRankList;
            _myRank = data.myRank;
            _rankEndTime = data.rankEndTime;
        }

        // The pool must be initialized before ShowDungeonRankingContent asks it for rows.
        _itemPool.Initialize(itemPrefab, itemRoot);

        AddEventHandler();

        // Runs the tick handler once, so the countdown and the enter/hint visibility are correct
        // at once rather than after the first second.
        OnSecondHandler(0);
        ShowDungeonRankingContent();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        RemoveEventHandler();
        ClearData();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnViewRewardsBtnPressed()
    {
        UIManager.inst.OpenPopup("DragonKnight/DragonKnightDungeonRewardsPopup", new DragonKnightDungeonRewardsPopup.Parameter
        {
            rankFinishTime = _rankEndTime
        });
    }

    public void OnDungeonEnterBtnPressed()
    {
        // A dragon with a nonzero MarchId counts as away from the city, and entry is refused with
        // a toast.
        if (PlayerData.inst.dragonData != null && PlayerData.inst.dragonData.MarchId != 0)
        {
            UIManager.inst.toast.Show(Utils.XLAT("march_dragon_not_in_city_description"), null, 4f, true);
            return;
        }

        DragonKnightData dragonData = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);

        DragonKnightDungeonData dungeonData = DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0);

        if (dragonData == null)
        {
            return;
        }

        // Level 1 is the default for a first entry. The picker lambda captures this same hashtable
        // and overwrites "level" before sending.
        Hashtable htRequest = new Hashtable();
        htRequest["level"] = 1;
        // There are three cases. Already inside means the current dungeon info is fetched to
        // resume. A MaxDungeonLevel of 0 means entry at level 1. Otherwise the floor picker is
        // opened with MaxDungeonLevel. All three share OnEnterDungeon as the response callback.
        if(dragonData.IsInDungeon)
        {
            MessageHub.inst.GetPortByAction("DragonKnight:getDungeonInfo").SendRequest(null, OnEnterDungeon);
        }
        else if(dragonData.MaxDungeonLevel == 0)
        {
            MessageHub.inst.GetPortByAction("DragonKnight:enterNewDungeon").SendRequest(htRequest, OnEnterDungeon);
        }
        else
        {
            UIManager.inst.OpenPopup("DragonKnight/DragonKnightDungeonPickFloorPopup", new DragonKnightDungeonPickFloorPopup.Parameter()
            {
                currentDungeonLevel = dragonData.MaxDungeonLevel,
                onPickButtonPressed = (int pickedDungeonLevel) =>
                {
                    htRequest["level"] = pickedDungeonLevel;
                    MessageHub.inst.GetPortByAction("DragonKnight:enterNewDungeon").SendRequest(htRequest, OnEnterDungeon);
                }
            });
        }
    }

    public void OnSpeedupBtnPressed()
    {
        DragonKnightData dragonData = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
        
        // There is nothing to speed up when there is no knight record or the end time is not after
        // the current server timestamp.
        if(dragonData == null || dragonData.CurrentDungeonEndTime <= NetServerTime.inst.ServerTimestamp)
        {
            return;
        }

        SpeedUpPopUp.Parameter param = new SpeedUpPopUp.Parameter();
        param.jobId = -1;
        param.speedupType = ItemBag.ItemType.dungeon_cd_speedup;
        param.canUseSpeedupArtifact = false;
        param.canUseCommonSpeedup = false;

        UIManager.inst.OpenPopup("SpeedUpPopup", param);
    }

    public void OnDungeonFinishBtnPressed()
    {
        UIManager.inst.OpenPopup("DragonKnight/DragonKnightDungeonFinishPopup", null);
    }

    /// <summary>
    /// Handles responses for both resume and new entry. On failure nothing happens and the popup
    /// stays open. On success it closes the popup, switches the game mode, and passes the dungeon
    /// record at key 0, read after the response, to the room manager.
    /// </summary>
    private void OnEnterDungeon(bool ret, object data)
    {
        if(ret)
        {
            OnCloseBtnPressed();
            
            GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.DragonKnight;

            DragonKnightDungeonData dungeonData = DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0);

            DragonKnightSystem.Instance.RoomManager.SetMazeData(dungeonData);
        }
    }

    /// <summary>
    /// Returns true only when the knight is not in a dungeon while CurrentDungeonEndTime is still
    /// in the future. For example, with end time 1000, server time 900 and not inside, the result
    /// is true. It returns false when there is no record.
    /// </summary>
    private bool IsDungeonReset()
    {
        DragonKnightData dragonData = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);

        bool isDungeonReset = false;
        if (dragonData != null)
        {
            isDungeonReset = !dragonData.IsInDungeon;
            isDungeonReset &= dragonData.CurrentDungeonEndTime > NetServerTime.inst.ServerTimestamp;
        }

        return isDungeonReset;
    }

    private DungeonRankItemRenderer CreateItemRenderer(string name, string acronym, string portrait, string icon, int level, int ranking)
    {
        // Objects released by ClearData come back deactivated, so each reused row is activated
        // again before its data is set.
        GameObject itemGo = _itemPool.AddChild(grid.gameObject);
        itemGo.SetActive(true);
        DungeonRankItemRenderer itemRenderer = itemGo.GetComponent<DungeonRankItemRenderer>();
        itemRenderer.SetData(name, acronym, portrait, icon, level, ranking);

        return itemRenderer;
    }

    /// <summary>
    /// Called at the start of every rebuild so rows are not duplicated, and from OnHide. Each row
    /// is deactivated and released before the dictionary and the pool are cleared.
    /// </summary>
    private void ClearData()
    {
        foreach (var item in _itemDict)
        {
            GameObject itemGo = item.Value.gameObject;
            itemGo.SetActive(false);
            _itemPool.Release(itemGo);
        }

        _itemDict.Clear();

        _itemPool.Clear();
    }

    private void Reposition()
    {
        // Forces the grid layout now and scrolls back to the start. Toggling the scroll view's
        // GameObject off and on makes its disable and enable handlers run against the new layout.
        grid.repositionNow = true;
        grid.Reposition();
        scrollView.ResetPosition();

        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    private void UpdateUI()
    {
        DragonKnightData dragonData = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
        DragonKnightDungeonData dungeonData = DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0);

        if (dragonData == null)
        {
            return;
        }

        DragonKnightLevelInfo dict = ConfigManager.inst.DB_DragonKnightLevel.GetByLevel(dragonData.Level);

        string name = "prop_dragon_knight_dungeon_stamina_base_value";
        int value = dict.dungeonStamina;
        string calcId = "calc_dragon_knight_dungeon_stamina";

        // The maximum comes from the level table's base dungeonStamina, passed through
        // GetFinalData with the named property and calc id.
        int maxSpirit = dragonData.GetFinalData(name, value, calcId);

        // Outside a dungeon, spirit is shown as full, as maximum/maximum.
        long spirit = dragonData.IsInDungeon ? dragonData.Spirit : maxSpirit;

        dungeonSpirit.text = string.Format("{0}/{1}", spirit, maxSpirit);

        dungeonLevel.text = Utils.XLAT("dragon_knight_floors_explored") + (dungeonData != null ? dungeonData.CurrentLevel : 0);

        dungeonEnterButtonText.text = Utils.XLAT(dragonData.IsInDungeon ? "dragon_knight_uppercase_continue_exploring" : "dragon_knight_uppercase_explore");

        dungeonYourRank.text = Utils.XLAT("leader_board_rank") + (_myRank > 0 ? _myRank.ToString() : "-");

        // When maxSpirit is 0 and spirit equals it, the bar is set to full instead of dividing 0
        // by 0. Otherwise, for example, 30 of 120 gives 0.25.
        if (spirit == maxSpirit && maxSpirit == 0)
        {
            spiritProgress.value = 1;
        }
        else
        {
            spiritProgress.value = (float)spirit / maxSpirit;
        }

        // The countdown row is shown only while seconds remain. This is the only place that shows
        // it again, because the tick handler can only hide it.
        int endTime = dragonData.CurrentDungeonEndTime - NetServerTime.inst.ServerTimestamp;

        NGUITools.SetActive(dungeonEndTime.transform.parent.gameObject, endTime > 0);

        // The portrait follows the gender on PlayerData.inst.dragonKnightData, not on the database
        // record read above.
        string gender = PlayerData.inst.dragonKnightData.Gender == DragonKnightGender.Male ? "dk_portrait_male" : "dk_portrait_female";
        BuilderFactory.Instance.HandyBuild(dungeonPlayerTexture, "Texture/DragonKnight/Portrait/" + gender, null, false, true, string.Empty);

        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem("item_dungeon_finish");
        if (item != null)
        {
            dungeonFinishName.text = Utils.XLAT("dragon_knight_recall_button");
            BuilderFactory.Instance.HandyBuild(dungeonFinishTexture, item.ImagePath, null, true, false, string.Empty);
        }

        // The finish hint and the enter button are always in opposite states.
        NGUITools.SetActive(dungeonFinishHint.gameObject, IsDungeonReset());
        NGUITools.SetActive(dungeonEnterButton.gameObject, !IsDungeonReset());
    }

    private void ShowDungeonRankingContent()
    {
        ClearData();

        // A null or empty list shows the no-rank tip instead of rows.
        if (_dungeonRankList != null && _dungeonRankList.Count > 0)
        {
            for (int i = 0; i < _dungeonRankList.Count; i++)
            {
                string name = string.Empty;
                string acronym = string.Empty;
                string portrait = string.Empty;
                string icon = string.Empty;
                int level = 0;

                Hashtable dungeonRankData = _dungeonRankList[i] as Hashtable;
                DatabaseTools.UpdateData(dungeonRankData, "name", ref name);
                DatabaseTools.UpdateData(dungeonRankData, "acronym", ref acronym);
                DatabaseTools.UpdateData(dungeonRankData, "portrait", ref portrait);
                DatabaseTools.UpdateData(dungeonRankData, "icon", ref icon);
                DatabaseTools.UpdateData(dungeonRankData, "level", ref level);

                // The displayed rank is the list position plus one, so the first entry is shown as
                // rank 1.
                DungeonRankItemRenderer item = CreateItemRenderer(name, acronym, portrait, icon, level, i + 1);
                _itemDict.Add(i, item);
            }

            NGUITools.SetActive(noRankTipsNode, false);
        }
        else
        {
            NGUITools.SetActive(noRankTipsNode, true);
        }

        Reposition();
    }

    private void OnDungeonDataUpdated(DragonKnightDungeonData dungeonData)
    {
        UpdateUI();
    }

    /// <summary>
    /// Refreshes only once CurrentDungeonEndTime is 0 or below. Other knight updates reach the
    /// screen through the per-second tick, which refreshes the countdown, the button text and the
    /// visibility, but not the spirit or floor labels.
    /// </summary>
    private void OnDragonKnightDataUpdated(DragonKnightData dragonKnightData)
    {
        if (dragonKnightData.CurrentDungeonEndTime <= 0)
        {
            UpdateUI();
        }
    }

    /// <summary>
    /// The server timeout message triggers a full refresh, with the payload ignored.
    /// </summary>
    private void OnDungeonReset(object data)
    {
        UpdateUI();
    }

    /// <summary>
    /// Runs every second, and once from OnShow with 0; the argument is ignored. For example, end
    /// time 5000 with server time 4940 formats 60.
    /// </summary>
    private void OnSecondHandler(int time)
    {
        DragonKnightData dragonData = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);

        if (dragonData != null)
        {
            int endTime = dragonData.CurrentDungeonEndTime - NetServerTime.inst.ServerTimestamp;
            dungeonEndTime.text = Utils.FormatTime(endTime);
            if(endTime <= 0)
            {
                NGUITools.SetActive(dungeonEndTime.transform.parent.gameObject, endTime > 0);
            }
            dungeonEnterButtonText.text = Utils.XLAT(dragonData != null && dragonData.IsInDungeon ? "dragon_knight_uppercase_continue_exploring" : "dragon_knight_uppercase_explore");
        }

        NGUITools.SetActive(dungeonFinishHint.gameObject, IsDungeonReset());
        NGUITools.SetActive(dungeonEnterButton.gameObject, !IsDungeonReset());
    }

    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += OnSecondHandler;
        DBManager.inst.DB_DragonKnightDungeon.onDataUpdate += OnDungeonDataUpdated;
        DBManager.inst.DB_DragonKnight.onDataUpdate += OnDragonKnightDataUpdated;
        MessageHub.inst.GetPortByAction("dragon_knight_dungeon_time_out").AddEvent(OnDungeonReset);
    }

    private void RemoveEventHandler()
    {
        // Oscillator.Instance is reached here only when IsAvailable is true. The other three
        // subscriptions are removed unconditionally.
        if(Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondHandler;
        }
        DBManager.inst.DB_DragonKnightDungeon.onDataUpdate -= OnDungeonDataUpdated;
        DBManager.inst.DB_DragonKnight.onDataUpdate -= OnDragonKnightDataUpdated;
        MessageHub.inst.GetPortByAction("dragon_knight_dungeon_time_out").RemoveEvent(OnDungeonReset);
    }
}

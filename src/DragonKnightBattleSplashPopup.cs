/*
 * Shows the banner that comes before a dungeon fight, prepares the battle, and decides on close
 * how the fight begins. OnOpen closes popups, picks the boss or room title and sound, and sets up
 * the battle for the group id. It also hides the battle HUD buttons and shows skip and speed
 * buttons according to VIP privileges. OnSkip and OnStartGame both close the popup, so OnClose
 * drives both paths. OnClose restores the HUD buttons and, unless m_Skip is set, starts the battle
 * directly or after the dragon rider skill tutorial.
 */
using UI;
using DB;
using UnityEngine;

public class DragonKnightBattleSplashPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public bool isBoss;
        public int groupId;
    }

    public UITexture m_Post;
    public UILabel m_Front;
    public UILabel m_Back;

    public UIButton SkipButton;
    public DragonKnightSpeedUpButton SpeedButton;

    /// <summary>
    /// Set only by OnSkip. When true, OnClose starts nothing, because the skip path has already
    /// called AutoAttack.
    /// </summary>
    bool m_Skip = false;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        UIManager.inst.CloseAllPopup();

        // The next lines use param without a null check, so callers must pass this popup's own
        // Parameter type.
        DragonKnightBattleSplashPopup.Parameter param = orgParam as DragonKnightBattleSplashPopup.Parameter;

        string text = param.isBoss ? Utils.XLAT("dragon_knight_start_boss_fight_title") : Utils.XLAT("dragon_knight_start_fight_title");
        
        if(param.isBoss)
            AudioManager.Instance.StopAndPlaySound("sfx_dragon_knight_battle_boss");
        else
            AudioManager.Instance.StopAndPlaySound("sfx_dragon_knight_battle_room");
        m_Front.text = m_Back.text = text;

        // The battle is set up now but not started: OnClose starts it, or OnSkip runs AutoAttack
        // instead.
        BattleManager.Instance.Setup(param.groupId);
        BuilderFactory.Instance.HandyBuild(m_Post, "Texture/DragonKnight/DungeonTexture/dungeon_battle_start_texture", null, true, true, string.Empty);

        VIP_Level_Info levelInfo = PlayerData.inst.hostPlayer.VIPLevelInfo;
        bool active = PlayerData.inst.hostPlayer.VIPActive;
        
        //turn off bottom buttons
        DragonKnightSystem.Instance.Controller.BattleHud.HideButtons();

        //skip & speed up button
        SpeedButton.gameObject.SetActive(active && (levelInfo.ContainsPrivilege("dk_dungeon_speedup_2") || levelInfo.ContainsPrivilege("dk_dungeon_speedup_4")));
        SkipButton.gameObject.SetActive(active && levelInfo.ContainsPrivilege("dk_dungeon_skip"));

        SpeedButton.Restore = false;
        // When this speed button fires its callback, the battle HUD's speed button is reset.
        SpeedButton.callback = () => { DragonKnightSystem.Instance.Controller.BattleHud.SpeedButton.Reset(); };
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        DragonKnightSystem.Instance.Controller.BattleHud.ShowButtons();

        if (!m_Skip)
        {
            DragonKnightDungeonData tData = DBManager.inst.DB_DragonKnightDungeon.Get(PlayerData.inst.uid);
            DragonKnightAssignedSkill tSkill = tData.AssignedSkill;

            bool arena = DragonKnightSystem.Instance.RoomManager.CurrentRoom.RoomType == "arena";

            // The tutorial is considered only when tutorials are not skipped, talent skill 1 is
            // assigned (non-zero), and the current room is not an arena; otherwise the battle
            // starts at once.
            if (!NewTutorial.skipTutorial && tSkill.GetTalentSkill(1) != 0 && !arena)
            {
                string recordPoint = NewTutorial.Instance.GetRecordPoint("Tutorial_skill_dragon_rider");
                // A record point of "finished" means the tutorial is done, so the else branch
                // starts the battle directly.
                if ("finished" != recordPoint)
                {
                    // If another tutorial is running, this returns without starting the battle or
                    // subscribing to the finish event.
                    if (TutorialManager.Instance.IsRunning)
                        return;

                    NewTutorial.Instance.InitTutorial("Tutorial_skill_dragon_rider");
                    NewTutorial.Instance.LoadTutorialData(recordPoint);
                    // The battle start is deferred until the tutorial ends; OnTutorialFinished
                    // starts it and unsubscribes itself.
                    TutorialManager.Instance.onTutotialFinished += OnTutorialFinished;
                }
                else
                {
                    BattleManager.Instance.Start();
                }
            }
            else
            {
                BattleManager.Instance.Start();
            }
        }
    }

    public void OnSkip()
    {
        // Restores normal game speed before auto-attacking, undoing any speed-up.
        Time.timeScale = 1.0f;
        m_Skip = true;
        BattleManager.Instance.AutoAttack();
        // Closing runs OnClose, which sees m_Skip and does not call Start a second time.
        UIManager.inst.ClosePopup(ID);
    }

    public void OnStartGame()
    {
        UIManager.inst.ClosePopup(ID);
    }


    private void OnTutorialFinished()
    {
        BattleManager.Instance.Start();
        // Unsubscribing makes this a one-shot handler, so a later tutorial's finish does not start
        // another battle.
        TutorialManager.Instance.onTutotialFinished -= OnTutorialFinished;
    }

    public void OnInventoryBtnClick()
    {
        UIManager.inst.OpenPopup("DragonKnight/DragonKnightDungeonInventoryPopup", null);
    }

    public void OnTemporaryItemClicked()
    {
        UIManager.inst.OpenPopup("DungeonTemporaryItemsPopup", null);
    }
}

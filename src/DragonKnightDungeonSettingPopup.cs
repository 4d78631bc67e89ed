/*
 * Settings menu for the dungeon run. From here the player can open the skill settings, or leave
 * the dungeon: the path is synced to the server, then the game switches to city mode under a cloud
 * cover. The skill button is disabled while a battle, PVP or arena event is being processed. The
 * popup closes itself as soon as the dungeon system reports it is not ready.
 */
using UnityEngine;

public class DragonKnightDungeonSettingPopup : UI.Popup 
{
    public UIButton m_SkillButton;
    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        bool disableClick = false;
        // Each check is ORed into the flag, so any one of the three event types is enough to
        // disable the skill button.
        disableClick |= DragonKnightSystem.Instance.RoomManager.GetCurrentProcessingEventType() == RoomEventType.BattleEvent;
        disableClick |= DragonKnightSystem.Instance.RoomManager.GetCurrentProcessingEventType() == RoomEventType.PVPEvent;
        disableClick |= DragonKnightSystem.Instance.RoomManager.GetCurrentProcessingEventType() == RoomEventType.ArenaEvent;
        m_SkillButton.isEnabled = !disableClick;
    }
    /// <summary>
    /// 关闭按钮
    /// </summary>
    public void OnCloseBtnPressed()
    {
        UI.UIManager.inst.ClosePopup(ID);
    }
    /// <summary>
    /// 技能按钮
    /// </summary>
    public void OnSkillSettingBtnPressed()
    {
        UI.UIManager.inst.ClosePopup(ID);
        UI.UIManager.inst.OpenPopup("DragonKnight/DragonKnightSkillSettingPopup");
    }
    /// <summary>
    /// 走出迷宫
    /// </summary>
    public void OnStepOutBtnPressed()
    {
        BattleManager.Instance.Stop();
        // BattleManager is stopped before the sync is sent. Closing the popup and changing the
        // game mode happen only inside the callback passed to the sync, and the mode change itself
        // runs inside the cloud cover's callback.
        DragonKnightSystem.Instance.RoomManager.SyncSearchPathToServer(() =>
            {
                UI.UIManager.inst.ClosePopup(ID);
                UI.UIManager.inst.Cloud.CoverCloud(() =>
                    {
                        GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.CityMode;
                    });
            }, null);
    }
  
    void Update()
    {
        // Because this check runs every frame, the popup closes on the first frame in which the
        // dungeon system is not ready.
        if(!DragonKnightSystem.Instance.IsReady)
        {
            UI.UIManager.inst.ClosePopup(ID);
        }
    }        
}

/*
 * An empty slot in a rally that shows either lock or unlock content and, when unlocked, a join
 * button whose visibility follows the rally data. Joining first checks the remaining capacity. For
 * GVE rallies it also compares the hero's spirit with the world boss's stamina cost, or with a
 * configured default when no boss record exists. It then opens the march allocation dialog aimed
 * at the rally's reinforce target with the remaining troop count. SetData must come before Join,
 * UnLock or Refresh, because each of them reads Data.
 */
using UnityEngine;
using UI;
using UnityEngine.EventSystems;

public class AllianceRallyEmptySlotItem : MonoBehaviour
{
    public GameObject lockContent;
    public GameObject unlockContent;
    public UIButton joinBt;
    public System.Action onClickDelegate;
    private int req_lev;
    private bool isDestroy;
    /// <summary>
    /// Starts true and only UnLock clears it; Refresh re-checks the join button only while it is
    /// false.
    /// </summary>
    private bool
        isLock = true;
    private AllianceWarManager.WarData warData;
    private bool isReadyJoin = false;

    void OnDestroy()
    {
        isDestroy = true;
    }

    public void SetData(RallyInfoData data)
    {
        Data = data;
    }

    void JoinHandler()
    {
        // A full rally, where the remaining count is zero or less, only shows a localized toast
        // for 4 seconds.
        if (Data.RemainCount <= 0)
        {
            string warning = I2.Loc.ScriptLocalization.Get("toast_rally_capacity_full", true);
            UIManager.inst.toast.Show(warning, null, 4.0f, false);
            return;
        }

        if(Data.Type == RallyInfoData.RallyDataType.GVE)
        {
            var rallyData = DB.DBManager.inst.DB_Rally.Get(Data.DataID);
            var worldBoss = DB.DBManager.inst.DB_WorldBossDB.Get(rallyData.bossId);
            // When a world boss record exists, the spirit cost comes from its config; otherwise
            // the gve_boss_spirit_cost game config is used, and the check is skipped if that entry
            // is absent.
            if (worldBoss != null)
            {
                WorldBossStaticInfo bossInfo = ConfigManager.inst.DB_WorldBoss.GetData(worldBoss.configId);
                int stamina = bossInfo.StaminaCost;
                if (PlayerData.inst.heroData.spirit < stamina)
                {
                    Utils.ShowException(1200050);
                    return;
                }
            }
            else
            {
                GameConfigInfo gveBossStamina = ConfigManager.inst._DB_GameConfig.GetData("gve_boss_spirit_cost");
                if (gveBossStamina != null && PlayerData.inst.heroData.spirit < gveBossStamina.ValueInt)
                {
                    Utils.ShowException(1200050);
                    return;
                }
            }
        }
        // The remaining count is cast to int and becomes the troop target of the allocation
        // dialog.
        UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
        {
            marchType = Data.ReinforceMarchType,
            location = Data.ReinforceLocation,
            rallyId = Data.DataID,
            desTroopCount = (int)Data.RemainCount
        }, true, true, true);
     
    }

    public void Join()
    {
        JoinHandler();
    }
    public void Lock()
    {
        NGUITools.SetActive(lockContent, true);
        NGUITools.SetActive(unlockContent, false);
    }
    public void UnLock()
    {
        isLock = false;
        NGUITools.SetActive(lockContent, false);
        NGUITools.SetActive(unlockContent, true);
        CheckCanJoin();
    }
    public void OnTabJoinHandler()
    {
    }

    public void Refresh()
    {
        if (!isLock)
        {
            CheckCanJoin();
        }
    }

    public RallyInfoData Data { get; set; }

    void CheckCanJoin()
    {
        // The button shows only when the rally can be joined and the player has not joined it
        // already.
        NGUITools.SetActive(joinBt.gameObject, Data.CanJoin && !Data.IsJoined);
    }

    public void OnLockClickHandler()
    {
    }
}

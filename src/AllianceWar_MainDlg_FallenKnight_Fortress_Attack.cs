/*
 * Sets up a stay slot for a fallen knight attacking an alliance fortress. Setup acts only when
 * given a StaySlotParameter. It fills the member list from the knight war entry for the id. Then,
 * when the march with that id exists and a fortress sits at its target location, it points the
 * target slot at that fortress.
 */
using UnityEngine;

public class AllianceWar_MainDlg_FallenKnight_Fortress_Attack : AllianceWar_MainDlg_Stay_Slot
{
    public override void Setup(long id, AllianceWar_MainDlg_Slot.SlotParameter param)
    {
        var parameter = param as StaySlotParameter;
        if (parameter != null)
        {
            data.marchId = id;
            // The march may be missing; its target location is read below only when it is present.
            DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(id);
            AllianceWarManager.KnightWarData knightData = PlayerData.inst.allianceWarManager.GetKnightWarData(id);

            if (knightData != null)
            {
                AllianceWar_MainDlg_RallyList.param.ownerName = knightData.knightInfo.LOC_Name;
                AllianceWar_MainDlg_RallyList.param.ownerPortrait = knightData.knightInfo.iconIndex;
                // The member count comes from the knight config's para_1. Without a knight entry,
                // the name, portrait and count stay as the shared param last held them.
                AllianceWar_MainDlg_RallyList.param.memberCount = knightData.knightInfo.para_1;
            }
            AllianceWar_MainDlg_RallyList.param.canJoin = false;
            AllianceWar_MainDlg_RallyList.param.isAttack = true;
            AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.FALLEN_KNIGHT;
            panel.memberList.Setup(AllianceWar_MainDlg_RallyList.param);

            DB.AllianceFortressData allianceWarPointData = marchData != null ? DB.DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(marchData.targetLocation) : null;
            if (allianceWarPointData != null)
            {
                panel.targetSlot.SetFortress(allianceWarPointData.fortressId);
            }
            OnSecond(NetServerTime.inst.ServerTimestamp);
        }
    }

    public void OnDetailClick()
    {

    }
}

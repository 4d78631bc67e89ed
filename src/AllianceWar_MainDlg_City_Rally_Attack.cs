/// <summary>
/// Uses the rally slot base class unchanged and adds no members of its own.
/// </summary>
public class AllianceWar_MainDlg_City_Rally_Attack : AllianceWar_MainDlg_Rally_Slot
{
}

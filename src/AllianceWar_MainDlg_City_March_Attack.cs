/// <summary>
/// Uses the march slot base class unchanged and adds no members of its own.
/// </summary>
public class AllianceWar_MainDlg_City_March_Attack : AllianceWar_MainDlg_March_Slot
{
}

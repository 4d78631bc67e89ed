/// <summary>
/// The barracks' train dialog ("Barracks/TrainTroopDlg"), as links open it: the link's parameter
/// names the unit to train, and LinkerHub sends the player to that unit's building first.
/// </summary>
public class TrainTroopDlg : UI.Dialog
{
    public class Parameter : UI.Dialog.DialogParameter
    {
        public string UnitID;
    }
}

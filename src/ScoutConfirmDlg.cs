/// <summary>
/// The scout confirmation opened from the map: the scout popup with the march going from the
/// player's city to the chosen tile.
/// </summary>
public class ScoutConfirmDlg : PopupScoutInfo
{
    public new class Parameter : PopupScoutInfo.Parameter
    {
        public Coordinate targetLocation;
        public DynamicMapData mapData;
    }

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        Parameter parameter = orgParam as Parameter;
        if (parameter != null)
        {
            parameter.startLocation = PlayerData.inst.playerCityData.cityLocation;
            parameter.endLocation = parameter.targetLocation;
        }
        base.OnOpen(orgParam);
    }
}

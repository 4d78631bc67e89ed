/// <summary>
/// Opens the parade ground dialog and plays its click sound when the building is selected, adding
/// the handler in InitBuilding and removing it in Dispose.
/// </summary>
public class BuildingControllerParadeGround : BuildingControllerNew
{
    public override void InitBuilding()
    {
        base.InitBuilding();
        onBuildingSelected += OnBuildingSelected;
    }

    public override void Dispose()
    {
        base.Dispose();
        onBuildingSelected -= OnBuildingSelected;
    }

    private void OnBuildingSelected()
    {
        UI.UIManager.inst.OpenDlg("ParadeGroundDlg", null, true, true, true);
        AudioManager.Instance.PlaySound("sfx_city_click_parade_ground", false);
    }
}

/*
 * Shows the scout cost, travel time and target coordinates for a location, and on confirmation
 * starts a scout march to it. OnOpen takes both coordinates from its Parameter, and OnShow then
 * fills the labels.
 */
using UnityEngine;

public class PopupScoutInfo : UI.Dialog
{
    public class Parameter : UI.Dialog.DialogParameter
    {
        public Coordinate startLocation;
        public Coordinate endLocation;
    }

    [System.Serializable]
    protected class Panel
    {
        public UITexture PlayerIcon;
        public UISprite RankIcon;
        public UILabel RankLabel;
        public UILabel OwnerPower;
        public UILabel ownerName;
        public UILabel cost;
        public UILabel time;
        public UILabel coordinateK;
        public UILabel coordinateX;
        public UILabel coordinateY;

        public UIButton BT_scout;
        public UIButton BT_back;
        public UIButton BT_close;
    }

    [SerializeField]
    private Panel panel; 
    
    private Coordinate _startCoordinate;
    private Coordinate _targetCoordinate;

    private int calcTime()
    {
        // Travel time for the scout march between the two stored coordinates, formatted by OnShow.
        return DB.MarchData.CalcScoutTime(_startCoordinate, _targetCoordinate);
    }

    private int calcCost()
    {
        // Silver cost read from the game config entry "scout_cost_silver_value", truncated to int.
        return (int)ConfigManager.inst.DB_GameConfig.GetData("scout_cost_silver_value").Value;
    }

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter parameter = orgParam as Parameter;

        // With no Parameter, the coordinates keep their earlier values.
        if (parameter != null)
        {
            _startCoordinate = parameter.startLocation;
            _targetCoordinate = parameter.endLocation;
        }
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        panel.coordinateK.text = _targetCoordinate.K.ToString();
        panel.coordinateX.text = _targetCoordinate.X.ToString();
        panel.coordinateY.text = _targetCoordinate.Y.ToString();

        panel.time.text = Utils.FormatTime(calcTime());
        panel.cost.text = calcCost().ToString();

    }

    public void OnBackPress()
    {
        UI.UIManager.inst.BackToPreDlg();
    }

    public void OnClosePress()
    {
        UI.UIManager.inst.CloseDlg();
    }

    public void OnScoutButtonPressed()
    {
        // Starts the scout toward the target coordinate, then closes the dialog.
        GameEngine.Instance.marchSystem.StartScout(_targetCoordinate);
        UI.UIManager.inst.CloseDlg();
    }
}

/*
 * One trade help request row: shows the requester, the resource wanted, and for the player's own
 * request a countdown and cancel button in place of send. Send opens the resource popup aimed at
 * the requester's city. Cancel asks the server and then has the open AllianceTradeDlg rebuild its
 * rows, which also destroys this one.
 */
using UnityEngine;

public class AllianceTradeRequestItem : MonoBehaviour
{
    public UITexture mPlayerIcon;
    public UILabel mPlayerName;
    public UILabel mPowerAmount;
    public UISprite mNeedIcon;
    public GameObject mSendBtn;
    public GameObject mCancelBtn;
    public UILabel mTimeLeft;

    double _secondsLeft;
    long _jobID;
    long _uid;
    Coordinate _loc = new Coordinate();

    public void SetDetails(long jobID, long UID, string playerName, string portrait, string customIconUrl, int power, CityManager.ResourceTypes resType, double timeLeft, Coordinate loc)
    {
        _jobID = jobID;
        _uid = UID;
        _loc = loc;
        // Seconds remaining; Update counts it down only on the player's own row.
        _secondsLeft = timeLeft;

        CustomIconLoader.Instance.requestCustomIcon(mPlayerIcon, portrait, customIconUrl, false);

        mPlayerName.text = playerName;
        mPowerAmount.text = Utils.FormatThousands(power.ToString());
        // Resource types outside these four leave the sprite unchanged.
        switch (resType)
        {
            case CityManager.ResourceTypes.FOOD:
                mNeedIcon.spriteName = "food_icon";
                break;
			case CityManager.ResourceTypes.WOOD:
				mNeedIcon.spriteName = "wood_icon";
				break;

			case CityManager.ResourceTypes.SILVER:
				mNeedIcon.spriteName = "silver_icon";
				break;

			case CityManager.ResourceTypes.ORE:
				mNeedIcon.spriteName = "ore_icon";
				break;
			default:
                break;
        }
        if (UID == PlayerData.inst.uid)
        {
            mSendBtn.SetActive(false); // hide "send" if that is u
            mCancelBtn.SetActive(true); // show "cancel"
            mTimeLeft.gameObject.SetActive(true); // show time left if that is u
        }
        else
        {
            mSendBtn.SetActive(true); // show "send"
            mCancelBtn.SetActive(false); // hide "cancel"
            mTimeLeft.gameObject.SetActive(false); // hide time left if that is not you
        }
    }

    public void OnSendBtnPressed()
    {
        int level = CityManager.inst.GetHighestBuildingLevelFor("marketplace");
        if (level < 1) level = 1; // set to level 1 just for simulation

        BuildingInfo buildingInfo = ConfigManager.inst.DB_Building.GetData("marketplace", level);

        AllianceSendResources.Parameter sendTradeParam = new AllianceSendResources.Parameter();
        sendTradeParam.Uid = _uid;

        // Same tax and capacity derivation as AllianceTradeDlg.SendMemberHelp; the two should stay
        // in step.
        float gameTradeTax = ConfigManager.inst.DB_BenefitCalc.GetFinalData(0f, "calc_tradetax");
        sendTradeParam.TaxPercent = System.Math.Round(gameTradeTax, 2);
        sendTradeParam.MaxResourceLoad = ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)buildingInfo.Benefit_Value_1, "calc_trade_capacity");
        sendTradeParam.TargetLocation = _loc;

        UI.UIManager.inst.OpenPopup("AllianceSendTradePopup", sendTradeParam);
    }

	public void OnCancelBtnPressed()
	{
		// The server is given both the requester's uid and the request's job id.
		MessageHub.inst.GetPortByAction("Alliance:cancelTradeHelp").SendRequest(Utils.Hash("uid", _uid, "job_id", _jobID), CancelCallback, true);
	}

	void CancelCallback(bool ret, object data)
	{
		// Runs whatever the reply; the dialog's rebuild destroys this row along with the others.
		Utils.FindClass<AllianceTradeDlg>().RefreshRequests();
	}

	void Update()
	{
		if(_uid == PlayerData.inst.uid)
		{
			// Counts down by frame time; e.g. 90 seconds and a 0.02 second frame leave 89.98 to
			// format.
			_secondsLeft -= Time.deltaTime;
			if (_secondsLeft > 0)
			{
                mTimeLeft.text = Utils.ConvertSecsToString(_secondsLeft);
			}
            else
            {
                // trade expired, refresh the whole list
                AllianceTradeDlg dlg = Utils.FindClass<AllianceTradeDlg>();
                // Expired requests get no row in the rebuild, so this row is removed with the
                // others.
                dlg.RefreshRequests();
            }
        }
	}
}

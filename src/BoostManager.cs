/*
 * Offers boost helpers through a lazily created single instance. It lists on-sale item boosts of a
 * category from config. It also gates an action behind a peace-shield warning: when the city has a
 * peace shield job, a yes/no popup must be confirmed before the callback runs. The three item-id
 * queries at the end return fixed values.
 */
using System.Collections.Generic;
using UI;
using I2.Loc;

public class BoostManager
{
    private static BoostManager _instance;
    public static BoostManager Instance
    {
        get
        {
            // Created on first access and reused afterwards.
            if (_instance == null)
                _instance = new BoostManager();

            return _instance;
        }
    }

    public List<BoostStaticInfo> GetBoostStaticInfoByCategory(BoostCategory category)
    {
        List<BoostStaticInfo> infos = new List<BoostStaticInfo>();
        foreach (var kp in ConfigManager.inst.DB_Boosts.Item2Boosts)
        {
            // Only boosts of the requested category that are marked on sale are returned.
            if (kp.Value.Category == category && kp.Value.OnSale)
            {
                infos.Add(kp.Value);
            }
        }
        return infos;
    }
    public bool HadPeaceShield()
    {
        // A nonzero peaceShieldJobId means a shield job is present.
        return PlayerData.inst.playerCityData.peaceShieldJobId != 0;
    }
    public void ShowPeaceShieldWarning(System.Action callBack)
    {
        if (PlayerData.inst.playerCityData.peaceShieldJobId != 0)
        {
            var gameConfig = ConfigManager.inst.DB_GameConfig.GetData("break_shield_add_cd");
            // The config value is divided by 60 with integer division, for example 150 gives 2; a
            // missing config entry gives 0.
            int minutes = gameConfig == null ? 0 : gameConfig.ValueInt / 60;
            // Key "0" fills the first placeholder of the warning text with the minute count.
            Dictionary<string, string> tips = new Dictionary<string, string>()
            {
                {"0",minutes.ToString()}
            };
            UIManager.inst.OpenPopup("ConfirmWithPeaceShield", new DoubleButtonPopup.Parameter
            {
                setType = DoubleButtonPopup.Parameter.SET_BUTTON_TEXT,
                title = ScriptLocalization.Get("id_uppercase_confirm", true),
                description = ScriptLocalization.GetWithPara("peace_shield_break_cooldown_warning",tips,true),
                leftButtonText = ScriptLocalization.Get("id_uppercase_no", true),
                rightButtonText = ScriptLocalization.Get("id_uppercase_yes", true),
                leftButtonClickEvent = null,
                rightButtonClickEvent = () =>
                {
                    if (callBack != null)
                    {
                        callBack();
                    }
                }
            });

        }
        else
        {
            // With no shield the callback runs at once, without any popup.
            if (callBack != null)
            {
                callBack();
            }

        }

        
    }
    /// <summary>
    /// Returns false for every id.
    /// </summary>
    public bool CheckBoostIsStart(int item_internalId)
    {
        return false;
    }
    /// <summary>
    /// Returns 0 for every id.
    /// </summary>
    public float GetProgreeValue(int item_internalId)
    {
        return 0f;
    }

    /// <summary>
    /// Returns 0 for every id.
    /// </summary>
    public int GetBoostRemainTime(int item_internalId)
    {
        return 0;
    }


}

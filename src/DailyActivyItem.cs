/*
 * Renders one daily-activity row: an icon, a name, and either an unlock requirement or a score
 * such as "7/10" derived from progress. SetData caches the activity id and lock state.
 * DisplayDailyActivy later uses them to either toast the unlock level or open the detail popup,
 * and Refresh reruns SetData from that id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB;
using UI;
using I2.Loc;

public class DailyActivyItem : MonoBehaviour
{
    public UILabel title;
    public UISprite lockImage;
    public UILabel currentProgressValue;
    public UILabel CompleteProgressValue;
    public UILabel requireProgressValue;
    public UITexture icon;

    int currentActivyId;
    /// <summary>
    /// Set by SetData. When true, tapping the row shows a toast instead of the detail popup.
    /// </summary>
    bool isLock;

    public ComplexTypeIcon complexIcon;
    private static Dictionary<string, int> bmw;


    public void DisplayDailyActivy()
    {
        if (isLock)
        {
            DailyActivyInfo info = ConfigManager.inst.DB_DailyActivies.GetDailyActivyInfo(currentActivyId);

            Dictionary<string, string> para = new Dictionary<string, string>();

            para.Add("num", info.UnlockLevel.ToString());

            string tip = ScriptLocalization.GetWithPara("toast_daily_reward_requirement_tip", para, true);

            // Toast with the required level, shown for 4 seconds; the detail popup is not opened.
            UIManager.inst.toast.Show(tip, null, 4.0f, false);
            return;
        }


        DailyActiveDetailPopup.Parameter parameter = new DailyActiveDetailPopup.Parameter();
        parameter.activy_id = this.currentActivyId;

        UIManager.inst.OpenPopup("DailyActivy/DailyActivyDetailPopUp", parameter);
    }


    public void Refresh()
    {
        DailyActivyInfo info = ConfigManager.inst.DB_DailyActivies.GetDailyActivyInfo(currentActivyId);

        if (info != null)
        {
            SetData(info);
        }

    }

    public void Clear()
    {
        complexIcon.Clear();
    }

    public void SetData(DailyActivyInfo info)
    {
        currentActivyId = info.internalId;
        ComplexTypeIcon.ImageType imgType = ComplexTypeIcon.ImageType.None;
        ComplexTypeIcon.SubType subType = ComplexTypeIcon.SubType.None;

        // Maps the configured image kind to the icon loader. "building" gives a GameObject
        // building icon, "daily" gives a daily texture, and every other value gives an item
        // texture.
        switch (info.ImageType)
        {
            case "building":
                imgType = ComplexTypeIcon.ImageType.GO;
                subType = ComplexTypeIcon.SubType.Building;
                break;
            case "daily":
                imgType = ComplexTypeIcon.ImageType.UITexture;
                subType = ComplexTypeIcon.SubType.Daily;
                break;
            default:
                imgType = ComplexTypeIcon.ImageType.UITexture;
                subType = ComplexTypeIcon.SubType.Items;
                break;
        }
        
        
        complexIcon.SetData(info.Image, imgType, subType);


        DailyActivyData data = DBManager.inst.DB_DailyActives.Get(currentActivyId);

        title.text = info.Name;

        // All value labels and the lock image start hidden, so each branch only turns on the ones
        // it needs.
        NGUITools.SetActive(currentProgressValue.gameObject, false);
        NGUITools.SetActive(CompleteProgressValue.gameObject, false);
        NGUITools.SetActive(requireProgressValue.gameObject, false);
        NGUITools.SetActive(lockImage.gameObject, false);
        // Locked when UnlockLevel exceeds the stronghold level, matching the dialog's IsLock.
        if (info.UnlockLevel > CityManager.inst.mStronghold.mLevel)
        {
            isLock = true;
            NGUITools.SetActive(lockImage.gameObject, true);

            NGUITools.SetActive(currentProgressValue.gameObject, false);
            NGUITools.SetActive(CompleteProgressValue.gameObject, false);
            NGUITools.SetActive(requireProgressValue.gameObject, true);
            GreyUtility.Grey(icon.gameObject);

            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("num", info.UnlockLevel.ToString());

            requireProgressValue.text = ScriptLocalization.GetWithPara("tavern_daily_rewards_unlock_requirement", para, true);
        }
        else
        {
            isLock = false;
            GreyUtility.Normal(icon.gameObject);
            float value = 0;
            int maxScore = info.MaxScore;

            if (data != null)
            {
                // Score earned = floor(Progress / Value × Score), capped at MaxScore. For example,
                // Progress 3, Value 2 and Score 5 give floor(7.5) = 7, which shows as 5/5 if
                // MaxScore is 5. No record means 0.
                value = (float)data.Progress / info.Value;
                value *= info.Score;
                value = Mathf.Floor(value);
                if (value > maxScore)
                {
                    value = maxScore;
                }
            }
            // Exactly one of the two labels shows; the complete one appears once the score reaches
            // MaxScore.
            NGUITools.SetActive(this.CompleteProgressValue.gameObject, value >= maxScore);
            NGUITools.SetActive(this.currentProgressValue.gameObject, value < maxScore);

            currentProgressValue.text = value.ToString() + "/" + maxScore.ToString();
            CompleteProgressValue.text = value.ToString() + "/" + maxScore.ToString();
        }
    }

}

/*
 * Shows one daily-activity reward chest in a state chosen from the player's point total and list
 * of opened chests, and opens the reward list popup when used. The owning dialog sets the show and
 * close callbacks before SetData. The chest calls the show callback before opening the popup and
 * hands the close callback to it. Refresh reapplies SetData from the stored reward id.
 */
using System;
using UnityEngine;
using DB;
using UI;

public class DailyActivyChest : MonoBehaviour
{
    public UI2DSprite openBox;
    public UI2DSprite closeBox;
    public GameObject effect;
    int id;

    public Action onCloseHandler;
    public Action onShowHandler;
    /// <summary>
    /// Effect visibility chosen by the last SetData. ShowChestEffect restores it after the dialog
    /// has hidden it.
    /// </summary>
    bool effectShow;


    public void SetData(DailyActiveRewardInfo info)
    {
        id = info.internalId;
        NGUITools.SetActive(closeBox.gameObject, false);
        NGUITools.SetActive(openBox.gameObject, false);

        // Not yet reached gives a closed, greyed chest with no effect. Reached and already opened
        // gives the open box. Reached but unopened gives the closed box with the effect, ungreyed.
        if (info.RequrieScore > DBManager.inst.DB_DailyActives.CurrentPoint)
        {
            NGUITools.SetActive(effect, false);
            NGUITools.SetActive(closeBox.gameObject, true);
            GreyUtility.Grey(this.gameObject);
        }
        else if (DBManager.inst.DB_DailyActives.IsHadOpen(info.internalId))
        {
            NGUITools.SetActive(effect, false);
            NGUITools.SetActive(openBox.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(closeBox.gameObject, true);
            NGUITools.SetActive(effect, true);
            GreyUtility.Normal(this.gameObject);
        }

        effectShow = effect.gameObject.activeSelf;

    }

    public void HideChestEffect()
    {
        NGUITools.SetActive(effect, false);
    }

    public void ShowChestEffect()
    {
        NGUITools.SetActive(effect, effectShow);
    }

    public void Clear()
    {
        onCloseHandler = null;
        onShowHandler = null;
    }

    public void Refresh()
    {
        DailyActiveRewardInfo info = ConfigManager.inst.DB_DailyActivies.GetDailyActiveRewardInfo(id);

        if (info != null)
        {
            SetData(info);
        }

    }

    public void DisplayRewawrdItem()
    {
        if (onShowHandler != null)
        {
            onShowHandler();
        }

        DailyActiveRewardListPopup.Parameter parameter = new DailyActiveRewardListPopup.Parameter();
        parameter.reward_id = id;
        parameter.onCloseHandler = this.onCloseHandler;

        UIManager.inst.OpenPopup("DailyActivy/DailyActivyRewardPopUp", parameter);
    }

}

/*
 * HUD for a round participant shown in the scene, implementing IRoundPlayerHud. Health appears
 * only as a two-layer bar, and the mana and health number setters do nothing. Initialize wires
 * Foreground's tween-finished callback so Background catches up to Foreground after each change.
 * It also clears buffs, resets the bar and hides the arrow. The class also shows floating numbers,
 * an optional lord portrait and an arrow marker.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

public class RoundPlayerHud : MonoBehaviour, IRoundPlayerHud
{
    public DragonKnightScrollBar Foreground;
    public DragonKnightScrollBar Background;

    public NumberController Decrease;
    public NumberController Increase;

    public GameObject Arrow;

    public RoundPlayerBuffBar BuffBar;

    public MeshRenderer LordIcon;

    public GameObject LordInfo;

    public void Initialize()
    {
        // Must run before SetHealthProgress for Background to follow Foreground; without it
        // Background never moves.
        Foreground.OnTweenFinished = OnTweenFinished;
        BuffBar.HideAll();

        Foreground.Reset();
        SetArrow(false);
    }

    private void OnTweenFinished()
    {
        // Background jumps to Foreground's final value only after Foreground's tween ends, so it
        // lags behind.
        Background.SetProgress(Foreground.GetProgress());
    }

    public void SetHealthProgress(float progress)
    {
        Foreground.SetProgress(progress);
    }

    public void SetHealthNumber(int health, int healthMax)
    {

    }

    public void SetManaProgress(float progress)
    {

    }

    public void SetManaNumber(int mana, int manaMax)
    {

    }

    public void SetLordInfo(UserData userData)
    {
        // A null user hides the lord info and leaves the icon untouched.
        LordInfo.SetActive(userData != null);

        if (userData != null)
        {
            // The icon is requested onto LordIcon's material.
            CustomIconLoader.Instance.requestCustomIcon(LordIcon.material, userData.PortraitIconPath, userData.Icon);
        }
    }

    public void SetDecreaseHealth(int number, Color color)
    {
        Decrease.Play(number.ToString(), color);
    }

    public void SetIncreaseHealth(int number, Color color)
    {
        Increase.Play(number.ToString(), color);
    }


    public void SetArrow(bool active)
    {
        Arrow.SetActive(active);
    }


    public void SetBuffs(List<BattleBuff> buffs)
    {
        BuffBar.SetBuffs(buffs);
    }

    public void DecreaseCDTime()
    {
        //do nothing here
    }
}

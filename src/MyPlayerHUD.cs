/*
 * The local player's battle HUD, implementing IRoundPlayerHud. It shows health and mana bars with
 * numbers, the portrait, floating damage and heal numbers, and the buff bar. Reset pulls current
 * dungeon health and mana, with their maxima, from AttributeCalcHelper. Each progress setter moves
 * the main bar at once, then tweens the back sprite to the same width after m_Delay, so it trails
 * behind. DecreaseCDTime forwards to the battle HUD.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

public class MyPlayerHUD : MonoBehaviour, IRoundPlayerHud
{
    public UITexture m_Portrait;

    public UIProgressBar m_Health;
    public UILabel m_HealthNumber;
    public UISprite m_HealthFront;
    public UISprite m_HealthBack;

    public UIProgressBar m_Mana;
    public UILabel m_ManaNumber;
    public UISprite m_ManaFront;
    public UISprite m_ManaBack;

    public NumberController Decrease;
    public NumberController Increase;

    public MyPlayerBuffBar BuffBar;

    /// <summary>
    /// Seconds before the back bar starts shrinking or growing toward the main bar's value.
    /// </summary>
    public float m_Delay = 0.1f;

    public void Initialize()
    {
        BuffBar.HideAll();
    }

    public void Reset()
    {
        BuffBar.HideAll();

        var health = AttributeCalcHelper.Instance.GetCurrentAttibuteValueInDungen(DragonKnightAttibute.Type.Health, 0);
        // Health maximum comes from the out-of-battle health attribute, while the mana maximum
        // below is calculated from the MP attribute.
        var healthMax = AttributeCalcHelper.Instance.DragonKnightOutBattleHealthAttribute;
        SetHealthNumber(health, healthMax);
        // Multiplying by 1.0f forces float division; for example, 300 / 400 gives 0.75 instead of
        // integer 0.
        SetHealthProgress(1.0f * health / healthMax);

        int mp = AttributeCalcHelper.Instance.GetCurrentAttibuteValueInDungen(DragonKnightAttibute.Type.MP, 0);
        int mpMax = AttributeCalcHelper.Instance.CalcDragonKnightAttribute(DragonKnightAttibute.Type.MP);
        SetManaNumber(mp, mpMax);
        SetManaProgress(1.0f * mp / mpMax);

        UpdatePortait();
    }

    //head icon
    private void UpdatePortait()
    {
        // Gender selects the male or female portrait texture.
        string fileName = PlayerData.inst.dragonKnightData.Gender == DragonKnightGender.Male ? "dk_portrait_male" : "dk_portrait_female";

        BuilderFactory.Instance.HandyBuild(m_Portrait, "Texture/DragonKnight/Portrait/" + fileName, null, false, true, string.Empty);
    }

    public void SetHealthProgress(float progress)
    {
        m_Health.value = progress;
        // Back width is front width times progress; for example, a 200-wide front at 0.75 tweens
        // the back to 150 over 0.45 seconds.
        var tween = TweenWidth.Begin(m_HealthBack, 0.45f, (int)(m_HealthFront.width * m_Health.value));
        tween.delay = m_Delay;
    }

    public void SetHealthNumber(int health, int healthMax)
    {
        m_HealthNumber.text = string.Format("{0}/{1}", health, healthMax);
    }

    public void SetManaProgress(float progress)
    {
        m_Mana.value = progress;
        var tween = TweenWidth.Begin(m_ManaBack, 0.45f, (int)(m_ManaFront.width * m_Mana.value));
        tween.delay = m_Delay;
    }

    public void SetManaNumber(int mana, int manaMax)
    {
        m_ManaNumber.text = string.Format("{0}/{1}", mana, manaMax);
    }

    public void SetDecreaseHealth(int number, Color color)
    {
        Decrease.Play(number.ToString(), color);
    }

    public void SetIncreaseHealth(int number, Color color)
    {
        Increase.Play(number.ToString(), color);
    }

    public void SetBuffs(List<BattleBuff> buffs)
    {
        BuffBar.SetBuffs(buffs);
    }

    public void DecreaseCDTime()
    {
        DragonKnightSystem.Instance.Controller.BattleHud.DecreaseCDTime();
    }


}

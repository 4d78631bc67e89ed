using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The health, mana and buff display of a dragon knight battle combatant: the player's own
/// (MyPlayerHUD) or the one over each combatant (RoundPlayerHud).
/// </summary>
public interface IRoundPlayerHud
{
    void Initialize();

    void SetHealthProgress(float progress);

    void SetHealthNumber(int health, int healthMax);

    void SetManaProgress(float progress);

    void SetManaNumber(int mana, int manaMax);

    void SetDecreaseHealth(int number, Color color);

    void SetIncreaseHealth(int number, Color color);

    void SetBuffs(List<BattleBuff> buffs);

    void DecreaseCDTime();
}

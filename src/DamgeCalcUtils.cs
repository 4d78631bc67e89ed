/*
 * Turns attack numbers into signed health changes. Damage comes back negative and healing
 * positive, each rounded up and floored at zero before the sign is applied.
 */
using System;
using UnityEngine;


public class DamgeCalcUtils
{
    public DamgeCalcUtils()
    {
        
    }

    public static  int CalcSpellDamge(int magicDamge, double spellDamgeCoefficient = 1)
    {
        double  ceilDamge = magicDamge * spellDamgeCoefficient;
        int real = Mathf.Max(0, (int)Math.Ceiling(ceilDamge));
        return -real;
    }

    public static int CalcSpellHeal(int magicDamge, double spellHealCoefficient = 1)
    {
        double  ceilDamge = magicDamge * spellHealCoefficient;
        int real = Mathf.Max(0, (int)Math.Ceiling(ceilDamge));
        return real;
       
    }

    public static int CalcPhysicsDamge(int damge, int defense, double spellDamgeCoefficient = 1)
    {

        // Defense is scaled by the configured defence rate, whose row is read directly. With
        // damage 100, defense 50, rate 0.5 and coefficient 1, the result is -75.
        GameConfigInfo gameConfig = ConfigManager.inst.DB_GameConfig.GetData("dragon_knight_defence_rate");
        double ceilDamge = (damge - defense * gameConfig.Value) *spellDamgeCoefficient;
        int rawPhysicsDamge = (int)Math.Ceiling(ceilDamge);
        int realPhysicsDamge = Math.Max(0, rawPhysicsDamge);
        return -realPhysicsDamge;

    }




}

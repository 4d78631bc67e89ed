using System.Collections.Generic;
using UnityEngine;

namespace DunplayManagement
{
    /// <summary>
    /// Works out what a small round does. A plain attack deals the trigger's attack, lessened by the
    /// target's defence. A talent skill costs its mana and starts its cooldown, then by its active
    /// type: a heal gives back active_value_1 of the target's health plus active_value_2; a damaging
    /// skill deals active_value_1 times the trigger's attack (magic attack plus the element's power
    /// for a fire, water or nature skill) plus active_value_2, a physical one lessened by defence,
    /// and a splash hits the targets beside the main one for half. Its buff (active_buff_id_1) goes
    /// on every target for active_buff_round rounds, and a guard skill with a rebound
    /// (active_value_3) makes its targets return that share of the damage they take meanwhile.
    /// Damage taken comes back to the attacker by the target's rebound rate, as one more result.
    /// </summary>
    public class SmallRoundResultCreater
    {
        private const float SPLASH_RATE = 0.5f;

        /// <summary>
        /// The round being made; its skill is the one used.
        /// </summary>
        public SmallRound currentRound;

        public List<RoundResult> CreateSmallRoundResults(RoundPlayer trigger, List<RoundPlayer> targets)
        {
            List<RoundResult> results = new List<RoundResult>();
            int skillId = currentRound != null ? currentRound.SkillId : trigger.SkillId;
            DragonKnightTalentInfo skill = null;
            if (skillId > 0)
                skill = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(skillId);
            if (skill != null)
                trigger.UseSkill(skill);

            int rebound = 0;
            for (int i = 0; i < targets.Count; i++)
            {
                RoundPlayer target = targets[i];
                RoundResult result = new RoundResult();
                result.Target = target;

                if (skill == null)
                {
                    result.Damage = Mitigate(trigger.Damge, target.Defense);
                }
                else
                {
                    result.MagicType = string.IsNullOrEmpty(skill.magicType) ? DragonKnightTalentInfo.MagicType.PHYSICS : skill.magicType;
                    if (skill.IsHeal())
                    {
                        result.Heal = Mathf.CeilToInt(target.HealthMax * skill.activeValue1 + skill.activeValue2);
                    }
                    else if (skill.HasDamge())
                    {
                        result.Damage = GetSkillDamage(skill, trigger, target);
                        if (skill.IsSplash() && i > 0)
                            result.Damage = Mathf.Max(1, Mathf.CeilToInt(result.Damage * SPLASH_RATE));
                    }

                    if (skill.buffId > 0 && skill.activeBuffRound > 0)
                        result.Buffs = new List<BattleBuff> { CreateBuff(skill) };

                    if (skill.IsMyself() && skill.HasRebound())
                    {
                        result.ReboundRate = skill.activeValue3;
                        result.ReboundRounds = Mathf.Max(1, skill.activeBuffRound);
                    }
                }

                if (result.Damage > 0 && target != trigger)
                    rebound += Mathf.CeilToInt(result.Damage * target.ReboundRate);
                results.Add(result);
            }

            if (rebound > 0)
            {
                RoundResult back = new RoundResult();
                back.Target = trigger;
                back.Damage = rebound;
                results.Add(back);
            }
            return results;
        }

        private static int GetSkillDamage(DragonKnightTalentInfo skill, RoundPlayer trigger, RoundPlayer target)
        {
            switch (skill.magicType)
            {
                case DragonKnightTalentInfo.MagicType.FIRE:
                    return Spell(trigger.MagicDamge * skill.activeValue1 + skill.activeValue2 + trigger.FireDamge);
                case DragonKnightTalentInfo.MagicType.WATER:
                    return Spell(trigger.MagicDamge * skill.activeValue1 + skill.activeValue2 + trigger.WaterDamge);
                case DragonKnightTalentInfo.MagicType.NATURE:
                    return Spell(trigger.MagicDamge * skill.activeValue1 + skill.activeValue2 + trigger.NatureDamge);
            }
            return Mitigate(trigger.Damge * skill.activeValue1 + skill.activeValue2, target.Defense);
        }

        /// <summary>
        /// Spells pass by defence.
        /// </summary>
        private static int Spell(float attack)
        {
            return Mathf.Max(1, Mathf.CeilToInt(attack));
        }

        /// <summary>
        /// Defence takes its share off a blow: attack 100 on defence 100 deals 50, on defence 0 all
        /// 100. Every blow deals at least 1.
        /// </summary>
        private static int Mitigate(float attack, float defense)
        {
            if (attack <= 0f)
                return 1;
            float damage = attack * attack / (attack + Mathf.Max(0f, defense));
            return Mathf.Max(1, Mathf.CeilToInt(damage));
        }

        private static BattleBuff CreateBuff(DragonKnightTalentInfo skill)
        {
            BattleBuff buff = new BattleBuff();
            buff.BuffId = skill.buffId;
            buff.Rounds = skill.activeBuffRound;
            DragonKnightTalentBuffInfo info = ConfigManager.inst.DBDragonKnightTalentBuff.GetData(skill.buffId);
            if (info != null && info.Benefit != null)
                buff.Benefits = new Dictionary<string, float>(info.Benefit.benefits);
            return buff;
        }
    }
}

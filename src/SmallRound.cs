using System.Collections;
using System.Collections.Generic;

namespace DunplayManagement
{
    /// <summary>
    /// One combatant's turn: the trigger plays its take; when the blow or spell lands (a Hit or
    /// SpellHit packet) every result is handed to its combatant as a Hurt packet and logged; when the
    /// take ends (a Finish packet) the round is over and the trigger's turn state is reset.
    /// </summary>
    public class SmallRound : IRound
    {
        private const string HEAL_VFX = DragonKnightUtils.VFX_PATH + "fx_heal";
        private const string UNDER_ATTACK_VFX = DragonKnightUtils.UNDER_ATTACK_PATH + "fx_under_attack_";

        private Hashtable _data = new Hashtable();
        private bool _isFinish = false;
        private bool _isHit = false;

        public int GUID { get; set; }
        public int RoundID { get; set; }
        public int SkillId { get; set; }
        public long MainTargetId { get; set; }
        public bool IsNeedToValidate { get; set; }
        public RoundPlayer Trigger { get; set; }
        public List<RoundPlayer> Targets { get; set; }
        public List<RoundResult> Results { get; set; }

        public bool IsFinish
        {
            get { return _isFinish; }
        }

        /// <summary>
        /// Playback flags set by BattleManager: "isHeal" and "targetIsEnemy".
        /// </summary>
        public void SetData(string key, object value)
        {
            _data[key] = value;
        }

        private bool GetFlag(string key)
        {
            return _data[key] is bool && (bool)_data[key];
        }

        /// <summary>
        /// A talent skill puts its marker on the user's side of the HUD, then the trigger starts its
        /// take.
        /// </summary>
        public void Start()
        {
            if (SkillId > 0 && DragonKnightSystem.Instance.IsReady)
            {
                DragonKnightBattleHud hud = DragonKnightSystem.Instance.Controller.BattleHud;
                if (Trigger.PlayerCamp == RoundPlayer.Camp.Moral)
                    hud.AddKillStackItem(SkillId, null);
                else
                    hud.AddOppKillStackItem(SkillId, null);
            }
            BattleManager.Instance.SendPacket(new DragonKnightPacket(DragonKnightPacket.PacketType.Attack, Trigger.PlayerId));
        }

        /// <summary>
        /// Quick battle: the results are applied without playback (the buffs were already put on by
        /// BattleManager) and the round ends.
        /// </summary>
        public void AutoStep()
        {
            _isHit = true;
            for (int i = 0; i < Results.Count; i++)
            {
                Results[i].Target.ApplyResult(Results[i], false);
            }
            Log();
            _isFinish = true;
        }

        /// <summary>
        /// The first hit of the take shows the results; later ones do nothing.
        /// </summary>
        public void UnderAttack()
        {
            if (_isHit)
                return;
            _isHit = true;

            bool isHeal = GetFlag("isHeal");
            for (int i = 0; i < Results.Count; i++)
            {
                RoundResult result = Results[i];
                if (result.Target.Receiver != null)
                {
                    string vfx = isHeal ? HEAL_VFX : UNDER_ATTACK_VFX + result.MagicType;
                    VfxManager.Instance.CreateAndPlay(vfx, result.Target.Receiver.transform);
                }
                BattleManager.Instance.SendPacket(new DragonKnightPacket(DragonKnightPacket.PacketType.Hurt, result.Target.PlayerId, result));
            }
            Log();
        }

        /// <summary>
        /// A take that ends before its hit still hands out its results.
        /// </summary>
        public void MarkFinish()
        {
            if (_isFinish)
                return;
            UnderAttack();
            _isFinish = true;
            Trigger.ResetRoundPlayerState();
        }

        private void Log()
        {
            int damage = 0;
            int heal = 0;
            for (int i = 0; i < Results.Count; i++)
            {
                if (Results[i].Target != Trigger || Targets.Contains(Trigger))
                {
                    damage += Results[i].Damage;
                    heal += Results[i].Heal;
                }
            }
            Hashtable resultData = new Hashtable();
            resultData.Add("skill", SkillId);
            resultData.Add("target", MainTargetId);
            resultData.Add("damage", damage);
            resultData.Add("heal", heal);
            BattleManager.Instance.AddRoundLogData(this, resultData);
            BattleManager.Instance.SetPlayerLog();
        }
    }
}

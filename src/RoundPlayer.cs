using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DB;
using DunplayManagement;

/// <summary>
/// A combatant of the dragon knight battle: a knight or a dungeon monster, with its attributes
/// (its base values run through the in-battle benefit calcs with its buffs), its current health and
/// mana, its skills and their cooldowns (in rounds), and its buffs. Its model carries a
/// GuardEventReceiver; a state machine plays its takes: idle, the attack (the trigger's take sends
/// the hit and then the finish of its small round to BattleManager), hurt and dead. The player's
/// own knight (PlayerId 1) shows on the battle HUD's MyPlayerHUD.
/// </summary>
public class RoundPlayer
{
    public enum Camp
    {
        Moral,
        Evil,
    }

    public const string STATE_IDLE = "guard_idle";
    public const string STATE_ATTACK = "guard_attack";
    public const string STATE_HURT = "guard_hurt";
    public const string STATE_DEAD = "guard_dead";

    private const string TAKE_IDLE = "idle";
    private const string TAKE_ATTACK = "attack";
    private const string TAKE_SKILL = "skill";
    private const string TAKE_HURT = "hurt";
    private const string TAKE_DEAD = "dead";

    /// <summary>
    /// Seconds into the attack take when the blow lands, and its length, where the model has no
    /// clip for the take.
    /// </summary>
    private const float HIT_TIME = 0.5f;
    private const float ACTION_TIME = 1.2f;
    private const float HURT_TIME = 0.6f;

    private static readonly Color DAMAGE_COLOR = Color.red;
    private static readonly Color HEAL_COLOR = Color.green;

    private long _playerId;
    private int _skillId;
    private bool _isShutdown = false;

    /// <summary>
    /// The knight's data; null for a monster.
    /// </summary>
    protected DragonKnightData _data;
    protected string _modelName = string.Empty;
    protected IRoundPlayerHud _hud;

    private List<int> _skills = new List<int>();
    private Dictionary<int, int> _coolDowns = new Dictionary<int, int>();
    private List<BattleBuff> _buffs = new List<BattleBuff>();

    private float _reboundRate;
    private int _reboundRounds;

    private int _health;
    private int _mana;
    private int _healthMax;
    private int _manaMax;

    private float _damge;
    private float _magicDamge;
    private float _defense;
    private float _strong;
    private float _aromor;
    private float _intelligent;
    private float _constitution;
    private float _fireDamge;
    private float _waterDamge;
    private float _natureDamge;
    private float _rebund;
    private float _speed;
    private float _healthRecover;
    private float _manaRecover;

    private StateMachine _stateMachine = new StateMachine();
    private GuardEventReceiver _receiver;
    private Animation _animation;

    public int TotalHeal;
    public int TotalHurt;

    public RoundPlayer(long playerId)
    {
        _playerId = playerId;
        _stateMachine.AddState(new IdleState(this));
        _stateMachine.AddState(new AttackState(this));
        _stateMachine.AddState(new HurtState(this));
        _stateMachine.AddState(new DeadState(this));
    }

    public long PlayerId
    {
        get { return _playerId; }
    }

    public virtual Camp PlayerCamp
    {
        get { return Camp.Moral; }
    }

    /// <summary>
    /// The skill of this turn; 0 for a plain attack.
    /// </summary>
    public int SkillId
    {
        get { return _skillId; }
        set { _skillId = value; }
    }

    public StateMachine StateMacine
    {
        get { return _stateMachine; }
    }

    public GuardEventReceiver Receiver
    {
        get { return _receiver; }
    }

    public Animation Animation
    {
        get { return _animation; }
    }

    public bool IsAlive
    {
        get { return _health > 0; }
    }

    private bool IsMyPlayer
    {
        get { return _data != null && _data.UserId == PlayerData.inst.uid; }
    }

    public int Health
    {
        get { return _health; }
    }

    public int Mana
    {
        get { return _mana; }
    }

    public int HealthMax
    {
        get { return _healthMax; }
    }

    public int Damge
    {
        get { return Calc(_damge, DragonKnightAttibute.Type.Damge); }
    }

    public int MagicDamge
    {
        get { return Calc(_magicDamge, DragonKnightAttibute.Type.MagiceDamge); }
    }

    public int Defense
    {
        get { return Calc(_defense, DragonKnightAttibute.Type.Defense); }
    }

    public int Strong
    {
        get { return Calc(_strong, DragonKnightAttibute.Type.Strong); }
    }

    public int Aromor
    {
        get { return Calc(_aromor, DragonKnightAttibute.Type.Armor); }
    }

    public int Intelligent
    {
        get { return Calc(_intelligent, DragonKnightAttibute.Type.Intelligence); }
    }

    public int Constitution
    {
        get { return Calc(_constitution, DragonKnightAttibute.Type.Constitution); }
    }

    public int FireDamge
    {
        get { return Calc(_fireDamge, "ftk"); }
    }

    public int WaterDamge
    {
        get { return Calc(_waterDamge, "wtk"); }
    }

    public int NatureDamge
    {
        get { return Calc(_natureDamge, "ntk"); }
    }

    /// <summary>
    /// Percent of the damage taken that goes back to the attacker.
    /// </summary>
    public int Rebund
    {
        get { return Calc(_rebund, "reb"); }
    }

    public int Speed
    {
        get { return Calc(_speed, "sp"); }
    }

    /// <summary>
    /// The share of damage taken that goes back to the attacker: the rebound attribute plus a
    /// guard skill's rebound while it lasts.
    /// </summary>
    public float ReboundRate
    {
        get { return Rebund / 100f + (_reboundRounds > 0 ? _reboundRate : 0f); }
    }

    /// <summary>
    /// A knight: its attributes are those out of battle (the player's own as its profile shows
    /// them); it comes in with the dungeon run's health and mana, or full ones.
    /// </summary>
    public void SetupKnight(DragonKnightData data, List<int> skills, bool fullHealthAndMana)
    {
        _data = data;
        _modelName = data.Gender == DragonKnightGender.Female ? "DragonKnightFemale" : "DragonKnightMale";
        AttributeCalcHelper calc = AttributeCalcHelper.Instance;
        if (IsMyPlayer)
        {
            _damge = calc.DragonKnightOutBattleAttackAttribute;
            _magicDamge = calc.DragonKnightOutBattleMagicAttackAttribute;
            _defense = calc.DragonKnightOutBattleDefenceAttribute;
            _healthMax = calc.DragonKnightOutBattleHealthAttribute;
        }
        else
        {
            _damge = calc.CalcDragonKnightAttribute(DragonKnightAttibute.Type.Damge, data);
            _magicDamge = calc.CalcDragonKnightAttribute(DragonKnightAttibute.Type.MagiceDamge, data);
            _defense = calc.CalcDragonKnightAttribute(DragonKnightAttibute.Type.Defense, data);
            _healthMax = calc.CalcDragonKnightAttribute(DragonKnightAttibute.Type.Health, data);
        }
        _manaMax = calc.CalcDragonKnightAttribute(DragonKnightAttibute.Type.MP, data);
        _strong = calc.CalcDragonKnightAttribute(DragonKnightAttibute.Type.Strong, data);
        _aromor = calc.CalcDragonKnightAttribute(DragonKnightAttibute.Type.Armor, data);
        _intelligent = calc.CalcDragonKnightAttribute(DragonKnightAttibute.Type.Intelligence, data);
        _constitution = calc.CalcDragonKnightAttribute(DragonKnightAttibute.Type.Constitution, data);
        _healthRecover = Calc(0f, "hp_re");
        _manaRecover = Calc(0f, "mp_re");

        _skills.Clear();
        if (skills != null)
        {
            for (int i = 0; i < skills.Count; i++)
            {
                if (skills[i] > 0)
                    _skills.Add(skills[i]);
            }
        }

        if (fullHealthAndMana)
        {
            _health = _healthMax;
            _mana = _manaMax;
        }
        else
        {
            _health = Mathf.Clamp(calc.GetCurrentAttibuteValueInDungen(DragonKnightAttibute.Type.Health, data.UserId), 0, _healthMax);
            _mana = Mathf.Clamp(calc.GetCurrentAttibuteValueInDungen(DragonKnightAttibute.Type.MP, data.UserId), 0, _manaMax);
        }
    }

    /// <summary>
    /// A dungeon monster: its row's attack, defence, health, speed and rebound; no mana, no skills.
    /// </summary>
    public void SetupMonster(DungeonMonsterMainStaticInfo info)
    {
        _data = null;
        _modelName = info.Image;
        _damge = info.Attack;
        _defense = info.Defence;
        _healthMax = info.Health;
        _speed = info.Speed;
        _rebund = info.Rebound;
        _health = _healthMax;
        _mana = 0;
        _manaMax = 0;
        _skills.Clear();
    }

    /// <summary>
    /// Puts the model (DragonKnightUtils.NPC_PATH + its name) and the HUD up.
    /// </summary>
    public void Startup()
    {
        string path = DragonKnightUtils.NPC_PATH + _modelName;
        GameObject prefab = AssetManager.Instance.HandyLoad(path, null) as GameObject;
        GameObject model = prefab != null ? Object.Instantiate(prefab) as GameObject : new GameObject(_modelName);
        model.name = string.Format("RoundPlayer_{0}", _playerId);
        _receiver = Utils.EnsureComponent<GuardEventReceiver>(model);
        _receiver.Player = this;
        _animation = model.GetComponentInChildren<Animation>();
        if (_animation == null)
            _animation = model.AddComponent<Animation>();

        _hud = CreateHud(model);
        if (_hud != null)
            _hud.Initialize();
        RefreshHud();

        if (IsMyPlayer && DragonKnightSystem.Instance.IsReady)
            DragonKnightSystem.Instance.Controller.BattleHud.EnableSkillBar();
    }

    /// <summary>
    /// The player's own knight shows on the battle HUD's bars.
    /// </summary>
    protected virtual IRoundPlayerHud CreateHud(GameObject model)
    {
        if (IsMyPlayer && DragonKnightSystem.Instance.IsReady)
            return DragonKnightSystem.Instance.Controller.BattleHud.MyHUD;
        return null;
    }

    /// <summary>
    /// Takes the model down; safe to call again.
    /// </summary>
    public virtual void Shutdown()
    {
        if (_isShutdown)
            return;
        _isShutdown = true;

        if (IsMyPlayer && DragonKnightSystem.Instance.IsReady)
            DragonKnightSystem.Instance.Controller.BattleHud.DisableSkillBar();
        if (_receiver != null)
            Object.Destroy(_receiver.gameObject);
        _receiver = null;
        _animation = null;
    }

    /// <summary>
    /// Skill ids as logged for the server.
    /// </summary>
    public ArrayList GetAllSkills()
    {
        return new ArrayList(_skills);
    }

    /// <summary>
    /// A dead combatant cannot act; a skill needs its mana and an ended cooldown.
    /// </summary>
    public bool CanAttack(int skillId)
    {
        if (!IsAlive)
            return false;
        if (skillId <= 0)
            return true;
        return CanUseSkill(skillId);
    }

    private bool CanUseSkill(int skillId)
    {
        DragonKnightTalentInfo info = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(skillId);
        if (info == null || _mana < info.manaCost)
            return false;
        int coolDown;
        return !_coolDowns.TryGetValue(skillId, out coolDown) || coolDown <= 0;
    }

    /// <summary>
    /// Chooses the turn's action: a skill already chosen that can be used stays; else the usable
    /// skill of the highest priority: a heal only below half health, another skill on oneself
    /// only when its buff is not on; else a plain attack.
    /// </summary>
    public void AutoAction()
    {
        if (_skillId > 0 && CanUseSkill(_skillId))
            return;

        DragonKnightTalentInfo best = null;
        for (int i = 0; i < _skills.Count; i++)
        {
            if (!CanUseSkill(_skills[i]))
                continue;
            DragonKnightTalentInfo info = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(_skills[i]);
            if (info.IsHeal() && _health * 2 >= _healthMax)
                continue;
            if (!info.IsHeal() && info.IsMyself() && HasBuff(info.buffId))
                continue;
            if (best == null || info.Priority > best.Priority)
                best = info;
        }
        _skillId = best != null ? best.internalId : 0;
    }

    private bool HasBuff(int buffId)
    {
        return buffId > 0 && _buffs.Exists(x => x.BuffId == buffId);
    }

    /// <summary>
    /// Pays a skill's mana and starts its cooldown (on the skill bar too, for the player's knight).
    /// </summary>
    public void UseSkill(DragonKnightTalentInfo skill)
    {
        _mana = Mathf.Max(0, _mana - skill.manaCost);
        _coolDowns[skill.internalId] = skill.cdTime;
        if (IsMyPlayer && DragonKnightSystem.Instance.IsReady)
            DragonKnightSystem.Instance.Controller.BattleHud.TriggerCoolDownTimer(skill.internalId);
        RefreshHud();
    }

    /// <summary>
    /// Ends the combatant's turn: its skill choice is spent.
    /// </summary>
    public void ResetRoundPlayerState()
    {
        _skillId = 0;
    }

    /// <summary>
    /// A buff already on is renewed.
    /// </summary>
    public void AddBuffs(List<BattleBuff> buffs)
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            _buffs.RemoveAll(x => x.BuffId == buffs[i].BuffId);
            _buffs.Add(buffs[i]);
        }
        if (_hud != null)
            _hud.SetBuffs(_buffs);
    }

    /// <summary>
    /// End of a full round: buffs, a guard skill's rebound and cooldowns count down a round, and
    /// the knight gets back its health and mana recovery.
    /// </summary>
    public void RoundFinish()
    {
        for (int i = _buffs.Count - 1; i >= 0; i--)
        {
            _buffs[i].Rounds--;
            if (_buffs[i].Rounds <= 0)
                _buffs.RemoveAt(i);
        }
        if (_reboundRounds > 0)
            _reboundRounds--;

        List<int> skills = new List<int>(_coolDowns.Keys);
        for (int i = 0; i < skills.Count; i++)
        {
            _coolDowns[skills[i]]--;
        }

        if (IsAlive)
        {
            _health = Mathf.Min(_healthMax, _health + Mathf.CeilToInt(_healthRecover));
            _mana = Mathf.Min(_manaMax, _mana + Mathf.CeilToInt(_manaRecover));
        }

        if (_hud != null)
        {
            _hud.DecreaseCDTime();
            _hud.SetBuffs(_buffs);
        }
        RefreshHud();
    }

    /// <summary>
    /// Sets the current health or mana (the dungeon run's values changed).
    /// </summary>
    public void SetCurrentValue(DragonKnightAttibute.Type type, int value)
    {
        if (type == DragonKnightAttibute.Type.Health)
            _health = Mathf.Clamp(value, 0, _healthMax);
        else if (type == DragonKnightAttibute.Type.MP)
            _mana = Mathf.Clamp(value, 0, _manaMax);
        RefreshHud();
    }

    /// <summary>
    /// Takes a result: damage (counted in TotalHurt), heal (in TotalHeal), a guard skill's
    /// rebound and, with addBuffs, its buffs.
    /// </summary>
    public void ApplyResult(RoundResult result, bool addBuffs)
    {
        if (result.Damage > 0)
        {
            _health = Mathf.Max(0, _health - result.Damage);
            TotalHurt += result.Damage;
        }
        if (result.Heal > 0)
        {
            _health = Mathf.Min(_healthMax, _health + result.Heal);
            TotalHeal += result.Heal;
        }
        if (result.ReboundRounds > 0)
        {
            _reboundRate = result.ReboundRate;
            _reboundRounds = result.ReboundRounds;
        }
        if (addBuffs && result.Buffs != null && result.Buffs.Count > 0)
            AddBuffs(result.Buffs);
        RefreshHud();
    }

    /// <summary>
    /// Attack starts the take of the turn; Hurt takes a result and shows it.
    /// </summary>
    public void Receive(DragonKnightPacket packet)
    {
        switch (packet.Type)
        {
            case DragonKnightPacket.PacketType.Attack:
                _stateMachine.SetState(STATE_ATTACK, null);
                break;
            case DragonKnightPacket.PacketType.Hurt:
                if (packet.Result != null)
                    TakeHit(packet.Result);
                break;
        }
    }

    private void TakeHit(RoundResult result)
    {
        ApplyResult(result, true);
        if (_hud != null)
        {
            if (result.Damage > 0)
                _hud.SetDecreaseHealth(result.Damage, DAMAGE_COLOR);
            if (result.Heal > 0)
                _hud.SetIncreaseHealth(result.Heal, HEAL_COLOR);
        }

        // A trigger hurt by its own round (a rebound) plays its take to the end first.
        bool isActing = _stateMachine.CurrState != null && _stateMachine.CurrState.Key == STATE_ATTACK;
        if (isActing)
            return;
        if (!IsAlive)
            _stateMachine.SetState(STATE_DEAD, null);
        else if (result.Damage > 0)
            _stateMachine.SetState(STATE_HURT, null);
    }

    protected virtual void OnDead()
    {
    }

    private void RefreshHud()
    {
        if (_hud == null)
            return;
        _hud.SetHealthNumber(_health, _healthMax);
        _hud.SetHealthProgress(_healthMax > 0 ? 1.0f * _health / _healthMax : 0f);
        _hud.SetManaNumber(_mana, _manaMax);
        _hud.SetManaProgress(_manaMax > 0 ? 1.0f * _mana / _manaMax : 0f);
    }

    private void PlayTake(string take)
    {
        if (_animation != null && _animation.GetClip(take) != null)
            _animation.CrossFade(take);
    }

    private float GetTakeLength(string take, float defaultLength)
    {
        AnimationClip clip = _animation != null ? _animation.GetClip(take) : null;
        return clip != null && clip.length > 0f ? clip.length : defaultLength;
    }

    private int Calc(float baseValue, DragonKnightAttibute.Type type)
    {
        return AttributeCalcHelper.Instance.CalcAttributeInBattleFromOutBattle(baseValue, type, PlayerCamp == Camp.Evil, _buffs, _data);
    }

    /// <summary>
    /// An attribute with no DragonKnightAttibute.Type, by short name: its base value run through
    /// its in-battle calc with the knight's benefits (not the player's, for an enemy) and the buffs.
    /// </summary>
    private int Calc(float baseValue, string shortName)
    {
        Dictionary<string, float> benefits = new Dictionary<string, float>();
        if (_data != null && (PlayerCamp == Camp.Moral || _data.UserId != PlayerData.inst.uid))
            AddBenefits(benefits, _data.Benefits);
        for (int i = 0; i < _buffs.Count; i++)
        {
            AddBenefits(benefits, _buffs[i].Benefits);
        }
        string calcId = "calc_dragon_knight_inbattle_" + AttributeCalcHelper.Instance.GetAttributes2Benefitkey(shortName);
        return Mathf.CeilToInt(AttributeCalcHelper.Instance.GetFinalData(baseValue, calcId, benefits));
    }

    private static void AddBenefits(Dictionary<string, float> benefits, Dictionary<string, float> more)
    {
        if (more == null)
            return;
        foreach (KeyValuePair<string, float> pair in more)
        {
            float value;
            benefits.TryGetValue(pair.Key, out value);
            benefits[pair.Key] = value + pair.Value;
        }
    }

    private abstract class GuardState : IState
    {
        protected RoundPlayer _owner;
        protected float _time;

        protected GuardState(RoundPlayer owner)
        {
            _owner = owner;
        }

        public abstract string Key { get; }

        public Hashtable Data { get; set; }

        public virtual void OnEnter()
        {
            _time = 0f;
        }

        public virtual void OnProcess()
        {
            _time += Time.deltaTime;
        }

        public void OnExit()
        {
        }

        public void Dispose()
        {
        }
    }

    private class IdleState : GuardState
    {
        public IdleState(RoundPlayer owner) : base(owner) { }

        public override string Key
        {
            get { return STATE_IDLE; }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            _owner.PlayTake(TAKE_IDLE);
        }
    }

    /// <summary>
    /// The turn's take (a skill's NPC script where the model has one): at its hit the blow (or the
    /// spell) lands, at its end the small round finishes.
    /// </summary>
    private class AttackState : GuardState
    {
        private bool _isHit;
        private float _hitTime;
        private float _length;
        private bool _isSpell;

        public AttackState(RoundPlayer owner) : base(owner) { }

        public override string Key
        {
            get { return STATE_ATTACK; }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            _isHit = false;
            string take = _owner.SkillId > 0 ? TAKE_SKILL : TAKE_ATTACK;
            DragonKnightTalentInfo skill = _owner.SkillId > 0 ? ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(_owner.SkillId) : null;
            _isSpell = skill != null && !string.IsNullOrEmpty(skill.magicType) && skill.magicType != DragonKnightTalentInfo.MagicType.PHYSICS;
            _length = _owner.GetTakeLength(take, ACTION_TIME);
            _hitTime = _length * HIT_TIME / ACTION_TIME;
            _owner.PlayTake(take);
            DragonKnightUtils.UpdateAndPlay(_owner._modelName + "_" + take, _owner);
        }

        public override void OnProcess()
        {
            base.OnProcess();
            if (!_isHit && _time >= _hitTime)
            {
                _isHit = true;
                DragonKnightPacket.PacketType type = _isSpell ? DragonKnightPacket.PacketType.SpellHit : DragonKnightPacket.PacketType.Hit;
                BattleManager.Instance.SendPacket(new DragonKnightPacket(type, _owner.PlayerId));
            }
            if (_time >= _length)
            {
                BattleManager.Instance.SendPacket(new DragonKnightPacket(DragonKnightPacket.PacketType.Finish, _owner.PlayerId));
                _owner._stateMachine.SetState(_owner.IsAlive ? STATE_IDLE : STATE_DEAD, null);
            }
        }
    }

    private class HurtState : GuardState
    {
        public HurtState(RoundPlayer owner) : base(owner) { }

        public override string Key
        {
            get { return STATE_HURT; }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            _owner.PlayTake(TAKE_HURT);
        }

        public override void OnProcess()
        {
            base.OnProcess();
            if (_time >= _owner.GetTakeLength(TAKE_HURT, HURT_TIME))
                _owner._stateMachine.SetState(_owner.IsAlive ? STATE_IDLE : STATE_DEAD, null);
        }
    }

    private class DeadState : GuardState
    {
        public DeadState(RoundPlayer owner) : base(owner) { }

        public override string Key
        {
            get { return STATE_DEAD; }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            _owner.PlayTake(TAKE_DEAD);
            _owner.OnDead();
        }
    }
}

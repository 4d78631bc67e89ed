/*
 * Drives a march's view once it reaches its target. It hides the march, and for attack types it
 * shows an attack animation and registers an attacker with the PVP system until OnExit removes it.
 * Prepare decides whether an attack plays or the state completes at once. OnProcessHandler waits
 * until the action is complete, or until 10 seconds pass after the attack started. It then hands
 * the controller on to its finish or returning state, or hides it. Rally attack marches also
 * report the rally as done to the march system.
 */
using UnityEngine;
public class MarchActionState : MarchBaseState
{
	private bool actionComplete;

	private float time;

	private bool flag;

	/// <summary>
	/// True for the three rally attack march types; decides how completion is reported in
	/// OnProcessHandler and ChangeState.
	/// </summary>
	private bool RallyAttack
	{
		get
		{
			return this.StateData.marchType == DB.MarchData.MarchType.rally_attack || this.StateData.marchType == DB.MarchData.MarchType.gve_rally_attack || this.StateData.marchType == DB.MarchData.MarchType.rab_rally_attack;
		}
	}

	public override string Key
	{
		get
		{
			return "march_action";
		}
	}

	protected override void Prepare()
	{
		// Resetting to 0 means OnProcessHandler skips the timeout wait unless NormalAttack later
		// stamps a start time.
		this.time = 0f;
		base.Controler.DestoryPath();
		base.Controler.HideClickCollider();
		NGUITools.SetActive(base.Controler.gameObject, false);
		switch (this.StateData.marchType)
		{
		case DB.MarchData.MarchType.city_attack:
		case DB.MarchData.MarchType.encamp_attack:
		case DB.MarchData.MarchType.monster_attack:
		case DB.MarchData.MarchType.gve_rally_attack:
		case DB.MarchData.MarchType.attack:
		case DB.MarchData.MarchType.world_boss_attack:
			this.NormalAttack();
			break;
		case DB.MarchData.MarchType.rally_attack:
			// Rally attacks on a wonder or tower skip the animation and complete immediately.
			if (this.StateData.marchData.IsWonderOrTower)
			{
				this.actionComplete = true;
				return;
			}
			this.NormalAttack();
			break;
		case DB.MarchData.MarchType.fortress_attack:
			if (!this.StateData.isCanAttackFortress)
			{
				this.actionComplete = true;
				return;
			}
			this.NormalAttack();
			break;
		default:
			this.actionComplete = true;
			break;
		}
	}

	private void NormalAttack()
	{
		// A march that is already encamping or gathering when this is the initial state stays
		// hidden and completes without an attack animation.
		if ((this.StateData.marchState == DB.MarchData.MarchState.encamping || this.StateData.marchState == DB.MarchData.MarchState.gathering) && base.IsInitState)
		{
			NGUITools.SetActive(base.Controler.gameObject, false);
			this.actionComplete = true;
			return;
		}
		// Starts the 10-second window that OnProcessHandler uses to force completion.
		this.time = Time.time;
		NGUITools.SetActive(base.Controler.gameObject, true);
		this.actionComplete = false;
		base.Controler.AttackAction();
		AudioManager.Instance.PlaySound("sfx_march_attacking", false);
		PVPSystem.Instance.Controller.AddAttacker(this.StateData.marchId, this.StateData.targetLocation);
	}

	public override void OnExit()
	{
		base.OnExit();
		PVPSystem.Instance.Controller.RemoveAttacker(this.StateData.marchId, this.StateData.targetLocation);
	}

	private void ActionAnimationComplete()
	{
		this.actionComplete = true;
	}

	protected override void OnProcessHandler()
	{
		if (base.Controler == null || base.Controler.marchData == null || base.Controler.gameObject == null)
		{
			return;
		}
		// Once an attack has started, updates return early until 10 seconds have passed, then
		// completion is forced. For example, an attack stamped at Time.time 5.0 still waits at
		// 14.9 and completes at 15.0 or later.
		if (this.time > 0f)
		{
			if ((Time.time - this.time >= 10f))
			{
				this.actionComplete = true;
			}
			else
			{
				return;
			}
		}
		if (!this.actionComplete)
		{
			return;
		}
		if (this.actionComplete && (this.StateData.marchType == DB.MarchData.MarchType.attack || this.StateData.marchType == DB.MarchData.MarchType.encamp_attack || this.StateData.marchType == DB.MarchData.MarchType.gather_attack) && (this.StateData.marchData.state == DB.MarchData.MarchState.encamping || this.StateData.marchData.state == DB.MarchData.MarchState.gathering))
		{
			NGUITools.SetActive(base.Controler.gameObject, false);
		}
		// Non-rally, non-fortress marches change state directly. So do rally members that are not
		// rally attacks, once the rally is done, and any fortress attack. Rally attack marches go
		// through ForceDone. A rally member whose rally is not yet done matches neither branch and
		// is checked again on the next update.
		if ((this.StateData.marchData.rallyId <= 0L && !this.StateData.isFortressAttack) || (this.StateData.marchData.rallyId > 0L && !this.StateData.isFortressAttack && !this.RallyAttack && base.Controler.RallyIsDone()) || this.StateData.isFortressAttack)
		{
			this.ChangeState();
		}
		else if (this.StateData.marchData.rallyId > 0L && !this.StateData.isFortressAttack && this.RallyAttack)
		{
			this.ForceDone();
		}
	}

	private void ForceDone()
	{
		// The flag limits this ForceDone report to once per state instance, while ChangeState
		// still runs on every update that reaches here.
		if (!this.flag)
		{
			GameEngine.Instance.marchSystem.MarchDoneHandler(base.Controler.marchData.rallyId, base.Controler.rallyJoinMarchId);
			this.flag = true;
		}
		this.ChangeState();
	}

	private void ChangeState()
	{
		if (base.Controler == null)
		{
			return;
		}
		if (base.Controler.marchData == null)
		{
			return;
		}
		// Finish data takes priority over returning data. With neither, the view is only hidden
		// and the state stays active.
		if (base.Controler.HasFinishStateData())
		{
			if (this.RallyAttack)
			{
				GameEngine.Instance.marchSystem.MarchDoneHandler(base.Controler.marchData.rallyId, base.Controler.rallyJoinMarchId);
			}
			base.Controler.SetFinishState();
		}
		else if (base.Controler.HasReturingStateData())
		{
			base.Controler.NextState();
		}
		else if (base.Controler.gameObject != null)
		{
			NGUITools.SetActive(base.Controler.gameObject, false);
		}
	}
}

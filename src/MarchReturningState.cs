/// <summary>
/// Homeward moving state. For a rally march whose rally attack march still exists in the march
/// system, Prepare removes the path and hides the view instead of setting it up. Each update then
/// checks again and runs the normal set-up once that attack march is gone. Movement still comes
/// from the base update throughout. When the move finishes, marches owned by another player are
/// hidden along with their path and click collider. At the end, a return sound plays by march type.
/// </summary>
public class MarchReturningState : MarchBaseState
{
	private bool needToReset;

	public override string Key
	{
		get
		{
			return "march_returing";
		}
	}

	protected override void OnStateEnd()
	{
		switch (this.StateData.marchType)
		{
		case DB.MarchData.MarchType.trade:
		case DB.MarchData.MarchType.gather:
			AudioManager.Instance.PlaySound("sfx_march_returned", false);
			break;
		case DB.MarchData.MarchType.scout:
			AudioManager.Instance.PlaySound("sfx_kingdom_scout_return", false);
			break;
		default:
			AudioManager.Instance.PlaySound("sfx_march_returned", false);
			break;
		}
	}

	protected override void Prepare()
	{
		if (this.StateData.marchData != null && this.StateData.marchData.rallyId > 0L)
		{
			bool rallyAttackMarch = GameEngine.Instance.marchSystem.GetRallyAttackMarch(this.StateData.marchData.rallyId);
			if (rallyAttackMarch)
			{
				this.needToReset = true;
				base.Controler.DestoryPath();
				NGUITools.SetActive(base.Controler.gameObject, !rallyAttackMarch);
			}
			else
			{
				base.Prepare();
			}
		}
		else
		{
			base.Prepare();
		}
	}

	protected override void OnProcessHandler()
	{
		base.OnProcessHandler();
		if (this.needToReset)
		{
			bool rallyAttackMarch = GameEngine.Instance.marchSystem.GetRallyAttackMarch(this.StateData.marchData.rallyId);
			if (!rallyAttackMarch)
			{
				this.needToReset = false;
				base.Prepare();
			}
		}
	}

	protected override void OnMoveFinished()
	{
		if (base.Controler != null && base.Controler.marchData != null && base.Controler.marchData.ownerUid != PlayerData.inst.uid)
		{
			base.Controler.DestoryPath();
			base.Controler.HideClickCollider();
			NGUITools.SetActive(base.Controler.gameObject, false);
		}
	}
}

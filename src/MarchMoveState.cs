/// <summary>
/// Outbound moving state. After the base set-up it plays a start sound chosen by march type, and
/// the base update moves it along its path. For rally marches it calls the controller's recall
/// handler once the rally is done and returning data exists. On arrival, gather and scout marches
/// play their arrival sounds; other types play none.
/// </summary>
public class MarchMoveState : MarchBaseState
{
	public override string Key
	{
		get
		{
			return "march_move";
		}
	}

	protected override void Prepare()
	{
		base.Prepare();
		switch (this.StateData.marchType)
		{
		case DB.MarchData.MarchType.trade:
		case DB.MarchData.MarchType.gather:
			AudioManager.Instance.PlaySound("sfx_march_resources", false);
			break;
		case DB.MarchData.MarchType.scout:
			AudioManager.Instance.PlaySound("sfx_kingdom_scout_begin", false);
			break;
		default:
			AudioManager.Instance.PlaySound("sfx_march_begin", false);
			break;
		}
	}

	protected override void OnProcessHandler()
	{
		base.OnProcessHandler();
		if (this.StateData.marchType == DB.MarchData.MarchType.rally && base.Controler.RallyIsDone() && base.Controler.HasReturingStateData())
		{
			base.Controler.RecallHandler();
		}
	}

	protected override void OnStateEnd()
	{
		switch (this.StateData.marchType)
		{
		case DB.MarchData.MarchType.gather:
			AudioManager.Instance.PlaySound("sfx_march_arrive", false);
			break;
		case DB.MarchData.MarchType.scout:
			AudioManager.Instance.PlaySound("sfx_kingdom_scout_arrive", false);
			break;
		}
	}
}

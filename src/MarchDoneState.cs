/// <summary>
/// Final state for a march: it hides the view without setting it up. On a later update, once the
/// march system reports ready, it disposes the controller's owner, with isRemove ensuring this
/// happens only once.
/// </summary>
public class MarchDoneState : MarchBaseState
{
	private bool isRemove;

	public override string Key
	{
		get
		{
			return "march_done";
		}
	}

	protected override void Prepare()
	{
		NGUITools.SetActive(base.Controler.gameObject, false);
	}

	private void DoneHandler()
	{
		if (!this.isRemove && GameEngine.Instance.marchSystem.IsReady)
		{
			this.isRemove = true;
			if (base.Controler != null)
			{
				base.Controler.owner.Dispose();
			}
		}
	}

	protected override void OnProcessHandler()
	{
		this.DoneHandler();
	}

	protected override bool NeedSetUpMarchView()
	{
		return false;
	}
}

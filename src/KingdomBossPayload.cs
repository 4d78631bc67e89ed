/*
 * Lazily created single instance that passes each "world_boss_end" hub message on to
 * OnKingdomBossFinish listeners and ignores the message contents. Initialize attaches the handler,
 * and Dispose detaches it and drops the port.
 */
using System;

public class KingdomBossPayload
{
	public event Action OnKingdomBossFinish;

	#region singleton
	private static KingdomBossPayload _instance;
	public static KingdomBossPayload Instance{
		get{
			if (_instance == null){
				_instance = new KingdomBossPayload();
			}
			return _instance;
		}
	}
	#endregion

	private HubPort port;

	public void Initialize ()
	{
		this.port = MessageHub.inst.GetPortByAction("world_boss_end");
		this.port.AddEvent(this.OnFinishHandler);
	}

	private void OnFinishHandler (object result)
	{
		if(this.OnKingdomBossFinish != null)
			this.OnKingdomBossFinish();
	}

	public void Dispose ()
	{
		if(this.port != null){
			this.port.RemoveEvent(this.OnFinishHandler);
			this.port = null;
		}
	}
}

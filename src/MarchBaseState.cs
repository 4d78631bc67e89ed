/*
 * Base for the march view states; it moves a controller through set-up and time-based movement.
 * OnEnter either has the controller build the march view, with Prepare as the completion callback,
 * or calls Prepare directly. OnProcess runs OnProcessHandler, which by default interpolates the
 * view between start and target from server time. When the end time is reached, it fires
 * OnMoveFinished once, snaps the view to the target and moves the controller to its next state.
 * Subclasses override Prepare, OnProcessHandler and the hooks.
 */
using System;
using System.Collections;
using UnityEngine;
public class MarchBaseState : IMarchBaseState, IState
{
	private const float MIN_DISTANCE = 1f;

	private MarchViewControler _controler;

	private bool isInitState;

	private Hashtable _data = new Hashtable();

	private MarchViewControler.Data _stateData;

	private bool _ready;

	private bool pause;

	private bool isFinish;

	public virtual string Key
	{
		get
		{
			return "march_action";
		}
	}

	public MarchViewControler Controler
	{
		get
		{
			return this._controler;
		}
		set
		{
			this._controler = value;
		}
	}

	public bool IsInitState
	{
		get
		{
			return this.isInitState;
		}
		set
		{
			this.isInitState = value;
		}
	}

	public Hashtable Data
	{
		get
		{
			return this._data;
		}
		set
		{
			this._data = value;
		}
	}

	public MarchViewControler.Data StateData
	{
		get
		{
			return this._stateData;
		}
		set
		{
			this._stateData = value;
		}
	}

	public bool IsReady
	{
		get
		{
			return this._ready;
		}
		set
		{
			this._ready = value;
		}
	}

	public virtual void OnEnter()
	{
		if (this.NeedSetUpMarchView())
		{
			// The controller is given Prepare to run once the view is set up. The value it returns
			// is kept as the troop length in the state data.
			this._stateData.troopLength = this.Controler.SetUpMarchView(this.StateData, this.Prepare);
		}
		else
		{
			this.Prepare();
		}
	}

	protected virtual bool NeedSetUpMarchView()
	{
		return true;
	}

	protected virtual void Prepare()
	{
		if (null == this.Controler)
		{
			return;
		}
		NGUITools.SetActive(this.Controler.gameObject, true);
		this.Controler.ShowClickCollider();
		this.Controler.ShowAt(this.StateData.startPosition);
		this.Controler.Rotate(this.StateData.dirV3);
		this.Controler.CreatePath();
		this.Controler.MoveAction();
	}

	protected virtual void OnProcessHandler()
	{
		this.Move();
	}

	public void OnProcess()
	{
		this.OnProcessHandler();
	}

	protected void Move()
	{
		if (this.pause)
		{
			return;
		}
		if (this.Controler == null || this.Controler.marchData == null || this.Controler.gameObject == null)
		{
			// Once the controller or its data is gone, movement stops for good, because nothing in
			// this class clears pause again.
			this.pause = true;
			return;
		}
		// Movement is interpolated only strictly between start and end. For example, with start
		// 100, end 110 and server time 104, t is 0.4, so the view sits 40% of the way to the
		// target. Before the start time nothing moves.
		if (NetServerTime.inst.UpdateTime < this.StateData.endTime && NetServerTime.inst.UpdateTime > this.StateData.startTime)
		{
			double t = (float)(NetServerTime.inst.UpdateTime - this.StateData.startTime) / (this.StateData.endTime - this.StateData.startTime);
			this.Controler.transform.position = Vector3.Lerp(this.StateData.startPosition, this.StateData.moveTargetPosition, (float)t);
		}
		else if (NetServerTime.inst.UpdateTime >= this.StateData.endTime || this.StateData.endTime <= this.StateData.startTime)
		{
			if (!this.isFinish)
			{
				this.isFinish = true;
				this.OnMoveFinished();
			}
			// Snaps to the target only if the view is more than 1 unit away, so small
			// interpolation gaps are left alone.
			if (Vector3.Distance(this.Controler.transform.position, this.StateData.moveTargetPosition) > MIN_DISTANCE)
			{
				this.Controler.transform.position = this.StateData.moveTargetPosition;
			}
			// This runs on every update after the end time. Without a next state, NPC marches are
			// hidden and other marches stay at the target.
			if (this.Controler.HasNextState())
			{
				this.OnStateEnd();
				this.Controler.NextState();
			}
			else if (this.Controler.marchData.IsNpcMarch)
			{
				NGUITools.SetActive(this.Controler.gameObject, false);
			}
		}
	}

	protected virtual void OnMoveFinished()
	{
	}

	protected virtual void OnStateEnd()
	{
	}

	public virtual void OnExit()
	{
	}

	/// <summary>
	/// After Dispose the controller is null, so any later Move call sets pause and does nothing.
	/// </summary>
	public void Dispose()
	{
		this.Controler = null;
		this.Data = null;
	}
}

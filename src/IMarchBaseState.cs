using System.Collections;

/// <summary>
/// A state of a march view's state machine: the controller it drives, the view data it moves by,
/// and whether that data is ready to enter.
/// </summary>
public interface IMarchBaseState : IState
{
	MarchViewControler Controler
	{
		get;
		set;
	}

	bool IsInitState
	{
		get;
		set;
	}

	MarchViewControler.Data StateData
	{
		get;
		set;
	}

	bool IsReady
	{
		get;
		set;
	}
}

/*
 * Tutorial with its data, a finish callback, and a way to reset itself.
 */
using System;
public interface ITutorial
{
	TutorialData Data
	{
		get;
		set;
	}

	Action onFinished
	{
		get;
		set;
	}



	void ResetSelf ();
}

/*
 * State-machine state with a string key, Hashtable data, and enter, process and exit hooks.
 */
using System.Collections;

public interface IState
{
	string Key
	{
		get;
	}

	Hashtable Data
	{
		get;
		set;
	}

	void OnEnter();

	void OnProcess();

	void OnExit();

	void Dispose();
}

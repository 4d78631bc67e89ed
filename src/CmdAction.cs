/*
 * Holds one queued command: a key, a payload and a counter.
 */
using UnityEngine;

public class CmdAction
{
	public object data;
	public int counter = 1;
	public string key = string.Empty;
	public CmdAction(string _key,object _data)
	{
		data = _data;
		key = _key;
	}

}

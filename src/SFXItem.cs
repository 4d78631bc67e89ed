/*
 * Holds a sound effect name together with its priority value.
 */
using UnityEngine;

public class SFXItem {
	public string mName;
	public int mPriority;
	public SFXItem(string name,int priority){
		mName = name;
		mPriority = priority;
	}

}

/*
 * Receives a list of online status IDs and exposes its Unity GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IOnlineUpdateable
{
	void UpdateOnlineStatus(List<long> status);

	GameObject gameObject{get;}
}

/*
 * Receives the spawned GameObject and the user data given with the spawn request.
 */
using UnityEngine;

public delegate void PrefabSpawnRequestCallback(GameObject go, object userData);

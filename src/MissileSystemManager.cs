/*
 * Keeps a registry from string ids to asset paths and caches one live MissileSystem per id.
 * RegisterMissileSystem stores or overwrites a path. GetMissileSystem returns the cached system,
 * or else loads the prefab through AssetManager, instantiates it under the manager and caches it.
 * The Unload methods dispose systems and drop them from the cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissileSystemManager : MonoBehaviour
{
	public const string RendererLayerName = "Missiles";
	public static int RendererLayer;

	static private MissileSystemManager _instance = null;
	static public MissileSystemManager Instance {
		get {
			// Creates the manager on first use; AddComponent runs Awake immediately, which sets
			// _instance and RendererLayer.
			if (_instance == null) {
				var obj = new GameObject();
				obj.hideFlags = HideFlags.DontSave;
				obj.name = "MissileSystemManager";
				_instance = obj.AddComponent<MissileSystemManager>();
			}
			return _instance;
		}
	}

	private Dictionary<string, string> 			_assetMap = new Dictionary<string, string>();
	private Dictionary<string, MissileSystem> 	_activeMap = new Dictionary<string, MissileSystem>();

	private void Awake()
	{
		_instance = this;

		// NameToLayer gives -1 when no layer named "Missiles" exists.
		RendererLayer = LayerMask.NameToLayer(RendererLayerName);
	}
	
	private void OnDestroy()
	{
		UnloadAll();
		_instance = null;
	}

	private void OnApplicationQuit()
	{
		DestroyImmediate(this.gameObject);
	}

	public bool RegisterMissileSystem(string id, string path)
	{
		// Re-registering replaces the path but leaves any system already cached for that id
		// untouched.
		if (!_assetMap.ContainsKey(id)) {
			_assetMap.Add(id, path);
		} else {
			_assetMap[id] = path;
		}
		return true;
	}

	public bool UnRegisterMissileSystem(string id)
	{
		return _assetMap.Remove(id);
	}

	public MissileSystem CreateMissileSystem(string id)
	{
		MissileSystem missileSystem = null;
		string assetPath;
		if (_assetMap.TryGetValue(id, out assetPath))
		{
			var obj = AssetManager.Instance.HandyLoad(assetPath, typeof(GameObject)) as GameObject;
			if (obj != null)
			{
				// Instantiating runs the copy's Awake and so its Initialize; the result is null if
				// the prefab has no MissileSystem component.
				obj = GameObject.Instantiate(obj) as GameObject;
				obj.transform.parent = this.transform;
				missileSystem = obj.GetComponent<MissileSystem>();
			}
		}

		return missileSystem;
	}

	public MissileSystem GetMissileSystem(string id)
	{
		MissileSystem missileSystem = null;
		if (!_activeMap.TryGetValue(id, out missileSystem))
		{
			missileSystem = CreateMissileSystem(id);
			if (missileSystem != null)
			{
				// Only successful creations are cached, so an id that failed is tried again on the
				// next call.
				_activeMap.Add(id, missileSystem);
			}
		}
		return missileSystem;
	}

	public bool UnloadMissileSystem(string id)
	{
		MissileSystem missileSystem = null;
		if (_activeMap.TryGetValue(id, out missileSystem))
		{
			// Dispose destroys the system's object, then the entry is removed.
			missileSystem.Dispose();
			return _activeMap.Remove(id);
		}
		return false;
	}

	public void ClearAllMissiles()
	{
		foreach (var missileSystem in _activeMap.Values)
		{
			missileSystem.ClearMissiles();
		}
	}

	public void UnloadAll()
	{
		foreach (var missileSystem in _activeMap.Values)
		{
			missileSystem.Dispose();
		}
		// The map is cleared after the loop, because changing a dictionary during foreach throws.
		_activeMap.Clear();
	}

}

/*
 * Loads and shows a city tile's decoration prefab under this transform, keyed by decoration name
 * and level. UpdateUI starts an asynchronous spawn only when the key changes. OnAssetLoaded
 * attaches the result and applies the stored sorting layer. OnFinalize tears down the object and
 * any pending request.
 */
using UnityEngine;

public class CityDecorationVFX : MonoBehaviour, IConstructionController
{
	const string ASSET_PATH = "Prefab/Decoration/";
	GameObject _decorationObject;
	string _currentDecoration;
	Renderer[] _renderers;
	PrefabSpawnRequestEx _request;
	int _sortingLayerID;
	public void Reset()
	{
	}

	public void UpdateUI(string decoration, int level)
	{		
		if (!string.IsNullOrEmpty(decoration))
		{
			// For decoration "deco" at level 2 the key is "deco_2" and the asset path becomes
			// "Prefab/Decoration/deco_2".
			decoration = string.Format ("{0}_{1}",decoration,level);

			if (_currentDecoration != decoration)
			{
				try
				{
					_currentDecoration = decoration;
					DestroyDecorationObject();
					PrefabManagerEx.Instance.AddRouteMapping(decoration, ASSET_PATH + decoration);
					_request = PrefabManagerEx.Instance.SpawnAsync(decoration, transform, OnAssetLoaded);
				}
				catch
				{
					// On any exception all state is cleared, so a later call with the same key
					// tries again instead of being skipped.
					OnFinalize();
				}
			}
		}
		else
		{
			OnFinalize();
		}
	}

	void OnAssetLoaded(GameObject go, object userData)
	{
		_request = null;
		if (go)
		{
			_decorationObject = go;
			NGUITools.SetLayer(_decorationObject, gameObject.layer);
			_decorationObject.transform.parent = transform;
			_decorationObject.transform.localPosition = Vector3.zero;
			_decorationObject.transform.localRotation = Quaternion.identity;
			_decorationObject.transform.localScale = Vector3.one;
			// Includes inactive children, so renderers switched on later still get the sorting
			// layer.
			_renderers = _decorationObject.GetComponentsInChildren<Renderer> (true);
			UpdateSortingLayerID ();
		}
	}

	public void Clear()
	{
		OnFinalize();
	}

	public void UpdateUI(TileData tile)
	{
		var cityData = tile.CityData;
		if (cityData != null)
		{
			UpdateUI(cityData.decoration, cityData.level);
		}
		else
		{
			OnFinalize();
		}
	}

    public void SetSortingLayerID(int sortingLayerID)
	{
		// Stored so a decoration that finishes loading later gets the same layer.
		_sortingLayerID = sortingLayerID;
		UpdateSortingLayerID ();
	}

	void UpdateSortingLayerID()
	{
		if (_renderers != null)
		{
			for (int i = 0; i < _renderers.Length; i++) {
				_renderers [i].sortingLayerID = _sortingLayerID;
			}
		}
	}

    public void Update()
    {
    }

	void OnFinalize()
	{
		DestroyDecorationObject();
		_currentDecoration = null;
		_renderers = null;
	}

	private void DestroyDecorationObject()
	{
		if (_decorationObject)
			PrefabManagerEx.Instance.Destroy(_decorationObject);
		_decorationObject = null;
		_renderers = null;

		// Flags the in-flight spawn request as cancelled and drops it, because a new key or a
		// teardown replaces it.
		if (_request != null)
		{
			_request.cancel = true;
			_request = null;
		}
	}
}

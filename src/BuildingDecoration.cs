/*
 * Attaches a decoration model as a child of this object, loaded asynchronously from
 * Prefab/Decoration/ under the given name plus a _city suffix. UpdateUI applies the normal
 * decoration and scale. PreView forces a load and sets a flag that makes UpdateUI return early
 * until ClearFlag is called. A new name destroys the old model and unloads its asset before the
 * next load, an empty name clears everything, and the loaded model's renderers are cached for
 * SetSortingLayerID.
 */
using UnityEngine;

public class BuildingDecoration : MonoBehaviour
{
    private const string ASSET_PATH = "Prefab/Decoration/";

    private GameObject _decorationObject;
    private string _currentDecoration;
    private Renderer[] _renderers;
    private int _level;
    /// <summary>
    /// Set while a preview is showing; UpdateUI ignores calls until ClearFlag resets it.
    /// </summary>
    private bool flag = false;
    private bool _isDestroy = false;

    /// <summary>
    /// Last requested name without the suffix, whereas _currentDecoration holds the suffixed name
    /// of the asset that is loaded or loading.
    /// </summary>
    private string _decoration=string.Empty;
    private float scale = 1;

    public void ClearFlag()
    {
        flag = false;
    }
    public void PreView(string decoration)
    {
        flag = true;
        scale = scale;
        if (decoration != _decoration)
        {
            flag = true;
            _decoration = decoration;

        }
        
        if (!string.IsNullOrEmpty(decoration)&& flag)
        {
            // For example, "tree" becomes "tree_city" and is loaded from
            // Prefab/Decoration/tree_city.
            decoration = string.Format("{0}_{1}", decoration , "city");
            
            if (_currentDecoration != decoration)
            {
                DestroyDecorationObject();

                _currentDecoration = decoration;
                string fullPath = ASSET_PATH + decoration;
                AssetManager.Instance.LoadAsync(fullPath, OnResultHandler);
            }
        }

        if (string.IsNullOrEmpty(_decoration))
        {
            OnFinalize();
        }
    }

    public void UpdateUI(string decoration,float scale=1f)
    {
        if (flag)
        {
            return;
        }
        this.scale = scale;
        if (decoration != _decoration)
        {
            flag = true;
            _decoration = decoration;
           
        }

        // flag can only be true here when the name changed on this call, so an unchanged name
        // never reloads.
        if (!string.IsNullOrEmpty(decoration) && flag)
        { 
            decoration = string.Format("{0}_{1}",decoration,"city");
            if (_currentDecoration != decoration)
            {
                DestroyDecorationObject();

                _currentDecoration = decoration;
                string fullPath = ASSET_PATH + decoration;
                AssetManager.Instance.LoadAsync(fullPath, OnResultHandler);
            }
        }
        // Cleared so that the next UpdateUI call is accepted.
        flag = false;

        if(string.IsNullOrEmpty(_decoration))
        {
            OnFinalize();
        }
    }


    private void OnResultHandler(object go, bool success)
    {
        if (!success) 
        {
            return;
        }

        // A load that finishes after OnDestroy must not attach a model to the destroyed object.
        if(_isDestroy) 
        {
            return;
        }

        GameObject source = go as GameObject;

        _decorationObject = Utils.DuplicateGOB(source, this.transform);
        
        Vector3 pos=_decorationObject.transform.localScale;
        // Only x and y take the scale; z keeps the prefab's own value.
        pos.x = pos.y = scale;
        _decorationObject.transform.localScale = pos;

        string fullPath = ASSET_PATH + _currentDecoration;
		AssetManager.Instance.UnLoadAsset(fullPath, null, OnResultHandler );
        // Cached including inactive children so SetSortingLayerID reaches all of them. Until a
        // load finishes the array is null, and SetSortingLayerID does nothing.
        _renderers = _decorationObject.GetComponentsInChildren<Renderer>(true);
        
    }

    public void SetSortingLayerID(int sortingLayerID)
    {
        if (_renderers != null)
        {
            int length = _renderers.Length;
            for (int i = 0; i < length; i++)
            {
                _renderers[i].sortingLayerID = sortingLayerID;
            }
        }
    }

    private void OnDestroy()
    {
        _isDestroy = true;

    }

    public void Clear()
    {
        OnFinalize();
    }

    private void OnFinalize()
    {
        DestroyDecorationObject();
        _currentDecoration = null;
        _renderers = null;
    }

    private void DestroyDecorationObject()
    {
        if (_decorationObject)
        {
			

            PrefabManagerEx.Instance.Destroy(_decorationObject);
            string fullPath = ASSET_PATH+_currentDecoration;
            AssetManager.Instance.UnLoadAsset(fullPath, null, null);
        }
        else
        {
            // A load of it still pending is dropped, so its result cannot attach after the next one.
            AssetManager.Instance.UnLoadAsset(ASSET_PATH + _currentDecoration, null, OnResultHandler);
        }

        _decorationObject = null;
    }
}

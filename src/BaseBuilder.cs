/*
 * Loads one image asset asynchronously for a UI GameObject and hands the result to a subclass.
 * Build records the name, runs Prepare, asks GetPath for an asset path and starts
 * AssetManager.LoadAsync. When the load returns, ResultHandler applies the asset and sets
 * IsSuccess, which is then passed to OnCompleteHandler. Release unloads the same path and resets
 * all state, so subclasses must still be able to build the path when it runs.
 */
using UnityEngine;
using System;

/// <summary>
/// Builder基类
/// 需要实现
/// 方法：GetPath();//构建资源路径
/// 方法：ResultHandler(Object result) //资源加载后的处理
/// 组件：Target //GameObject
/// </summary>
public class BaseBuilder : IBuilder
{

    #region IBuilder implementation

    public GameObject Target
    {
        get;
        set;
    }

    protected string ImageName
    {
        get;
        set;
    }


    public bool needTempIcon { get; set; }
    public bool useWidgetSetting
    {
        get;
        set;
    }


    public UIAtlas MissingAtlas
    {
        get;
        set;
    }

    public string MissingSpriteName
    {
        get;
        set;
    }

    public Texture MissingTexture
    {
        get;
        set;
    }

    public Texture CustomMissingTexture
    {
        get;
        set;
    }


    protected bool IsSuccess
    {
        get;
        set;
    }

    public void Build(string image)
    {
        ImageName = image;
        Prepare();
        // GetPath usually derives from ImageName, so it runs after the assignment; an empty path
        // starts no load and never invokes OnCompleteHandler.
        var path = GetPath();
        if (!string.IsNullOrEmpty(path))
        {
            AssetManager.Instance.LoadAsync(path, OnResultHandler, GetResourceType());
        }
    }


    public Action<bool> OnCompleteHandler
    {
        get;
        set;
    }

    private void OnResultHandler(UnityEngine.Object result, bool sts)
    {
        // Once Release has set Target to null, a late load result is dropped and no completion
        // callback fires.
        if (Target == null)
        {
            return;
        }
        ResultHandler(result);
        if (OnCompleteHandler != null)
        {
            OnCompleteHandler(IsSuccess);
        }
    }

    protected virtual Type GetResourceType()
    {
        return typeof(UnityEngine.Object);
    }
    protected virtual void Prepare()
    {

    }

    protected virtual string GetPath()
    {
        return string.Empty;
    }

    protected virtual void ResultHandler(UnityEngine.Object result)
    {
    }

    public void Release()
    {
        // Must run before ImageName is cleared below, since subclasses build the path from it.
        var path = GetPath();
        if (!string.IsNullOrEmpty(path))
        {
            AssetManager.Instance.UnLoadAsset(GetPath(), GetResourceType());
        }

        Clear();
        Target = null;
        ImageName = null;
        MissingAtlas = null;
        MissingSpriteName = string.Empty;
        MissingTexture = null;
        OnCompleteHandler = null;
    }

    protected virtual void Clear()
    {
    }

    #endregion


}

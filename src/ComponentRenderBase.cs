/*
 * Base for data-driven UI components. Both FeedData overloads store an IComponentData and then
 * call Init, where subclasses cast data and build their UI. The generic overload serializes the
 * hashtable to JSON and deserializes it as T.
 */
using System.Collections;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public abstract class ComponentRenderBase : MonoBehaviour, IComponentRender
{
    public IComponentData data;

    public virtual void FeedData<T>(Hashtable source)
    {
        string json = Utils.Object2Json(source);
        data = (IComponentData)(object)JsonReader.Deserialize<T>(json);
        Init();
    }

    public virtual void FeedData(IComponentData data)
    {
        this.data = data;
        Init();
    }

    public virtual void Init()
    { }

    public virtual void Dispose()
    { }
}

/*
 * Renderer lifecycle: Init, then feed data from a Hashtable or a component object, then Dispose.
 */
using System.Collections;

public interface IComponentRender
{
    void FeedData<T>(Hashtable source);

    void FeedData(IComponentData data);

    void Init();

    void Dispose();
}

using UnityEngine;

public class DummyPoint : MonoBehaviour, IVfxTarget
{
    /// <summary>
    /// Created lazily on first use and used as the spawn template.
    /// </summary>
    public static DummyPoint Template = null;

    /// <summary>
    /// Created lazily on first use and used as the default parent.
    /// </summary>
    private static Transform DefaultParent = null;

    public static DummyPoint Create(Vector3 position, Transform parent = null)
    {
        if (Template == null)
        {
            Template = new GameObject
            {
                name = "DummyTemplate",
                transform =
                {
                    position = Vector3.zero,
                },
            }.AddComponent<DummyPoint>();
        }

        if (parent == null)
        {
            // With no parent given, new points sit under a shared root object.
            if (DefaultParent == null)
            {
                DefaultParent = new GameObject("DummyRoot").transform;
            }
            parent = DefaultParent;
        }
        GameObject newObject = PrefabManagerEx.Instance.Spawn(Template.gameObject, parent);
        newObject.transform.position = position;

        return newObject.GetComponent<DummyPoint>();
    }

    /// <summary>
    /// Null is ignored, so this can be called on a point that was never created.
    /// </summary>
    public static void Destory(DummyPoint point)
    {
        if (point == null)
        {
            return;
        }

        PrefabManagerEx.Instance.Destroy(point.gameObject);
    }

    /// <summary>
    /// Ignores the key; every locator name resolves to the point itself.
    /// </summary>
    public Transform GetDummyPoint(string key)
    {
        return transform;
    }

    Transform IVfxTarget.transform
    {
        get 
        {
            return transform;
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): what a host lays onto a blank placeholder prefab that the
// prefab in the editor holds: a script on one of its objects, with the blank parts of a placeholder's script.
using System;

namespace UnityEngine.Headless
{
    public static class Prefabs
    {
        /// <summary>
        /// Gives the object at childPath in the prefab at that Resources path ("" for the prefab's own object)
        /// the component, unless it has one of that type: its serialized GameObject and Component fields are
        /// filled with blank children as a placeholder's script's are. Null when there is no such object.
        /// </summary>
        public static Component Lay(string prefabPath, string childPath, Type component)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabPath);
            Transform child = prefab == null ? null : string.IsNullOrEmpty(childPath) ? prefab.transform : prefab.transform.Find(childPath);
            if (child == null) return null;
            Component c = child.GetComponent(component);
            if (c != null) return c;
            c = child.gameObject.AddComponent(component);
            if (c != null) AssetStore.FillBlank(c, new System.Collections.Generic.HashSet<Type> { component }, 1);
            return c;
        }
    }
}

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

        /// <summary>
        /// Fills the owner's serialized array field of components with that many blank children, each
        /// holding the array's element component, as the prefab in the editor lists them.
        /// </summary>
        public static void LayArray(Component owner, string field, int count)
        {
            var f = owner == null ? null : owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (f == null || !(f.GetValue(owner) is Array held) || held.Length >= count) return;
            Type element = f.FieldType.GetElementType();
            Array items = Array.CreateInstance(element, count);
            for (int i = 0; i < count; i++)
            {
                var child = new GameObject(field + i, true);
                child.transform.SetParent(owner.transform, false);
                Component c = child.AddComponent(element);
                AssetStore.FillBlank(c, new System.Collections.Generic.HashSet<Type> { element }, 1);
                items.SetValue(c, i);
            }
            f.SetValue(owner, items);
        }
    }
}

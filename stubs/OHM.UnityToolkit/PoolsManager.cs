// Stand-in for the maker's toolkit (OHM.UnityToolkit.Pooling.PoolsManager): prefab instances that are reused once released.
using System.Collections.Generic;
using UnityEngine;

namespace OHM.UnityToolkit.Pooling
{
    public static class PoolsManager
    {
        /// <summary>
        /// The prefab each live pooled instance came from.
        /// </summary>
        private static readonly Dictionary<Component, Component> prefabOf = new Dictionary<Component, Component>();
        private static readonly List<Component> released = new List<Component>();
        private static Transform releasedCont;

        /// <summary>
        /// A released instance of prefab (inactive) or a new copy, under parent with the prefab's local pose.
        /// </summary>
        public static T InstantiatePrefab<T>(T prefab, Transform parent) where T : Component
        {
            released.RemoveAll(c => c == null);
            var instance = (T)released.Find(c => prefabOf[c] == prefab);
            if (instance == null)
            {
                instance = Object.Instantiate(prefab);
                prefabOf[instance] = prefab;
            }
            else
            {
                released.Remove(instance);
            }

            instance.transform.SetParent(parent, false);
            instance.transform.localPosition = prefab.transform.localPosition;
            instance.transform.localRotation = prefab.transform.localRotation;
            instance.transform.localScale = prefab.transform.localScale;
            return instance;
        }

        /// <summary>
        /// Same, at a local position and rotation under parent, and set active or not.
        /// </summary>
        public static T InstantiatePrefab<T>(T prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, bool active) where T : Component
        {
            var instance = InstantiatePrefab(prefab, parent);
            instance.transform.localPosition = localPosition;
            instance.transform.localRotation = localRotation;
            instance.gameObject.SetActive(active);
            return instance;
        }

        /// <summary>
        /// Deactivates the pooled instances directly under parent and moves them out of it, ready for reuse.
        /// </summary>
        public static void ReleaseAllPooledChildren(Transform parent)
        {
            if (releasedCont == null)
            {
                releasedCont = new GameObject("PoolsManager").transform;
            }

            var children = new List<Transform>();
            foreach (Transform child in parent)
            {
                children.Add(child);
            }

            foreach (var child in children)
            {
                foreach (var component in child.GetComponents<Component>())
                {
                    if (prefabOf.ContainsKey(component) && !released.Contains(component))
                    {
                        child.gameObject.SetActive(false);
                        child.SetParent(releasedCont, false);
                        released.Add(component);
                    }
                }
            }
        }
    }
}

// Stand-in for the maker's toolkit (OHM.UnityToolkit.UniqueInstance): a scene singleton base.
using UnityEngine;

namespace OHM.UnityToolkit
{
    public class UniqueInstance<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>
        /// Set by Awake; before that (or once the last one is destroyed) found in the scene.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                return instance;
            }
        }

        protected virtual void Awake()
        {
            instance = this as T;
            AwakeInstance();
        }

        protected virtual void AwakeInstance()
        {
        }
    }
}

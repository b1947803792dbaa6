// Stand-in for Unity's engine (UnityEngine): GameObject, Component, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, typeof(Transform))
        {
            Engine.objects.Add(this);
            Engine.components.Add(m_Transform);
        }

        /// <summary>Not yet known to the engine (used by Instantiate).</summary>
        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            m_Transform = (Transform)NewComponent(transformType);
        }

        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => !destroyed && m_Active && (m_Transform.parent is null || m_Transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_Active != value)
            {
                m_Active = value;
                Engine.Refresh(this);
            }
        }

        /// <summary>Finds an active object by name.</summary>
        public static GameObject Find(string name) =>
            Engine.objects.Find(go => go.name == name && go.activeInHierarchy);

        internal Component NewComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Awake runs at once when the object is active. A RectTransform replaces the Transform.</summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(m_Transform is RectTransform))
            {
                var old = m_Transform;
                var rt = (RectTransform)NewComponent(type);
                components.Remove(rt);
                components[0] = rt;
                Engine.components[Engine.components.IndexOf(old)] = rt;
                old.destroyed = true;
                rt.TakeOver(old);
                m_Transform = rt;
                return rt;
            }
            var c = NewComponent(type);
            Serializer.Fill(c, 0);
            Engine.components.Add(c);
            Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T[] GetComponents<T>() => components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>Depth first; components on inactive objects only with includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go.components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            foreach (var child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = m_Transform; !(t is null); t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool awoke;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// The enabled setter only stores this flag and calls no OnEnable or OnDisable, unlike
        /// Unity, which calls one of them when the value changes on an active object.
        /// </summary>
        [SerializeField] bool m_Enabled = true;

        /// <summary>A disabled behaviour gets no Start or Update.</summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs to the first yield at once; Unity refuses it on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal int frame;
        internal double time;
        internal int endOfFrame = -1;
    }

    /// <summary>Resumes once Time.time has moved on by the given seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Resumes at the end of the frame, after every Update and before destroys are done.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}

// Stand-in for Unity's engine (UnityEngine): plain physics. Gravity and forces move non-kinematic bodies;
// every collider is a sphere; a body whose path meets another collider sends OnCollisionEnter once to both
// objects; no collision response.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    /// <summary>Of mass 1, under gravity.</summary>
    public class Rigidbody : Component
    {
        [SerializeField] bool m_IsKinematic;

        public Vector3 velocity { get; set; }

        /// <summary>A kinematic body does not move by physics and loses its velocity.</summary>
        public bool isKinematic
        {
            get => m_IsKinematic;
            set
            {
                m_IsKinematic = value;
                if (value)
                {
                    velocity = Vector3.zero;
                }
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic)
            {
                return;
            }
            // Velocity changes at once here, with the mass taken as 1, so Force acts as
            // Acceleration and Impulse as VelocityChange; Unity divides Force and Impulse by the
            // body's mass and applies every mode during the next physics step, not at the call.
            switch (mode)
            {
                case ForceMode.Force:
                case ForceMode.Acceleration:
                    velocity += force * Time.fixedDeltaTime;
                    break;
                default:
                    velocity += force;
                    break;
            }
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);

        internal Vector3 WorldCenter => transform.position;
        internal virtual float WorldRadius => 0;

        internal static float MaxScale(Vector3 v) => Mathf.Max(Mathf.Max(System.Math.Abs(v.x), System.Math.Abs(v.y)), System.Math.Abs(v.z));
    }

    public class SphereCollider : Collider
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }
        internal override float WorldRadius => m_Radius * MaxScale(transform.lossyScale);
    }

    /// <summary>Counts as a sphere of half its largest side.</summary>
    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 size { get => m_Size; set => m_Size = value; }
        internal override float WorldRadius => MaxScale(Vector3.Scale(m_Size, transform.lossyScale)) / 2;
    }

    public class Collision
    {
        /// <summary>The other body's object when it has one, else the other collider's, as in Unity.</summary>
        public GameObject gameObject { get; internal set; }
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        static List<Collider> Live()
        {
            var list = new List<Collider>();
            foreach (var c in Engine.components)
            {
                if (c is Collider col && col.enabled && !col.destroyed && col.gameObject.activeInHierarchy)
                {
                    list.Add(col);
                }
            }
            return list;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Live().FindAll(c => Vector3.Distance(c.WorldCenter, position) <= radius + c.WorldRadius).ToArray();
        }

        internal static void Step(float dt)
        {
            var touching = new HashSet<(Collider, Collider)>();
            foreach (var c in Engine.components.ToArray())
            {
                if (!(c is Rigidbody body) || body.isKinematic || body.destroyed || !body.gameObject.activeInHierarchy)
                {
                    continue;
                }
                // Gravity is added to every non-kinematic body here; Unity skips a body whose
                // useGravity is false, a property this stub lacks.
                body.velocity += gravity * dt;
                var move = body.velocity * dt;
                body.transform.position += move;
                var colliders = Live();
                foreach (var a in colliders.FindAll(x => x.attachedRigidbody == body))
                {
                    var end = a.WorldCenter;
                    var start = end - move;
                    foreach (var b in colliders)
                    {
                        if (b.attachedRigidbody == body || Distance(start, end, b.WorldCenter) > a.WorldRadius + b.WorldRadius)
                        {
                            continue;
                        }
                        var pair = a.id < b.id ? (a, b) : (b, a);
                        if (touching.Add(pair) && !contacts.Contains(pair))
                        {
                            Send(a, b);
                            Send(b, a);
                        }
                    }
                }
            }
            contacts = touching;
        }

        /// <summary>To the collider's object and to its body's object.</summary>
        static void Send(Collider to, Collider other)
        {
            var otherBody = other.attachedRigidbody;
            var collision = new Collision { gameObject = otherBody != null ? otherBody.gameObject : other.gameObject };
            var body = to.attachedRigidbody;
            SendTo(to.gameObject, collision);
            if (body != null && body.gameObject != to.gameObject)
            {
                SendTo(body.gameObject, collision);
            }
        }

        /// <summary>Disabled scripts get it too, as in Unity.</summary>
        static void SendTo(GameObject go, Collision collision)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.awoke && !c.destroyed && go.activeInHierarchy)
                {
                    Engine.Send(c, "OnCollisionEnter", collision);
                }
            }
        }

        static float Distance(Vector3 start, Vector3 end, Vector3 point)
        {
            var d = end - start;
            float t = d.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(point - start, d) / d.sqrMagnitude) : 0;
            return Vector3.Distance(start + d * t, point);
        }
    }
}

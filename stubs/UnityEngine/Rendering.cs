// Stand-in for Unity's engine (UnityEngine): rendering, animation and audio objects as plain data
// (materials, textures, sprites, renderers, camera, light, particles, animator, audio).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here; Unity returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>Holds the colours and textures set on it; color is "_Color", mainTexture "_MainTex".</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors;
        readonly Dictionary<string, Texture> textures;

        /// <summary>
        /// The shader argument is ignored, and the material starts with only _Color, white, and
        /// _MainTex, null, so HasProperty is true just for these and names set later; in Unity the
        /// shader decides the properties.
        /// </summary>
        public Material(Shader shader)
        {
            colors = new Dictionary<string, Color> { ["_Color"] = Color.white };
            textures = new Dictionary<string, Texture> { ["_MainTex"] = null };
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public bool HasProperty(string name) => colors.ContainsKey(name) || textures.ContainsKey(name);
    }

    public class Texture : Object
    {
        protected Texture() { }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored here; Unity makes a texture of that size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public sealed class Sprite : Object
    {
        /// <summary>
        /// All arguments are ignored, and the sprite keeps no texture or rect, unlike Unity's.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_SharedMaterial;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_SharedMaterial; set => m_SharedMaterial = value; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] float m_FieldOfView = 60;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Engine.components)
                {
                    if (c is Camera cam && cam.enabled && !cam.destroyed && cam.gameObject.activeInHierarchy && cam.gameObject.tag == "MainCamera")
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }

        /// <summary>Perspective projection over the whole screen; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = 1 / MathF.Tan(m_FieldOfView * Mathf.Deg2Rad / 2);
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3((1 + p.x * f / (aspect * p.z)) * Screen.width / 2, (1 + p.y * f / p.z) * Screen.height / 2, p.z);
        }
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Color ambientLight { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_RateOverTime = 10;
        [SerializeField] float m_RateOverDistance;

        /// <summary>A view on this system: setting its rates changes the system.</summary>
        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get => system.m_RateOverTime;
                set => system.m_RateOverTime = value.constant;
            }

            public MinMaxCurve rateOverDistance
            {
                get => system.m_RateOverDistance;
                set => system.m_RateOverDistance = value.constant;
            }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    /// <summary>No state machine: it stores the parameters it is given (a trigger reads as a set bool).</summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name) => bools[name] = true;
        public void SetInteger(string name, int value) => ints[name] = value;
    }

    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    /// <summary>No sound device: Play marks it playing.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true from then on here; in Unity it turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }
}

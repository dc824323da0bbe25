// Stand-in for UnityEngine's Material, Shader, Renderer and MeshRenderer: materials hold their properties by name; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly List<string> s_Names = new List<string>();

        public Shader(string name) => this.name = name;

        public static int PropertyToID(string name)
        {
            if (s_Ids.TryGetValue(name, out var id)) return id;
            s_Names.Add(name);
            return s_Ids[name] = s_Names.Count;
        }

        internal static string NameOf(int id) => s_Names[id - 1];
        public static Shader Find(string name) => new Shader(name);
    }

    public partial class Material : Object
    {
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        private readonly HashSet<string> m_Declared;

        /// <summary>A material whose shader declares the given properties (the stand-in has no shader source).</summary>
        public Material(Shader shader, params string[] declaredProperties)
        {
            this.shader = shader;
            name = shader?.name ?? string.Empty;
            m_Declared = new HashSet<string>(declaredProperties);
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Declared = new HashSet<string>(source.m_Declared);
            foreach (var p in source.m_Properties) m_Properties[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public bool HasProperty(string property) => m_Declared.Contains(property) || m_Properties.ContainsKey(property);

        private T Get<T>(string property) => m_Properties.TryGetValue(property, out var v) && v is T t ? t : default;

        public void SetFloat(string property, float value) => m_Properties[property] = value;
        public void SetFloat(int id, float value) => SetFloat(Shader.NameOf(id), value);
        public float GetFloat(string property) => Get<float>(property);
        public void SetColor(string property, Color value) => m_Properties[property] = value;
        public void SetColor(int id, Color value) => SetColor(Shader.NameOf(id), value);
        public Color GetColor(string property) => Get<Color>(property);
        public void SetVector(string property, Vector4 value) => m_Properties[property] = value;
        public void SetVector(int id, Vector4 value) => SetVector(Shader.NameOf(id), value);
        public Vector4 GetVector(string property) => Get<Vector4>(property);
    }

    public partial class Renderer : Component
    {
        private Material m_SharedMaterial;
        private bool m_Instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_SharedMaterial;
            set { m_SharedMaterial = value; m_Instanced = false; }
        }

        /// <summary>As in Unity, reading it gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced && m_SharedMaterial != null)
                {
                    m_SharedMaterial = new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" };
                    m_Instanced = true;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; m_Instanced = true; }
        }
    }

    public partial class MeshRenderer : Renderer { }
}

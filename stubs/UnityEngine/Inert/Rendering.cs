// Stand-in for UnityEngine's rendering and animation parts (Shader, Material, Renderer, MeshRenderer, LineRenderer, ParticleSystem, TextMesh, Animator, Animation, ColorUtility): inert state.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader, whereas Unity's Shader.Find returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal object owner;
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source.colors) colors[kv.Key] = kv.Value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        /// <summary>
        /// HasProperty is true only for colours already set on this material, while Unity asks
        /// whether the shader declares the property.
        /// </summary>
        public bool HasProperty(string name) => colors.ContainsKey(name);
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled = true;
        public int sortingOrder;
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        // Like Unity, reading .material gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (m_Material == null) m_Material = new Material((Shader)null) { owner = this };
                else if (!ReferenceEquals(m_Material.owner, this)) m_Material = new Material(m_Material) { owner = this };
                return m_Material;
            }
            set { m_Material = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public bool useWorldSpace = true;
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public int positionCount { get => positions.Length; set => System.Array.Resize(ref positions, value); }
        public void SetPositions(Vector3[] p) { positions = (Vector3[])p.Clone(); }
        public Vector3 GetPosition(int i) => positions[i];
    }

    public sealed class ParticleSystem : Component
    {
        bool playing = true;
        public bool isPlaying => playing;
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Animator : Behaviour { }

    public sealed class Animation : Behaviour, IEnumerable
    {
        public bool playAutomatically = true;
        /// <summary>
        /// Both Play overloads report success and nothing plays, whereas Unity's Play returns false
        /// when the named animation cannot be played. Enumerating the component yields no states.
        /// </summary>
        public bool Play() => true;
        public bool Play(string animation) => true;
        public void Stop() { }
        public IEnumerator GetEnumerator() { yield break; }
    }

    public static class ColorUtility
    {
        static readonly Dictionary<string, Color> named = new Dictionary<string, Color>
        {
            ["red"] = new Color(1, 0, 0, 1), ["cyan"] = new Color(0, 1, 1, 1), ["blue"] = new Color(0, 0, 1, 1),
            ["darkblue"] = new Color(0, 0, 160 / 255f, 1), ["lightblue"] = new Color(173 / 255f, 216 / 255f, 230 / 255f, 1),
            ["purple"] = new Color(128 / 255f, 0, 128 / 255f, 1), ["yellow"] = new Color(1, 1, 0, 1), ["lime"] = new Color(0, 1, 0, 1),
            ["fuchsia"] = new Color(1, 0, 1, 1), ["magenta"] = new Color(1, 0, 1, 1), ["white"] = new Color(1, 1, 1, 1),
            ["silver"] = new Color(192 / 255f, 192 / 255f, 192 / 255f, 1), ["grey"] = new Color(128 / 255f, 128 / 255f, 128 / 255f, 1),
            ["gray"] = new Color(128 / 255f, 128 / 255f, 128 / 255f, 1), ["black"] = new Color(0, 0, 0, 1),
            ["orange"] = new Color(1, 165 / 255f, 0, 1), ["brown"] = new Color(165 / 255f, 42 / 255f, 42 / 255f, 1),
            ["maroon"] = new Color(128 / 255f, 0, 0, 1), ["green"] = new Color(0, 128 / 255f, 0, 1),
            ["olive"] = new Color(128 / 255f, 128 / 255f, 0, 1), ["navy"] = new Color(0, 0, 128 / 255f, 1),
            ["teal"] = new Color(0, 128 / 255f, 128 / 255f, 1), ["aqua"] = new Color(0, 1, 1, 1),
        };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(1, 1, 1, 1);
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (htmlString[0] != '#') return named.TryGetValue(htmlString.ToLowerInvariant(), out color);
            var hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var sb = new System.Text.StringBuilder();
                foreach (var ch in hex) sb.Append(ch).Append(ch);
                hex = sb.ToString();
            }
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color((v >> 24 & 0xFF) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }
}

// Stand-in for Unity's UnityEngine.Material: holds the shader properties that the code sets and
// reads (colours, numbers, vectors, textures and their offset and scale); it shades nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Material, which always carries a shader, this stub has no shader at all; it
    /// only keeps the properties set on it, in dictionaries keyed by property name.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        /// <summary>Not Unity's (Unity makes one from a shader): a material as the scene's assets hold it.</summary>
        public Material() { name = "New Material"; }

        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetInt(string name, int value) { floats[name] = value; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        internal Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        internal Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
        public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
    }
}

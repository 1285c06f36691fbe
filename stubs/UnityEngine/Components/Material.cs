// Stand-in for Unity's Material, Texture and Sprite (UnityEngine): placeholders; a Material keeps the properties set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();

        /// <summary>
        /// Unity's Material has no parameterless constructor and needs a Shader or a Material,
        /// which this stub does not ask for.
        /// </summary>
        public Material() { }
        public Material(Material source) { name = source.name; props = new Dictionary<string, object>(source.props); }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out object v) ? (Color)v : Color.white;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => props.TryGetValue(name, out object v) ? (Texture)v : null;
        public void SetTextureOffset(string name, Vector2 value) => props[name + "_ST.offset"] = value;
        public Vector2 GetTextureOffset(string name) => props.TryGetValue(name + "_ST.offset", out object v) ? (Vector2)v : Vector2.zero;
    }
}

// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer and TextMesh (UnityEngine): nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material[] m_Materials = { new Material { name = "Default-Material" } };
        [System.NonSerialized] bool instanced;

        // As in Unity, material/materials give this renderer its own copies of the shared
        // materials on first use; sharedMaterial is the (shared) asset itself.
        void Instance()
        {
            if (instanced) return;
            instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material material { get { Instance(); return sharedMaterial; } set => sharedMaterial = value; }
        public Material[] materials { get { Instance(); return (Material[])m_Materials.Clone(); } set => m_Materials = (Material[])value.Clone(); }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}

// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer and TextMesh (UnityEngine): nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material[] m_materials = { new Material { name = "Default-Material" } };
        [System.NonSerialized] bool instanced;

        // As in Unity, material/materials give this renderer its own copies of the shared
        // materials on first use; sharedMaterial is the (shared) asset itself.
        void Instance()
        {
            if (instanced) return;
            instanced = true;
            for (int i = 0; i < m_materials.Length; i++)
                if (m_materials[i] != null) m_materials[i] = new Material(m_materials[i]) { name = m_materials[i].name + " (Instance)" };
        }

        public Material sharedMaterial
        {
            get => m_materials.Length > 0 ? m_materials[0] : null;
            set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
        }
        public Material material { get { Instance(); return sharedMaterial; } set => sharedMaterial = value; }
        public Material[] materials { get { Instance(); return (Material[])m_materials.Clone(); } set => m_materials = (Material[])value.Clone(); }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}

// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer and TextMesh (UnityEngine): nothing is drawn.
using System.Collections.Generic;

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

    public class LineRenderer : Renderer
    {
        List<Vector3> m_Positions = new List<Vector3>();
        public int positionCount
        {
            get => m_Positions.Count;
            set { while (m_Positions.Count < value) m_Positions.Add(Vector3.zero); if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value); }
        }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}

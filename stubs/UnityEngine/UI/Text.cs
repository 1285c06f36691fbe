// Stand-in for Unity's Text (UnityEngine.UI): keeps the string it shows.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] protected string m_text = "";

        // null is stored as "", as in Unity.
        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
    }
}

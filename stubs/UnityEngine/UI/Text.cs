// Stand-in for Unity's Text (UnityEngine.UI): keeps the string it shows.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = "";

        // null is stored as "", as in Unity.
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}

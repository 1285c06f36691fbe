// Stand-in for Unity's Image (UnityEngine.UI): keeps its sprite and fill amount.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] Sprite m_sprite;
        [SerializeField] float m_fill = 1f;

        public Sprite sprite { get { return m_sprite; } set { m_sprite = value; } }
        public float fillAmount { get { return m_fill; } set { m_fill = value < 0f ? 0f : value > 1f ? 1f : value; } }
    }
}

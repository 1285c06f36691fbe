// Stand-in for Unity's ScrollRect (UnityEngine.UI): scrolls its content vertically by a normalized position; no dragging or inertia.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_content;
        float m_scroll = 1f;

        public RectTransform content { get { return m_content; } set { m_content = value; } }

        // 1 shows the top of the content, 0 the bottom: the content (anchored at the top of this
        // rect) is moved up by (1 - value) times the part of it that does not fit.
        public float verticalNormalizedPosition
        {
            get { return m_scroll; }
            set
            {
                m_scroll = value;
                var view = transform as RectTransform;
                if (m_content == null) return;
                float hidden = m_content.rect.height - (view != null ? view.rect.height : 0f);
                if (hidden < 0f) hidden = 0f;
                Vector2 p = m_content.anchoredPosition;
                m_content.anchoredPosition = new Vector2(p.x, (1f - value) * hidden);
            }
        }
    }
}

// Stand-in for Unity's ScrollRect (UnityEngine.UI): scrolls its content vertically by a normalized position; no dragging or inertia.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        float m_VerticalNormalizedPosition = 1f;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        // 1 shows the top of the content, 0 the bottom: the content (anchored at the top of this
        // rect) is moved up by (1 - value) times the part of it that does not fit.
        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set
            {
                m_VerticalNormalizedPosition = value;
                var view = transform as RectTransform;
                if (m_Content == null) return;
                float hidden = m_Content.rect.height - (view != null ? view.rect.height : 0f);
                if (hidden < 0f) hidden = 0f;
                Vector2 p = m_Content.anchoredPosition;
                m_Content.anchoredPosition = new Vector2(p.x, (1f - value) * hidden);
            }
        }
    }
}

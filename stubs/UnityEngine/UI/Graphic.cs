// Stand-in for Unity's Graphic (UnityEngine.UI): base of the UI elements that would be drawn (colour, raycast target); nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_color = Color.white;
        [SerializeField] bool m_raycastTarget = true;

        public virtual Color color { get { return m_color; } set { m_color = value; } }
        public virtual bool raycastTarget { get { return m_raycastTarget; } set { m_raycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }
}

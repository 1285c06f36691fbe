// Stand-in for Unity's GraphicRaycaster (UnityEngine.UI): finds the top-most raycast-target Graphic under a point on its canvas.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
        static readonly List<GraphicRaycaster> s_raycasters = new List<GraphicRaycaster>();

        protected override void OnEnable() { base.OnEnable(); s_raycasters.Add(this); }
        protected override void OnDisable() { s_raycasters.Remove(this); base.OnDisable(); }

        // The hit of the first enabled raycaster that has one, or null.
        internal static GameObject RaycastAll(Vector2 point)
        {
            foreach (var r in s_raycasters.ToArray())
            {
                if (r == null || !r.IsActive()) continue;
                var hit = r.Raycast(point);
                if (hit != null) return hit;
            }
            return null;
        }

        // Points are taken in the canvas's world space (screen pixels for an overlay canvas). Later
        // in the hierarchy (depth first) is drawn on top, so the last graphic containing the point wins.
        // A disabled Canvas on this object shows nothing, so nothing is hit.
        GameObject Raycast(Vector2 point)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) return null;
            GameObject hit = null;
            Walk(transform, point, ref hit);
            return hit;
        }

        static void Walk(Transform t, Vector2 point, ref GameObject hit)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var g = t.GetComponent<Graphic>();
            if (g != null && g.IsActive() && g.raycastTarget && Contains(g.rectTransform, point)) hit = t.gameObject;
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), point, ref hit);
        }

        static bool Contains(RectTransform rt, Vector2 point)
        {
            if (rt == null) return false;
            Vector3 local = rt.InverseTransformPoint(new Vector3(point.x, point.y, rt.position.z));
            Rect r = rt.rect;
            return local.x >= r.x && local.x <= r.x + r.width && local.y >= r.y && local.y <= r.y + r.height;
        }
    }
}

using UnityEngine;
using UnityEngine.EventSystems;

namespace Mivitec
{
    /// <summary>
    /// Transform, layer and pointer helpers.
    /// </summary>
    public static class TransformExtensions
    {
        public static void SetLocalX(this Transform t, float x)
        {
            var p = t.localPosition;
            p.x = x;
            t.localPosition = p;
        }

        public static void SetLocalY(this Transform t, float y)
        {
            var p = t.localPosition;
            p.y = y;
            t.localPosition = p;
        }

        public static void SetLayerRecursively(this Component c, int layer) => SetLayerRecursively(c.gameObject, layer);

        public static void SetLayerRecursively(this GameObject go, int layer)
        {
            go.layer = layer;
            foreach (Transform child in go.transform)
                SetLayerRecursively(child.gameObject, layer);
        }

        /// <summary>
        /// Gives the object and its children its parent's layer, so the camera that draws the
        /// parent draws them too. Call after SetParent.
        /// </summary>
        public static T WithParentLayer<T>(this T c) where T : Component
        {
            var parent = c.transform.parent;
            if (parent != null) c.SetLayerRecursively(parent.gameObject.layer);
            return c;
        }

        /// <summary>
        /// The pointer's movement since the last event in world units (z = 0), through the camera
        /// that saw the press.
        /// </summary>
        public static Vector3 GetWorldDelta(this PointerEventData e)
        {
            var cam = e.pressEventCamera;
            var delta = cam.ScreenToWorldPoint(e.position) - cam.ScreenToWorldPoint(e.position - e.delta);
            delta.z = 0;
            return delta;
        }
    }
}

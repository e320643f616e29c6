// Stand-in for UnityEngine.U2D (SpriteShape spline, Bezier helper, SpriteAtlas) and
// UnityEngine.Experimental.U2D.SpriteShapeRenderer: they hold their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public enum ShapeTangentMode { Linear = 0, Continuous = 1, Broken = 2 }

    /// <summary>Control points with tangents; a blank spline has none (InsertPointAt adds a Linear one).</summary>
    [Serializable]
    public class Spline
    {
        [Serializable]
        public struct Point
        {
            public Vector3 position, leftTangent, rightTangent;
            public ShapeTangentMode mode;
        }

        [SerializeField] List<Point> m_Points = new List<Point>();

        public int GetPointCount() => m_Points.Count;
        public Vector3 GetPosition(int index) => m_Points[index].position;
        public Vector3 GetLeftTangent(int index) => m_Points[index].leftTangent;
        public Vector3 GetRightTangent(int index) => m_Points[index].rightTangent;
        public ShapeTangentMode GetTangentMode(int index) => m_Points[index].mode;
        public void InsertPointAt(int index, Vector3 point) => m_Points.Insert(index, new Point { position = point });
    }

    public static class BezierUtility
    {
        /// <summary>Cubic Bezier from startPosition (control startRightTangent) to endPosition (control endLeftTangent).</summary>
        public static Vector3 BezierPoint(Vector3 startRightTangent, Vector3 startPosition, Vector3 endPosition, Vector3 endLeftTangent, float t)
        {
            float s = 1 - t;
            return startPosition * (s * s * s) + startRightTangent * (3 * s * s * t) + endLeftTangent * (3 * s * t * t) + endPosition * (t * t * t);
        }
    }

    public class SpriteShapeController : MonoBehaviour
    {
        [SerializeField] Spline m_Spline = new Spline();
        public Spline spline => m_Spline;
    }

    public class SpriteAtlas : Object { }
}

namespace UnityEngine.Experimental.U2D
{
    public class SpriteShapeRenderer : Renderer
    {
        [SerializeField] SpriteMaskInteraction m_MaskInteraction;
        public SpriteMaskInteraction maskInteraction { get => m_MaskInteraction; set => m_MaskInteraction = value; }
    }
}

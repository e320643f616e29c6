/*
 * Samples the SpriteShape spline on the same object into a polyline, appending points to the
 * caller's list without clearing it, in forward or backward order. Each segment between
 * neighbouring spline points is a cubic Bezier whose inner control points are the endpoints offset
 * by their tangents.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

namespace Mivitec {
    [RequireComponent(typeof(SpriteShapeController))]
    public class CubicBezier : MonoBehaviour {
        public bool drawPath;
        
        public float resolution = 10;

        public void GetPath(List<Vector3> path, bool reverse = false) {
            var ssc = GetComponent<SpriteShapeController>();
            var spline = ssc.spline;
            var cornerCount = spline.GetPointCount ();
            // Each segment yields samples at t = 0, 1/resolution, … below 1, so shared endpoints
            // aren't repeated; the final spline point is added once after the loop. Example:
            // resolution 4 and three points give 4 + 4 + 1 = 9 points. Fewer than two points add
            // nothing.
            var tStep = 1f / resolution;
            if (reverse) {
                // Walks backward using the left tangent of the later point and the right tangent
                // of the earlier one, tracing the forward curves in reverse order.
                for (var i = cornerCount - 1; i > 0; i--) {
                    var mode = spline.GetTangentMode(i);
                    var prevMode = spline.GetTangentMode(i - 1);
                    
                    var p0 = spline.GetPosition(i);
                    // A Linear point has no tangent offset, so its control point is the point
                    // itself.
                    var p1 = mode == ShapeTangentMode.Linear ? p0 : p0 + spline.GetLeftTangent(i);

                    var p3 = spline.GetPosition(i - 1);
                    var p2 = prevMode == ShapeTangentMode.Linear 
                        ? p3 : p3 + spline.GetRightTangent(i - 1);

                    for (float t = 0; t < 1; t += tStep) {
                        path.Add(BezierUtility.BezierPoint(p0, p1, p2, p3, t));
                    }
                }

                if (cornerCount > 1) path.Add(spline.GetPosition(0));
                
            } else {
                for (var i = 0; i < cornerCount - 1; i++) {
                    var mode = spline.GetTangentMode(i);
                    var nextMode = spline.GetTangentMode(i + 1);
                    
                    var p0 = spline.GetPosition(i);
                    var p1 = mode == ShapeTangentMode.Linear ? p0 : p0 + spline.GetRightTangent(i);

                    var p3 = spline.GetPosition(i + 1);
                    var p2 = nextMode == ShapeTangentMode.Linear 
                        ? p3 : p3 + spline.GetLeftTangent (i + 1);

                    for (float t = 0; t < 1; t += tStep) {
                        path.Add(BezierUtility.BezierPoint(p0, p1, p2, p3, t));
                    }
                }

                if (cornerCount > 1) {
                    path.Add(spline.GetPosition(cornerCount - 1));
                }
            }
        }
    }
}

/*
 * Extension helpers for Unity vectors: tuple deconstruction, copies with one component replaced,
 * and an inclusive range test on Vector2Int.
 */
using UnityEngine;
namespace Mivitec
{
    public static class VectorExtensions {
        public static void Deconstruct(this Vector2 v, out float x, out float y) {
            x = v.x;
            y = v.y;
        }

        public static void Deconstruct(this Vector3 v, out float x, out float y, out float z) {
            x = v.x;
            y = v.y;
            z = v.z;
        }

        /// <summary>
        /// The Vector3 built here converts implicitly back to a Vector2, dropping its zero z.
        /// </summary>
        public static Vector2 SetX(this Vector2 v, float x) => new Vector3(x, v.y);

        public static Vector2 SetY(this Vector2 v, float y) => new Vector3(v.x, y);

        public static Vector3 SetX(this Vector3 v, float x) => new Vector3(x, v.y, v.z);

        public static Vector3 SetY(this Vector3 v, float y) => new Vector3(v.x, y, v.z);

        public static Vector3 SetZ(this Vector3 v, float z) => new Vector3(v.x, v.y, z);

        public static Vector4 SetZ(this Vector4 v, float z) => new Vector4(v.x, v.y, z, v.w);

        public static Vector2 V2(this Vector3 v) => v;

        /// <summary>
        /// Both bounds count: with range (3, 5), both 3 and 5 are within.
        /// </summary>
        public static bool Within(this Vector2Int range, int i) => i >= range.x && i <= range.y;
    }
}

/*
 * Lays out child transforms in a grid that fills row by row, each new row lower than the last, and
 * can destroy them all.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mivitec
{
    public class Grid : MonoBehaviour
    {
        public Vector2Int size;
        public Vector2 spacing = Vector2.one;
        public List<Transform> elements;

        public void Add(Transform t)
        {
            t.SetParent(transform, false);
            t.WithParentLayer();
            elements.Add(t);
        }

        public void Layout()
        {
            for(var i=0; i<elements.Count; ++i)
            {
                // Only size.x sets the wrap: with size.x 3, element 4 lands at row 1, column 1,
                // position (spacing.x, -spacing.y).
                var row = i / size.x;
                var col = i % size.x;

                var pos = new Vector3(col * spacing.x, -row * spacing.y, 0);
                elements[i].localPosition = pos;
            }
        }

        public void Clear()
        {
            foreach(var e in elements)
            {
                Destroy(e.gameObject);
            }
            elements.Clear();
        }

        /// <summary>
        /// Draws one cube per slot of the full size.x by size.y grid so the layout shows in the
        /// editor.
        /// </summary>
        void OnDrawGizmosSelected()
        {
            for (var i = 0; i < this.size.x * this.size.y; ++i)
            {
                var row = i / this.size.x;
                var col = i % this.size.x;

                var pos = new Vector3(col * spacing.x, -row * spacing.y, 0);
                Gizmos.DrawCube(transform.position + pos, Vector3.one);
            }
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

namespace Mivitec
{
    // used to block clicks
    public class GraphicHitbox : Graphic
    {
        // don't generate poly
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}

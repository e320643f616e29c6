/*
 * Extends the 2D physics raycaster so that each hit reports sorting from the hit object's own
 * SortingGroup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

namespace Mivitec
{
    public class Physics2DRaycasterPlus : Physics2DRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            base.Raycast(eventData, resultAppendList);
            for (var i = 0; i < resultAppendList.Count; i++)
            {
                var result = resultAppendList[i];
                var group = result.gameObject.GetComponent<SortingGroup>();
                if (group != null)
                {
                    // A SortingGroup on the hit object replaces the hit's sorting layer and order;
                    // RaycastResult is a struct, so the changed copy must be written back.
                    result.sortingLayer = group.sortingLayerID;
                    result.sortingOrder = group.sortingOrder;
                    resultAppendList[i] = result;
                }
            }
        }
    }
}

/*
 * Tooltip trigger that shows its tooltip on pointer enter only when the timeline reports this
 * transform as inside its mask.
 */
using UnityEngine.EventSystems;

namespace Mivitec
{
    public class MaskedTooltipTrigger : TooltipTrigger
    {
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (Timeline.Instance.IsInMask(transform)) base.OnPointerEnter(eventData);
        }
    }
}

/*
 * Shows the shared Tooltip on pointer enter and hides it on exit, only while active is true, and
 * passes itself as the source.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Mivitec {
    public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        public bool active = true;
        /// <summary>
        /// A negative value makes Tooltip use its own default delay.
        /// </summary>
        public float overrideDelay = -1;
        [TextArea]
        public string text;
        public bool force = false;

        public void Hide() {
            Tooltip.Hide(this);
        }
        
        public void SetActive(bool active) {
            this.active = active;
        }
        
        public virtual void OnPointerEnter(PointerEventData eventData) {
            if (!active) {
                return;
            }
            
            // A null or empty text shows nothing.
            if (!string.IsNullOrEmpty(text)) {
                Tooltip.Show(text, this, overrideDelay, force);
            }
        }

        public void OnPointerExit(PointerEventData eventData) {
            if (!active) {
                return;
            }
            
            Hide();
        }
    }
}

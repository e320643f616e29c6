/*
 * Keeps at most one TogglePlus on per group. Turning one on records it and switches the previous
 * one off, and the active toggle refuses to be switched off directly.
 */
using UnityEngine;
using UnityEngine.Events;
using Action = System.Action;

namespace Mivitec
{
    public class ToggleGroupPlus : MonoBehaviour {
        TogglePlus activeToggle;

        public bool WillToggle(TogglePlus toggle, bool willBeOn) {
            if (willBeOn) {
                // activeToggle is updated before the old toggle is switched off. When that old
                // toggle calls back in with willBeOn false, it no longer matches activeToggle, so
                // the change is allowed.
                var oldToggle = activeToggle;
                activeToggle = toggle;
                if (oldToggle != null) {
                    oldToggle.IsOn = false;
                }
            }
            else if (toggle == activeToggle) {
                return false;
            }

            return true;
        }
    }
}

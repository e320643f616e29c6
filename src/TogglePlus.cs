/*
 * Wraps a boolean with change notification, and lets an optional ToggleGroupPlus veto changes and
 * enforce a single active toggle.
 */
using AK.Wwise;
using UnityEngine;
using UnityEngine.UI;

namespace Mivitec
{
    public class TogglePlus : MonoBehaviour {
        public ButtonPlus button;
        public Toggle.ToggleEvent onValueChanged;
        [HideInInspector] [SerializeField] bool isOn;
        public ToggleGroupPlus group;

        public bool IsOn {
            get => isOn;
            set {
                if (value == isOn) return;
                // Setting the same value does nothing. The stored value only changes once the
                // group approves, and the event then receives the new value.
                if (group != null && !group.WillToggle(this, value)) return;
                onValueChanged?.Invoke(isOn = value);
            }
        }

        public void Toggle() {
            IsOn = !IsOn;
        }
    }
}

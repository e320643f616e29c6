using UnityEngine;
using UnityEngine.EventSystems;

namespace Mivitec
{
    /// <summary>
    /// Shared input checks for the hand and other pointer-driven views.
    /// </summary>
    public static class InputHelpers
    {
        // Determines whether input should be ignored (outside the window or
        // if the title bar is focused).
        // NOTE: This workaround is platform-specific.
        public static bool ShouldIgnoreInput()
        {
            switch (SystemInfo.operatingSystemFamily)
            {
                case OperatingSystemFamily.Windows:
                case OperatingSystemFamily.MacOSX:
                case OperatingSystemFamily.Linux:
                {
                    EventSystem current = EventSystem.current;
                    // On desktop, a missing or unfocused EventSystem means input is ignored; other
                    // platforms never ignore.
                    return current == null || !current.isFocused;
                }
                default:
                {
                    return false;
                }
            }
        }
    }
}

using TMPro;
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// One day on the timeline: its number, the fatigue, last-day and main quest marks, and a
    /// tooltip for those marks.
    /// </summary>
    public class DayNumber : MonoBehaviour
    {
        public TextMeshPro text;
        public GameObject fatigueIcon;
        public GameObject lastDayIcon;
        public TooltipTrigger tooltip;
        public Color defaultColor = Color.white;
        public Color fatigueColor = Color.red;
        [TextArea] public string fatigueTooltip;
        public bool isFatigueDay;
        string plainTooltip;
        bool isMainQuestDay;

        /// <summary>
        /// The colour the number returns to after a preview; fatigue days keep theirs.
        /// </summary>
        public Color DefaultColor => isFatigueDay ? fatigueColor : defaultColor;

        /// <summary>
        /// Colours the number as a fatigue day. The icon is shown only when show is true; the last
        /// day has its own mark instead.
        /// </summary>
        public void ShowFatigue(bool show)
        {
            text.color = DefaultColor;
            fatigueIcon.SetActive(show);
            tooltip.text = fatigueTooltip;
        }

        public void SetLastDay(string tooltipText)
        {
            lastDayIcon.SetActive(true);
            tooltip.text = tooltipText;
        }

        /// <summary>
        /// Outlines the number with its own material copy; on a fatigue day the fatigue tooltip is
        /// kept below the main quest one. A day marked again keeps the plain tooltip of its first mark.
        /// </summary>
        public void SetMainQuestDay(Material outlineMaterial, string tooltipText, bool isFatigueDay)
        {
            text.fontSharedMaterial = outlineMaterial;
            if (!isMainQuestDay) plainTooltip = tooltip.text;
            isMainQuestDay = true;
            tooltip.text = isFatigueDay ? tooltipText + "\n" + fatigueTooltip : tooltipText;
        }

        public void ResetMainQuestDay(Material defaultFontMaterial)
        {
            text.fontSharedMaterial = defaultFontMaterial;
            tooltip.text = plainTooltip;
            isMainQuestDay = false;
        }
    }
}

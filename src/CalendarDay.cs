using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// One day box of a CalendarPage with its marks, stickers and the date strip rows it holds.
    /// </summary>
    public class CalendarDay : MonoBehaviour
    {
        public SpriteRenderer box;
        public GameObject currentDay;
        public GameObject pastMark;
        public GameObject fatigueMark;
        public SpriteRenderer locationIcon;
        public SpriteRenderer roadIcon;
        public TooltipTrigger locationTooltip;
        public TooltipTrigger roadTooltip;
        [Tooltip("Local y of the first strip row, from the day's centre")]
        public float stripTop = 0.2f;
        public float stripSpacing = 0.37f;
        /// <summary>
        /// True for each strip row already taken on this day.
        /// </summary>
        [HideInInspector] public bool[] rows = new bool[10];

        public void SetPast() => pastMark.SetActive(true);

        public void SetNoFatigue() => fatigueMark.SetActive(false);

        public void SetLocation(Sprite sticker, string tooltip) => SetSticker(locationIcon, locationTooltip, sticker, tooltip);

        public void SetRoad(Sprite sticker, string tooltip) => SetSticker(roadIcon, roadTooltip, sticker, tooltip);

        static void SetSticker(SpriteRenderer icon, TooltipTrigger trigger, Sprite sticker, string tooltip)
        {
            icon.sprite = sticker;
            icon.gameObject.SetActive(true);
            trigger.text = tooltip;
        }

        public int GetNextStripRowIndex()
        {
            int i = 0;
            while (rows[i]) i++;
            return i;
        }

        /// <summary>
        /// In the page's space, like the day's own local position.
        /// </summary>
        public float GetStripY(int row) => transform.localPosition.y + stripTop - row * stripSpacing;
    }
}

using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

namespace Mivitec
{
    /// <summary>
    /// A date bar across the days of one week, with its title, checkbox and the mask that wipes the
    /// checkmark in.
    /// </summary>
    public class DateStrip : MonoBehaviour
    {
        public SortingGroup sortingGroup;
        public SpriteRenderer bar;
        public TextMeshPro text;
        public TooltipTrigger leftBox;
        public TooltipTrigger rightBox;
        public SpriteRenderer checkbox;
        public SpriteRenderer checkmark;
        public SpriteMask checkMask;
        public float maskTarget1;
        public float maskTarget2;
        [HideInInspector] public int week;
        [HideInInspector] public int row;

        /// <summary>
        /// The bar starts at the strip's origin and runs width to the right.
        /// </summary>
        public void SetWidth(float width) => bar.size = new Vector2(width, bar.size.y);

        public void SetText(string value) => text.text = value;

        public void SetColor(Color color) => bar.color = color;

        public void SetTooltip(string tooltip)
        {
            leftBox.text = tooltip;
            rightBox.text = tooltip;
        }

        public void InitCheckMask()
        {
            checkMask.gameObject.SetActive(true);
            Sound.Play_UI_checkMark(gameObject);
        }

        public void DeinitCheckMask() => checkMask.gameObject.SetActive(false);
    }
}

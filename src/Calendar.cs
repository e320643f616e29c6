using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// The menu's calendar: the page of the current cycle and the cycle number, which is struck
    /// out and replaced when a new cycle is first seen.
    /// </summary>
    public class Calendar : MonoBehaviour
    {
        public CalendarPage page;
        public TextMeshPro cycleText;
        public SpriteRenderer cycleStrike;
        public SpriteRenderer cycleHighlight;
        int cycle;

        public CalendarPage CurrentPage => page;

        /// <summary>
        /// The cycle number shows only once the player has escaped; with animateCycle it shows the
        /// previous cycle until AnimateNextCycle. Returns true when the page has stickers to
        /// animate.
        /// </summary>
        public bool Init(int cycle, int time, bool escaped, bool animateCycle)
        {
            this.cycle = cycle;
            page.Init(cycle, time);
            cycleText.gameObject.SetActive(escaped);
            SetCycle(animateCycle ? cycle - 1 : cycle);
            return page.animationData.Count > 0;
        }

        void SetCycle(int value)
        {
            cycleText.text = value.ToString();
            cycleStrike.SetAlpha(0);
            cycleHighlight.SetAlpha(0);
        }

        public Tween AnimateNextCycle()
        {
            return DOTween.Sequence()
                .AppendCallback(() => Sound.Play_UI_calendar_newCycle_pt1_strikeOut(gameObject))
                .Append(cycleStrike.DOFade(1, 0.25f))
                .AppendInterval(0.25f)
                .AppendCallback(() =>
                {
                    SetCycle(cycle);
                    Sound.Play_UI_calendar_newCycle_pt2_yellowHighlite(gameObject);
                })
                .Append(cycleHighlight.DOFade(1, 0.25f))
                .SetTarget(this);
        }
    }
}

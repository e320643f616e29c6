/*
 * Splits items across several Grid pages, one grid per page parent, with dot indicators and
 * left/right buttons for paging. Add fills pages in order, Layout must run after adding to size
 * the dots and place items, and SetPage shows a page, sliding from the current one unless instant.
 */
using UnityEngine;

namespace Mivitec
{
    public class GridPage : MonoBehaviour
    {
        public Transform[] parents;
        public Grid[] grids;
        public Transform blipParent;
        public SpriteRenderer[] blips;
        public ButtonPlus leftButton;
        public ButtonPlus rightButton;
        public Sprite[] blipSprites;
        public Sprite blipHighlighted;

        /// <summary>
        /// Taken from the first grid, so every grid is treated as holding the same number of items.
        /// </summary>
        public int ItemsPerPage { get { return grids[0].size.x * grids[0].size.y; } }
        public int Count {
            get
            {
                var count = 0;
                foreach(var g in grids)
                {
                    count += g.elements.Count;
                }
                return count;
            }
        }

        int blipCount;
        int currentPageIndex;

        public void Add(Transform t)
        {
            // The next free slot picks the page: with 6 per page and 7 items already added, the
            // new item goes to grid 1.
            var index = Count;
            var pageIndex = index / ItemsPerPage;
            grids[pageIndex].Add(t);
        }

        void ResetBlips()
        {
            for (var i = 0; i < blips.Length; ++i)
            {
                blips[i].sprite = blipSprites[i % blipSprites.Length];
                blips[i].color = Color.black;
            }
        }

        public void Layout()
        {
            // reset blips to their default look
            ResetBlips();

            // setup blips for paging
            blipCount = (Count - 1) / ItemsPerPage + 1;
            if (blipCount <= 1) blipCount = 0;

            for (var i = 0; i < blips.Length; ++i)
            {
                blips[i].gameObject.SetActive(i < blipCount);
            }
            
            // The dot row shifts left by half its width to centre it; reading blips[0] and
            // blips[1] needs at least two dots.
            var offset = blips[1].transform.localPosition.x - blips[0].transform.localPosition.x;
            blipParent.SetLocalX(offset * (blipCount - 1) * -0.5f);

            // layout grids
            foreach (var g in grids)
            {
                g.Layout();
            }
        }

        public void SetPage(int pageIndex, bool instant)
        {
            // init to active so they stay out of the way once they disappear
            parents[pageIndex].gameObject.SetActive(true);
            
            ResetBlips();
            blips[pageIndex].sprite = blipHighlighted;
            blips[pageIndex].color = Color.white;

            leftButton.gameObject.SetActive(pageIndex > 0);
            rightButton.gameObject.SetActive(pageIndex < blipCount - 1);
            
            if (instant)
            {
                grids[pageIndex].transform.parent.SetLocalX(0);
            }
            else
            {
                // The slide starts from the old currentPageIndex, which is updated only
                // afterwards.
                MenuController.SlideSubpage(parents[currentPageIndex], parents[pageIndex], currentPageIndex, pageIndex);
            }

            currentPageIndex = pageIndex;
        }

        public void NextPage()
        {
            SetPage(currentPageIndex + 1, false);
        }

        public void PrevPage()
        {
            SetPage(currentPageIndex - 1, false);
        }

        public void Clear()
        {
            foreach(var g in grids)
            {
                g.Clear();
            }
            foreach (var p in parents)
            {
                p.gameObject.SetActive(false);
            }
        }
    }
}

/*
 * Keeps a list of CardViews parented to this object and places them in a grid. Views are made from
 * dealt cards or from definitions with id -1. Add parents each view, gives it a sorting order
 * equal to its index and, when a callback is given, makes it a toggle in the shared group that
 * grows and highlights when selected. SetTargets works out local positions from the first view's
 * frame size plus spacing, Layout applies them and shows the grid, and Hide destroys all views.
 * Fly builds a DOTween sequence that slides and fades the cards in, and StackFatigue puts count
 * labels on fatigue cards.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace Mivitec
{
    public class CardViewGrid : MonoBehaviour
    {
        /// <summary>
        /// Used only once views.Count reaches minCardsForSecondRow; below that the grid is one row.
        /// </summary>
        [Min(1)]
        public int rowCount = 1;
        public List<CardView> views;
        public Vector2 spacing;
        public bool center;
        public ToggleGroupPlus toggleGroupPlus;
        public CardView playerCardPrefab;
        public CardView npcCardPrefab;
        public CanvasGroup canvasGroup;
        public int minCardsForSecondRow;
        public EffectVisualData vd;
        /// <summary>
        /// Index 0 counts plain fatigue cards and index 1 fatigue cards with an accord, as
        /// StackFatigue and the two properties below use them.
        /// </summary>
        public TextMeshPro[] fatigueCounts = new TextMeshPro[2];
        /// <summary>
        /// Filled by SetTargets with one local position per view, in the same order as views.
        /// </summary>
        public List<Vector3> targets = new List<Vector3>(20);

        private CardView GetPrefab(PlayerType pt) => pt == PlayerType.PC ? playerCardPrefab : npcCardPrefab;

        public int DynamicRowCount => views.Count >= minCardsForSecondRow ? rowCount : 1;

        /// <summary>
        /// Example: rowCount 2 and minCardsForSecondRow 6 with 7 views give 2 rows and ceil(7 / 2)
        /// = 4 columns; 5 views give 1 row of 5.
        /// </summary>
        public int ColCount => Mathf.CeilToInt((float) views.Count / DynamicRowCount);

        /// <summary>
        /// Needs at least one view. The first view's world frame size is divided by this grid's
        /// local scale, spacing is added, and y is negated so rows go downward. Example: a 2.5 by
        /// 3.5 frame at scale 0.5 with spacing (0.2, 0.3) gives (5.2, -7.3).
        /// </summary>
        public Vector2 ActualSpacing
        {
            get
            {
                var v = views[0].mainRenderer.bounds.size;
                v.x /= transform.localScale.x;
                v.y /= transform.localScale.y;

                var a = (Vector3) v + (Vector3) spacing;
                a.y *= -1;

                return a;
            }
        }

        #region Creaters

        public CardView CreateView(Card card, string layerName = "Really Overlay")
        {
            var view = Instantiate(GetPrefab(card.playerType)).Init(card);
            view.sortingGroup.sortingLayerName = layerName;
            return view;
        }

        public CardViewGrid AddRange(List<Card> cards, Action<CardView> onToggle)
        {
            foreach (var card in cards)
            {
                Add(CreateView(card), onToggle);
            }

            return this;
        }

        /// <summary>
        /// Id -1 marks these as cards shown from a definition rather than dealt.
        /// </summary>
        public CardViewGrid AddRange(List<CardDef> defs, PlayerType pt, Action<CardView> onToggle)
        {
            foreach (var def in defs)
            {
                Add(CreateView(new Card(-1, def, pt)), onToggle);
            }

            return this;
        }

        public CardViewGrid AddRange(List<PlayerCardDef> defs, Action<CardView> onToggle, string layerName = "Really Overlay")
        {
            foreach (var def in defs)
            {
                Add(CreateView(new Card(-1, def), layerName), onToggle);
            }

            return this;
        }

        #endregion Creaters

        #region Selection

        /// <summary>
        /// The button can't be pressed again while selected, and order 9999 draws the card above
        /// its neighbours. DOKill stops any running scale before it grows to 1.25 over 0.2 seconds.
        /// </summary>
        public Tweener Select(CardView view, bool highlight = true)
        {
            view.toggle.button.interactable = false;
            view.sortingGroup.sortingOrder = 9999;

            if (highlight)
            {
                view.highlight.SetHighlighted(true);
                Sound.Play_deck_building_card_select(view.gameObject);
            }

            view.transform.DOKill();
            return view.transform.DOScale(Vector3.one * 1.25f, 0.2f);
        }

        /// <summary>
        /// Undoes Select: the button works again, the index order returns, and the card scales back
        /// to 1.
        /// </summary>
        public Tweener Deselect(CardView view)
        {
            view.toggle.button.interactable = true;
            view.sortingGroup.sortingOrder = view.defaultSortingOrder;
            view.highlight.SetHighlighted(false);
            view.transform.DOKill();
            return view.transform.DOScale(Vector3.one, 0.2f);
        }

        #endregion Selection

        #region Add

        /// <summary>
        /// The sorting order is set before Togglize, because Togglize copies the current order into
        /// the toggle's sorting group. The first view gets order 0, the next 1, and so on.
        /// </summary>
        public void Add(CardView view, Action<CardView> onToggle)
        {
            view.transform.SetParent(transform, false);
            view.WithParentLayer();
            var order = views.Count;
            view.defaultSortingOrder = order;
            view.sortingGroup.sortingOrder = order;

            if (onToggle != null)
            {
                var toggle = view.Togglize();

                // Turning on selects the view and then calls onToggle; turning off only deselects
                // it.
                toggle.onValueChanged.AddListener(v =>
                {
                    if (v)
                    {
                        Select(view);
                        onToggle(view);
                    }
                    else
                    {
                        Deselect(view);
                    }
                });
                toggle.group = toggleGroupPlus;
            }

            views.Add(view);
        }

        #endregion

        #region Layout

        // postion = -((b - a) / 2)
        // which is the same as: -(a + b) / 2,
        // where `a` is the first prefered position (the default) and
        // `b` is the last prefered position

        public void SetTargets()
        {
            // Cleared before the empty check, so an empty grid leaves no old targets behind.
            targets.Clear();

            if (views.Count == 0) return;

            var cols = ColCount;
            // The rows the cards fill, which may be fewer than DynamicRowCount (5 cards in 4 rows
            // fill 3 rows of 2).
            var rows = Mathf.CeilToInt((float) views.Count / cols);
            var cellSize = (Vector3) ActualSpacing;

            var gridSize = new Vector3(cols, rows, 0);
            // Moves the grid's middle to the origin. Example: 3 columns, 2 rows and cell (5.2,
            // -7.3) give (-5.2, 3.65), so columns sit at -5.2, 0 and 5.2 and rows at 3.65 and
            // -3.65.
            var centerOffset = -Vector3.Scale(cellSize, gridSize) / 2 + cellSize / 2;
            var lastCenterOffset = centerOffset;

            // A last row that isn't full gets its own offset. Example: 7 views in 4 columns leave
            // 3, so that row is centred as if the grid were 3 wide.
            var leftOverCount = views.Count % cols;

            if (leftOverCount > 0)
            {
                gridSize.x = leftOverCount;
                lastCenterOffset = -Vector3.Scale(cellSize, gridSize) / 2 + cellSize / 2;
            }

            for (int i = 0; i < views.Count; i++)
            {
                var row = i / cols;
                var col = i % cols;
                var targetPosition = Vector3.Scale(new Vector3(col, row, 0), cellSize);

                if (center)
                {
                    // Only the last row uses lastCenterOffset; its y matches centerOffset because
                    // the row count is the same.
                    targetPosition += row == rows - 1 ? lastCenterOffset : centerOffset;
                }

                targets.Add(targetPosition);
            }
        }

        /// <summary>
        /// With updateTargets false, the targets left by an earlier SetTargets are used and must
        /// have an entry for each view.
        /// </summary>
        public void Layout(bool updateTargets = true)
        {
            if (views.Count == 0) return;
            if (updateTargets) SetTargets();

            for (int i = 0; i < views.Count; i++)
            {
                views[i].transform.localPosition = targets[i];
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// StackFatigue may have moved the count labels under a card, so they are moved back here
        /// and hidden before the views are destroyed along with their children.
        /// </summary>
        public void Hide()
        {
            foreach (var t in fatigueCounts)
            {
                t.transform.parent.SetParent(transform, false);
                t.transform.parent.gameObject.SetActive(false);
            }

            foreach (var view in views)
            {
                Destroy(view.gameObject);
            }

            views.Clear();
            gameObject.SetActive(false);
        }

        #endregion Layout

        // two play cards stack
        // accord fatigue cards stack
        public void StackFatigue(int fatigueCount, int fatigueShieldCount)
        {
            for (int i = 0; i < 2; i++)
            {
                // For i = 0 this picks fatigueCount and for i = 1 fatigueShieldCount. Example:
                // counts 3 and 0 set only the first label, to 3.
                var count = (1 - i) * fatigueCount + i * fatigueShieldCount;

                if (count > 0)
                {
                    // Finds the first view whose definition is fatigue and whose shield flag
                    // equals Utilities.Bool(i).
                    var fatigue = views.Find(v =>
                    {
                        var p = v.Card.GetPlayerCardDef();
                        return p.def.IsFatigue && p.shield == Utilities.Bool(i);
                    });

                    var text = fatigueCounts[i];

                    var parent = text.transform.parent;
                    parent.SetParent(fatigue.mainRenderer.transform, false);
                    parent.WithParentLayer();
                    parent.localPosition = new Vector3(1.15f, 1.8f, 0);
                    text.text = $"{count}";

                    // The text is set for any count above zero, but the label is shown only for
                    // two or more.
                    if (count > 1)
                    {
                        text.transform.parent.gameObject.SetActive(true);
                    }
                }
            }
        }

        public TextMeshPro FatigueCount => fatigueCounts[0];

        public TextMeshPro FatigueShieldCount => fatigueCounts[1];
        
        /// <summary>
        /// Appends to the caller's list without clearing it.
        /// </summary>
        public void GetFatigues(List<CardView> list)
        {
            foreach (var view in views)
            {
                var card = view.Card;

                if (card.def.IsFatigue)
                {
                    list.Add(view);
                }
            }
        }

        #region Fly Animation

        /// <summary>
        /// The color group starts at ColorHelpers.white0. The slide sound is inserted at i times
        /// prepareCardStagger plus offset. The card moves from x plus prepareCardFlyStartX to its
        /// current x while its group fades to full alpha.
        /// </summary>
        private void CardFly(Sequence sequence, CardView view, int i, float offset)
        {
            view.colorGroup.SetFromChildren();
            view.colorGroup.Color = ColorHelpers.white0;
            var x = view.transform.localPosition.x;

            sequence
                .InsertCallback(i * vd.prepareCardStagger + offset, () => Sound.Play_card_generic_slide(view.gameObject))
                .Join(view.transform.DOLocalMoveX(x + vd.prepareCardFlyStartX, vd.prepareCardFlyAndFadeDuration)
                    .From())
                .Join(view.colorGroup.DOFade(1, vd.prepareCardFlyAndFadeDuration));
        }

        public Sequence Fly()
        {
            int c = views.Count;

            var sequence = DOTween.Sequence();

            // In one row the views are taken from last to first, so the last view gets stagger
            // index 0.
            if (DynamicRowCount == 1)
            {
                for (int i = 0; i < c; i++)
                {
                    CardFly(sequence, views[c - 1 - i], i, 0);
                }
            }
            else
            {
                // Views sharing the first view's y form the first row; the lists are filled from
                // the last view backward, and the other rows restart their stagger from 0 plus
                // prepareCardRowStagger.
                var y = views[0].transform.localPosition.y;

                var filter = new List<CardView>();
                var others = new List<CardView>();

                for (int i = views.Count - 1; i >= 0; i--)
                {
                    var view = views[i];

                    if (Mathf.Approximately(view.transform.localPosition.y, y))
                    {
                        filter.Add(view);
                    }
                    else
                    {
                        others.Add(view);
                    }
                }

                for (int i = 0; i < filter.Count; i++)
                {
                    CardFly(sequence, filter[i], i, 0);
                }
                
                for (int i = 0; i < others.Count; i++)
                {
                    CardFly(sequence, others[i], i, vd.prepareCardRowStagger);
                }
            }

            return sequence;
        }

        #endregion
    }
}

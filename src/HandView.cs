using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Mivitec
{
    /// <summary>
    /// Fans its cards on an arc around a point radius below the transform and, while the cursor is
    /// over the hand, lifts the card under it and spreads the others away.
    /// </summary>
    public class HandView
        : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public struct CardTarget
        {
            public Vector3 position;
            public Vector3 rotation;
        }

        public float layoutDuration = 0.2f;
        [System.NonSerialized] public List<CardView> cards = new List<CardView>();
        private List<CardTarget> cardTargets = new List<CardTarget>();

        public float spreadFactor = 3f;
        public float cardHoverY;
        public float radius, angle;
        
        public Camera cam;
        public Collider2D hitbox;
        private bool entered;

        protected int wedgeIndex = -1;
        protected CardView hover;

        public float hitboxRadius2;

        // Enables or disables hand column.
        public bool Active
        {
            get { return hitbox.enabled; }
            set
            {
                // The assignment inside the condition enables or disables the hitbox; the radius
                // is recomputed only on a change to enabled.
                if (value != hitbox.enabled && (hitbox.enabled = value)
                    && Active)
                {
                    // Squared so Update can compare against sqrMagnitude without a square root; it
                    // is the distance from the nucleus up to the collider's top edge.
                    hitboxRadius2 = (hitbox.bounds.max.y - (transform.position.y - radius));
                    hitboxRadius2 *= hitboxRadius2;
                }
            }
        }

        /// <summary>
        /// Returns a shared list that the next call clears, so callers must not keep it.
        /// </summary>
        public List<CardTarget> GetTargets(int count)
        {
            cardTargets.Clear();

            // Centres the fan: with 3 cards and angle 10, offsets run from -10 to +10 degrees.
            float halfAngle = ((count - 1) * angle / 2);
            Vector3 startPos = Vector3.up * radius;

            // Targets are produced from the highest angle down, so index 0 is the card rotated
            // furthest counter-clockwise.
            for (int i = count - 1; i >= 0; i--)
            {
                Quaternion quat = Quaternion.AngleAxis(angle * i - halfAngle,
                    Vector3.forward);

                cardTargets.Add(new CardTarget()
                {
                    position = quat * startPos - startPos,
                    rotation = quat.eulerAngles
                });
            }

            return cardTargets;
        }

        /// <summary>
        /// addInput is not used here. The caller receives the layout sequence.
        /// </summary>
        public Sequence Add(CardView view, bool addInput = true)
        {
            view.transform.SetParent(transform, true);
            view.transform.localScale = Vector3.one;
            cards.Add(view);
            return Layout();
        }

        /// <summary>
        /// Does not relayout; call Layout afterwards to close the gap.
        /// </summary>
        public void Remove(CardView view)
        {
            cards.Remove(view);
        }

        public Sequence Layout()
        {
            var seq = DOTween.Sequence().SetTarget(this);

            if (cards.Count == 0)
            {
                // Empty hand; no animation necessary.
                return seq;
            }
            
            var targets = GetTargets(cards.Count);

            for (int i = 0; i < cards.Count; i++)
            {
                var view = cards[i];
                var target = targets[i];

                // Kills running tweens so a hover lift cannot fight the new default transform.
                view.transform.DOKill();

                view.SetDefaultTransform(target.position, target.rotation);
                // Sorting follows list order, so later cards draw on top.
                view.defaultSortingOrder = i;
                seq.Insert(0, ReturnToHand(view, layoutDuration));
            }

            return seq;
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            entered = true;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            entered = false;
            // Resetting to -1 makes the next entry count as a new segment even over the same card.
            wedgeIndex = -1;
            ReturnAll();
        }
        
        public Sequence ReturnToHand(CardView view, float time = 0.2f)
        {
            // Restores sorting before tweening so a lifted card drops back under its neighbours at
            // once.
            view.sortingGroup.sortingOrder = view.defaultSortingOrder;
            view.transform.DOKill();
            return DOTween.Sequence().SetTarget(view.transform)
                .Insert(0, view.transform.DOLocalMove(
                    view.DefaultPosition, time))
                .Insert(0, view.transform.DOLocalRotate(
                    view.DefaultRotation, time));
        }

        protected virtual void ReturnAll()
        {
            foreach (var card in cards)
            {
                ReturnToHand(card);
                card.HideTooltip();
            }

            hover = null;
        }

        protected virtual bool ShouldUpdate()
        {
            return entered && Active && cards.Count > 0 &&
                !InputHelpers.ShouldIgnoreInput();
        }

        protected void Update()
        {
            if (!ShouldUpdate())
            {
                return;
            }

            var pos = (Vector2)cam.ScreenToWorldPoint(Input.mousePosition);
            var nucleus = (Vector2)transform.position + Vector2.down * radius;

            // Check that the cursor is within the card hand's hitbox.
            // This is a circle with radius equal to the distance between
            // the card hand's nucleus and the upper edge of its BoxCollider2D.
            if ((pos - nucleus).sqrMagnitude > hitboxRadius2)
            {
                return;
            }

            // Compute which segment of the card hand's flower thingy this is.
            int n = cards.Count;
            // Scales atan2 so each wedge of width angle maps to one integer step.
            float div = 180f / angle;
            // Rotates the fan so its first edge lies on the +x axis, making index 0 the first
            // wedge.
            float rot = (angle * n / 2) - 90f;

            pos -= nucleus;
            pos = Quaternion.AngleAxis(rot, Vector3.forward) * pos;

            var dg = div * Mathf.Atan2(pos.y, pos.x) / Mathf.PI;
            int index = Mathf.FloorToInt(dg);

            // If this is a new segment, mark it and perform updates.
            if (index != wedgeIndex)
            {
                wedgeIndex = index;

                // Make sure the segment is valid (e.g. inside the hand's
                // flower thingy).
                if (index >= 0 && index < n)
                {
                    Tooltip.Hide();

                    // Card segments are listed in reverse order for some
                    // reason.
                    var card = cards[cards.Count - 1 - index];
                    hover = card;

                    // Check whether the card is being dragged.
                    if (!card.mainRenderer.enabled)
                    {
                        // If a card is being dragged, return all others to
                        // their default positions.
                        ReturnAll();
                        return;
                    }

                    foreach (var current in cards)
                    {
                        if (current == card)
                        {
                            // The current segment represents an actual card;
                            // make it pop up and show its tooltip.
                            card.transform.DOKill();
                            card.transform.DOLocalMove(
                                card.DefaultPosition.SetY(cardHoverY), 0.2f);
                            card.transform.DOLocalRotate(Vector3.zero, 0.2f)
                                .OnComplete(card.ShowTooltip);
                        }
                        else
                        {
                            float x = current.DefaultPosition.x -
                                card.DefaultPosition.x;
                            
                            // Skips a zero offset, which would divide by zero below.
                            if (x != 0)
                            {
                                // The current segment doesn't represent a card;
                                // spread out surrounding cards.
                            
                                current.transform.DOKill();
                                // The push falls off as 1/x and keeps the sign of x, so near
                                // neighbours move most and cards on each side move outward.
                                current.transform.DOLocalMove(
                                    current.DefaultPosition + Vector3.right *
                                    spreadFactor / x, 0.2f);
                                current.transform.DOLocalRotate(
                                    current.DefaultRotation, 0.2f);
                            }
                        }
                    }
                }
                else
                {
                    // This prevents crashes in case the player's cursor is in
                    // what would be the blank space between two adjacent cards.
                    ReturnAll();
                }
            }
        }
    }
}

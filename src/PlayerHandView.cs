/*
 * Lets the player drag a card from the hand into the game's card sequence. Pointer down takes the
 * hovered card, and begin drag detaches it and gathers candidate insertion indices. Each drag
 * frame finds the nearest candidate slot and, within connectDistance, shows lasers, wedge
 * outlines, shield and effect previews. End drag either completes the task returned by
 * GetCardAsync with the card and index, or lays the hand out again. The selection, connectIndex,
 * lasers and effectPreviewViews fields carry state between these handlers, and LateUpdate feeds
 * drag speed to the sound RTPC.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UniRx.Async;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Mivitec
{
    public class PlayerHandView : HandView, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// World distance, compared with Vector2.Distance and so ignoring z, between the held card
        /// and the nearest candidate slot below which the card connects.
        /// </summary>
        public float connectDistance = 5f;

        public GameController gameController;
        Game game;
        /// <summary>
        /// True when the last OnDrag frame was within connectDistance; OnEndDrag uses it to choose
        /// between dropping the card into the sequence and returning it to the hand.
        /// </summary>
        bool lasers;
        public Laser leftLaser;
        public Laser rightLaser;
        public Color laserMatchColor;
        public Color laserMismatchColor;

        public HandView npcHandView;
        public SpriteRenderer npcObserveIcon;
        public EffectVisualData vd;
        /// <summary>
        /// -1 means not connected; otherwise it is the sequence insertion index currently
        /// previewed. OnDrag rebuilds previews only when this changes.
        /// </summary>
        int connectIndex = -1;
        /// <summary>
        /// Set from hover on pointer down and cleared by a click without a drag or at drag end;
        /// while non-null, ShouldUpdate and ReturnAll leave the hand alone.
        /// </summary>
        [NonSerialized] public CardView selection;
        /// <summary>
        /// Cards tinted, moved or shaken by the current effect preview, kept so they can be
        /// restored or, for ViewHand, animated by FinishObserveEffect.
        /// </summary>
        List<CardView> effectPreviewViews = new List<CardView>();
        List<CardView> views = new List<CardView>();
        /// <summary>
        /// Candidate insertion indices for the current drag. The first entry is always
        /// game.sequence.Next(); Insert cards add interior positions.
        /// </summary>
        List<int> indices = new List<int>();

        /// <summary>
        /// Completed with the dropped card and index in OnEndDrag, or cancelled through the token
        /// given to GetCardAsync.
        /// </summary>
        public UniTaskCompletionSource<(Card card, int index)> tcs;
        CancellationTokenRegistration registration;

        public AK.Wwise.Event dragEventPlay;
        public AK.Wwise.Event dragEventStop;
        public AK.Wwise.Event laserEventPlay;
        public AK.Wwise.Event laserEventStop;

        [NonSerialized] public bool dragging;
        /// <summary>
        /// World position of the held card on the previous frame, used by LateUpdate to measure
        /// movement.
        /// </summary>
        Vector3 p0;
        float npcObserveIconDefaultY;
        Vector3 npcObserveIconDefaultScale;
        int dragSiblingIndex;


        /// <summary>
        /// Loops forever (-1), so it stops only when the renderer transform's tweens are killed, as
        /// the unpreview path does.
        /// </summary>
        static Tweener Shake(CardView view)
        {
            return view.mainRenderer.transform.DOShakePosition(1f, 0.05f, 20, 90f, false, false).SetLoops(-1).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Must run before any drag, since OnBeginDrag reads game. The icon's default Y and scale
        /// are cached so later animations can put it back.
        /// </summary>
        public void Init(Game game)
        {
            this.game = game;
            npcObserveIconDefaultY = npcObserveIcon.transform.localPosition.y;
            npcObserveIconDefaultScale = npcObserveIcon.transform.localScale;
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            if (selection == null)
            {
                Update();
            }
        }

        /// <summary>
        /// Moves the hovered card into selection and clears hover, so hover handling no longer
        /// treats the held card as hovered.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (hover == null)
            {
                return;
            }
            selection = hover;
            hover = null;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A press and release without a drag releases the card here; after a drag, OnEndDrag
            // does the clearing instead.
            if (eventData.dragging == false)
            {
                selection = null;
                wedgeIndex = -1;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (selection == null)
            {
                return;
            }

            var s = selection;
            gameController.advanceTextButton.gameObject.SetActive(true);
            var t = s.transform;
            // Completes running tweens on the card, so it sits at its final layout position before
            // p0 and the drag start are taken.
            t.DOKill(true);
            // Read before unparenting, so it is the card's index in the hand and is reapplied
            // after it rejoins the hand in OnEndDrag.
            dragSiblingIndex = t.GetSiblingIndex();
            // SetParent keeps the world position by default, so the card stays where it was and
            // then moves freely in world space.
            t.SetParent(null);
            dragging = true;
            p0 = t.position;

            dragEventPlay.Post(s.gameObject);
            Sound.RTPC_card_movespeed(0);
            Tooltip.Hide();
            // The tooltip is hidden and disabled for the whole drag and re-enabled at the start of
            // OnEndDrag.
            Tooltip.Disable();

            int j = game.sequence.Next();
            indices.Clear();
            indices.Add(j);
            // An Insert card can also go between two neighbours it links in both directions. For
            // example, with sequence [A, B, C], if A matches the card and the card matches B,
            // index 1 is added.
            if (s.Card.effect == EffectType.Insert)
            {
                for (int i = 0; i < game.sequence.Count - 1; i++)
                {
                    var a = game.sequence[i];
                    var b = game.sequence[i + 1];
                    if (a.MatchesNext(s.Card))
                    {
                        if (s.Card.MatchesNext(b))
                        {
                            indices.Add(i + 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each frame picks the nearest candidate index and, when the connection target changes,
        /// rebuilds every preview for it.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (selection == null)
            {
                return;
            }
            var s = selection;
            s.transform.Translate(eventData.GetWorldDelta());
            float score = float.MaxValue;
            Vector3 cpos = s.transform.position;
            int j = 0;

            // Index i is compared through slot i - 1, the card that would sit left of the inserted
            // card. Squared distances are enough to find the minimum.
            foreach (int i in indices)
            {
                var v = gameController.GetSlot(i - 1);
                float distance = (cpos - v.position).sqrMagnitude;
                if (distance < score)
                {
                    j = i;
                    score = distance;
                }
            }
            var t = gameController.GetSlot(j- 1);
            // The connection test uses the real distance to the chosen slot, not the squared score
            // above.
            bool l = Vector2.Distance(s.transform.position, t.position) < connectDistance;
            
            // a0 is the would-be left neighbour. b is the card at j, or the one at j + 1 when
            // there is none at j.
            var a0 = game.sequence.GetChecked(j - 1);
            var a1 = game.sequence.GetChecked(j);
            var b = a1.IsSome ? a1 : game.sequence.GetChecked(j + 1);
            
            var view = gameController.GetCardView(a0);
            var card = s.Card;
            // Evaluated with the candidate index before j may be turned into -1 below.
            bool matches = game.WillMatch(card, j);
            
            lasers = l;
            // Out of range becomes -1, so the comparison below notices both leaving a slot and
            // switching between slots.
            j = lasers ? j : -1;

            if (j == connectIndex)
            {
                return;
            }

            // The laser sound starts only on disconnected to connected and stops only on the
            // reverse; moving from one slot straight to another posts neither.
            if (connectIndex < 0 && j >= 0)
            {
                laserEventPlay.Post(s.gameObject);
            }
            else if (connectIndex >= 0 && j == -1)
            {
                laserEventStop.Post(s.gameObject);
            }

            // Clears wedge outlines and shield previews on every sequence card before the new
            // target's previews are drawn.
            foreach (var a in game.sequence)
            {
                var cv = gameController.GetCardView(a);
                cv.HideWedgeOutlines();

                if (!a.Shield)
                {
                    cv.shieldView.Out();
                }
                else if (cv.shieldView.State == ShieldState.PreviewBreak)
                {
                    cv.shieldView.UnpreviewBreak();
                }
            }

            if (j >= 0)
            {
                // The card is shown as it would become next to a0, and only when that preview has
                // a different id.
                var preview = Game.GetPreview(s.Card, a0);
                if (preview.id != s.Card.id)
                {
                    s.Preview(preview);
                }

                // Both the sound state and the left laser colour depend on whether a0 links into
                // the previewed card.
                Sound.SetLaserState(a0.MatchesNext(preview));

                var color = a0.MatchesNext(preview) ? laserMatchColor : laserMismatchColor;
                leftLaser.Color = color;
                leftLaser.Show(view, s);
                s.ShowLeftWedgeOutline(color);
                view.ShowRightWedgeOuline(color);
                
                // The right laser is drawn only when a card follows; otherwise a right laser still
                // showing from the previous slot is hidden.
                if (b.IsSome)
                {
                    var color2 = preview.MatchesNext(b) ? laserMatchColor : laserMismatchColor;
                    rightLaser.Color = color2;
                    
                    var view1 = gameController.GetCardView(b);
                    rightLaser.Show(s, view1);
                    s.ShowRightWedgeOuline(color2);
                    view1.ShowLeftWedgeOutline(color2);
                }
                else if (rightLaser.gameObject.activeSelf)
                {
                    rightLaser.Hide();
                    s.HideRightWedgeOutline();
                }

                var cardPile = new List<Card>(game.sequence);
                var previewTop = Game.GetPreview(card, game.sequence[j - 1]);
                cardPile.Insert(j, previewTop);

                // A shield preview goes on the held card when the returned index is j, and on the
                // following card b when it is j + 1. Otherwise the held card's shield view is put
                // out unless the card already has a shield.
                int createShieldIndex = game.GetCreateShieldIndex(previewTop, j);
                if (createShieldIndex == j)
                {
                    s.shieldView.Preview();
                }
                else
                {
                    var c = s.Card;
                    if (!c.Shield)
                    {
                        s.shieldView.Out();
                    }
                    if (createShieldIndex == j + 1)
                    {
                        gameController.GetCardView(b).shieldView.Preview();
                    }
                }

                // A Collapse card that won't match tints every sequence card from the collapse
                // index to the end. SetSpeedBased makes the 3 a rate rather than a duration.
                if (!matches && s.Card.effect == EffectType.Collapse)
                {
                    int collapseIndex = game.GetCollapseIndex(s.Card, out bool occurred);
                    if (occurred)
                    {
                        effectPreviewViews.Clear();
                        for (int i = collapseIndex; i < game.sequence.Count; i++)
                        {
                            var q = gameController.GetCardView(game.sequence[i]);
                            effectPreviewViews.Add(q);
                            q.colorGroup.DOKill();
                            q.colorGroup.DOColor(vd.backtrackTintColor, 3f).SetSpeedBased();
                        }
                    }
                }
                else if (s.Card.effect == EffectType.Redraw)
                {
                    effectPreviewViews.Clear();
                    foreach (var q in cards)
                    {
                        if (q == s)
                            continue;
                        effectPreviewViews.Add(q);
                        q.colorGroup.DOKill();
                        q.colorGroup.DOColor(vd.reconsiderTintColor, 3f).SetSpeedBased();
                        Shake(q);
                    }
                }
                else if (s.Card.effect == EffectType.ViewHand)
                {
                    effectPreviewViews.Clear();
                    foreach (var q in npcHandView.cards)
                    {
                        if (q.Card.revealed)
                            continue;
                        q.colorGroup.DOColor(vd.observeCardTintColor, vd.observeCardTintDuration);
                        var delayRange = vd.observeCardMoveDelayRange;
                        var delay = UnityEngine.Random.Range(delayRange.x, delayRange.y);
                        q.mainRenderer.transform.DOLocalMoveY(vd.observeCardMoveDistanceY, vd.observeCardMoveDuration, false)
                            .SetDelay(delay);
                        Shake(q)
                            .SetDelay(delay + vd.observeCardMoveDuration);
                        effectPreviewViews.Add(q);
                    }

                    npcObserveIcon.DOKill();
                    npcObserveIcon.transform.DOKill();
                    npcObserveIcon.gameObject.SetActive(true);
                    npcObserveIcon.SetAlpha(0f);
                    npcObserveIcon.DOFade(1f, vd.observeIconFadePeriod)
                        .SetEase(Easing.sin)
                        .SetLoops(-1);
                    npcObserveIcon.transform.DOLocalMoveY(npcObserveIconDefaultY + vd.observeIconHalfMoveDistanceY, vd.observeIconMovePeriod, false)
                        .SetEase(Easing.sinFull)
                        .SetLoops(-1);
                }
            }
            else
            {
                // Leaving all slots undoes the previews: lasers, outlines, shield, observe icon,
                // and effect views tinted back to white at zero local offset.
                s.Unpreview();
                
                if (leftLaser.gameObject.activeSelf)
                {
                    leftLaser.Hide();
                }
                if (rightLaser.gameObject.activeSelf)
                {
                    rightLaser.Hide();
                }
                var c = s.Card;
                if (!c.Shield)
                {
                    s.shieldView.Out();
                }
                s.HideWedgeOutlines();

                if (s.Card.effect == EffectType.ViewHand)
                {
                    npcObserveIcon.DOKill();
                    npcObserveIcon.DOFade(0f, 0.2f);
                    npcObserveIcon.transform.DOKill();
                    npcObserveIcon.transform.DOLocalMoveY(npcObserveIconDefaultY,  0.2f, false).OnComplete(() =>
                        {
                            // The callback runs 0.2 s later, so it checks the icon still exists
                            // before deactivating it.
                            if (npcObserveIcon != null && npcObserveIcon.gameObject != null)
                            {
                                npcObserveIcon.gameObject.SetActive(false);
                            }
                        }
                    );
                }

                foreach (var q in effectPreviewViews)
                {
                    q.colorGroup.DOKill();
                    q.colorGroup.DOColor(Color.white, 0.2f);
                    q.mainRenderer.transform.DOKill();
                    q.mainRenderer.transform.DOLocalMove(Vector3.zero, 0.2f, false);
                }
                effectPreviewViews.Clear();
            }

            connectIndex = j;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (selection == null)
            {
                return;
            }

            Tooltip.Enable();

            var s = selection;
            gameController.advanceTextButton.gameObject.SetActive(false);
            // Reparented with its world position kept, then put back at its original sibling
            // index.
            s.transform.SetParent(this.transform, true);
            s.transform.SetSiblingIndex(dragSiblingIndex);
            dragEventStop.Post(s.gameObject);
            dragging = false;
            p0 = Vector3.zero;
            Sound.RTPC_card_movespeed(0);

            // lasers is set before OnDrag's early return, so when it is true connectIndex holds
            // the index of the last connected slot.
            if (lasers)
            {
                laserEventStop.Post(s.gameObject);
                // For ViewHand, effectPreviewViews is kept for FinishObserveEffect, and only the
                // icon fades and scales out.
                if (s.Card.effect == EffectType.ViewHand)
                {
                    npcObserveIcon.DOKill();
                    npcObserveIcon.transform.DOKill();
                    npcObserveIcon.SetAlpha(1f);
                    npcObserveIcon.DOFade(0f, vd.observeIconFadeAndScaleOutDuration);
                    npcObserveIcon.transform.DOScale(vd.observeIconScaleOutScale, vd.observeIconFadeAndScaleOutDuration);
                }
                else
                {
                    effectPreviewViews.Clear();
                }
                // A drop made when no task was requested still succeeds, but no caller receives
                // the card.
                tcs?.TrySetResult((s.Card, connectIndex));
                // Removes the cancellation callback once the result has been set.
                registration.Dispose();
            }
            else
            {
                effectPreviewViews.Clear();
                // The card was released away from every slot, so the hand is laid out again with
                // the card back in it.
                Layout();
            }

            selection = null;
            connectIndex = -1;
        }

        /// <summary>
        /// Resets the observe icon to its cached pose, hidden, then plays one sequence over the
        /// observed cards and clears the list after it completes.
        /// </summary>
        public async UniTask FinishObserveEffect()
        {
            npcObserveIcon.DOKill();
            npcObserveIcon.transform.DOKill();
            npcObserveIcon.transform.SetLocalY(npcObserveIconDefaultY);
            npcObserveIcon.transform.localScale = npcObserveIconDefaultScale;
            npcObserveIcon.gameObject.SetActive(false);
            
            var s = DOTween.Sequence();
            for (int i = 0; i < effectPreviewViews.Count; i++)
            {
                var v = effectPreviewViews[i];
                v.colorGroup.DOKill();
                v.colorGroup.DOColor(Color.white, 3f).SetSpeedBased();

                var t = v.mainRenderer.transform;
                t.DOKill();

                // t1 is this card's rotation end time, and the front face is revealed at a
                // fraction of it. For example, with stagger 0.1, duration 0.5 and fraction 0.5,
                // card 2 gives t1 = 0.7 and a reveal at 0.35.
                float t1 = i * vd.observeCardRotateStagger + vd.observeCardRotateDuration;
                float fadeToFrontTime = t1 * vd.observeCardFadeToFrontPercentage;

                s.Insert(i * vd.observeCardRotateStagger, t.DOLocalRotate(Vector3.forward * 360f, vd.observeCardRotateDuration, RotateMode.FastBeyond360))
                    .InsertCallback(fadeToFrontTime, () =>
                    {
                        v.ShowBack(false);
                        v.back.gameObject.SetActive(true);
                    })
                    .Join(v.back.DOFade(0f, 0.2f))
                    .InsertCallback(fadeToFrontTime + 0.2f, () =>
                    {
                        v.back.gameObject.SetActive(false);
                    });
            }

            // End of the last card's rotation; with 3 cards and the numbers above, 2 × 0.1 + 0.5 =
            // 0.7. Each card starts returning to rest after that plus its own random delay.
            float t2 = (effectPreviewViews.Count - 1) * vd.observeCardRotateStagger + vd.observeCardRotateDuration;

            foreach (var v in effectPreviewViews)
            {
                var range = vd.observeCardMoveDelayRange;
                var delay = UnityEngine.Random.Range(range.x, range.y);
                s.Insert(t2 + delay, v.mainRenderer.transform.DOLocalMove(Vector3.zero, vd.observeCardMoveDuration, false));
            }

            await s.Async();
            
            // Sets each card exactly to rest position and rotation once the sequence has finished.
            foreach (var v in effectPreviewViews)
            {
                v.mainRenderer.transform.localPosition = Vector3.zero;
                v.mainRenderer.transform.localRotation = Quaternion.identity;
            }
            
            effectPreviewViews.Clear();
        }

        /// <summary>
        /// Skipped while a card is held, so the base class doesn't move the card being dragged.
        /// </summary>
        protected override void ReturnAll()
        {
            if (selection != null)
            {
                return;
            }
            base.ReturnAll();
        }

        /// <summary>
        /// Each call replaces tcs and registration. Cancelling the token cancels the task, and
        /// otherwise a drop in OnEndDrag resolves it.
        /// </summary>
        public UniTask<(Card card, int i)> GetCardAsync(CancellationToken ct)
        {
            tcs = new UniTaskCompletionSource<(Card card, int i)>();
            registration = ct.RegisterWithoutCaptureExecutionContext(() =>
            {
                tcs.TrySetCanceled();
                registration.Dispose();
            });
            return tcs.Task;
        }

        /// <summary>
        /// Hand layout updates pause while a card is selected.
        /// </summary>
        protected override bool ShouldUpdate()
        {
            return base.ShouldUpdate() && selection == null;
        }

        void LateUpdate()
        {
            if (!(selection == null || !dragging))
            {
                var pos = selection.transform.position;
                // Distance moved this frame times deltaTime, then scaled by 1000. For example, 0.1
                // units at deltaTime 0.016 gives 0.0016, sent as 1.6.
                float speed = (pos - p0).magnitude * Time.deltaTime;
                p0 = pos;
                Sound.RTPC_card_movespeed(speed * 1000f);
            }
        }
    }
}

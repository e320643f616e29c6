/*
 * Drives a score timeline: two rows of small check and strike icons, plus larger bark boxes
 * stamped in at an arrow as results arrive. Init trims both rows and parks the timeline offscreen
 * with the line doubled; AnimateIn slides it back and shrinks the line. AnimateCheck or
 * AnimateStrike consumes the last icon of its row and spawns a bark box, AnimateArrowOver moves
 * the arrow to the next slot between t0 and t1, and SetBarkText attaches a click handler to the
 * newest box. UpdateLastVFX pulses a row's final icon. LayoutOutro builds a static layout from a
 * result list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Mivitec
{
    public class BoxTimeline : MonoBehaviour
    {
        public List<BoxIcon> checkboxes;
        public List<BoxIcon> strikeboxes;

        /// <summary>
        /// Bark boxes spawned so far, in creation order; the count picks the next arrow slot and
        /// SetInputActive updates each one.
        /// </summary>
        private List<BarkBox> activeBoxes = new List<BarkBox>();

        public BarkBox checkboxPrefab;
        public BarkBox strikeboxPrefab;

        public Transform t0;
        public Transform t1;

        public Transform apparatus;
        public Transform iconGroup;
        public Transform outroBoxParent;

        public SpriteRenderer line;

        public ParticleSystem smallBoxOutParticles;
        public ParticleSystem barkBoxInParticles;
        public ParticleSystem arrowSparkParticles;

        public Transform arrow;

        const int kMaxBoxes = 4;
        const float kLineHalfWidth = 7.78f;

        public float boxSpacing = 0.75f;
        public float outroBoxSpacing = 2;
        public float boxArrowOffset = -0.2f;

        public Transform mask;
        public Transform iconsParent;
        public BoxCollider2D tooltipCollider;
        private float localIconsStartX;
        private int maxIconStart; // used to off-set the icon parent when a new bark box is added
        private int maxBoxes;

        private bool inputActive = true;

        public void Init(int checkCount, int strikeCount)
        {
            // Slot count for the arrow path: 3 checks and 2 strikes give 4, so
            // GetNextBarkBoxPosition places slots at 0, 1/3, 2/3 and 1 of the way from t0 to t1.
            maxBoxes = checkCount + strikeCount - 1;
            maxIconStart = Mathf.Max(checkCount, strikeCount);

            // Remove unused checkboxes
            for (int i = checkboxes.Count - 1; i >= checkCount; i--)
            {
                // Walking down from the end keeps RemoveAt from shifting an index still to visit;
                // nothing is removed when the row already has checkCount or fewer icons.
                Destroy(checkboxes[i].gameObject);
                checkboxes.RemoveAt(i);
            }

            for (int i = strikeboxes.Count - 1; i >= strikeCount; i--)
            {
                Destroy(strikeboxes[i].gameObject);
                strikeboxes.RemoveAt(i);
            }

            // With 3 checks and 2 strikes the longer row is 1 short of kMaxBoxes, so the icon
            // group moves left by 1 × boxSpacing = 0.75.
            var totalBoxesOff = kMaxBoxes - Mathf.Max(checkboxes.Count, strikeboxes.Count);

            // Offset icon train
            iconGroup.Translate(-totalBoxesOff * boxSpacing, 0, 0, Space.World);

            // Baseline for AnimateArrowOver, which slides iconsParent left of this x as the rows
            // shrink.
            localIconsStartX = iconsParent.localPosition.x;

            // Offset boxes train. Translate by a half width.
            apparatus.Translate(-line.size.x, 0, 0, Space.Self);

            // Offset line size.
            line.size = new Vector2(line.size.x * 2, line.size.y);

            // Move transform to its start position.
            // Will animate back via it's local position
            transform.Translate(-43, 0, 0, Space.Self);

            foreach (var boxIcon in checkboxes)
            {
                // AnimateSmallBoxes with direction 1 fades these back in.
                boxIcon.spriteRenderer.SetAlpha(0);
            }

            foreach (var boxIcon in strikeboxes)
            {
                boxIcon.spriteRenderer.SetAlpha(0);
            }
        }

        public Sequence AnimateIn()
        {
            // Used both as the pause before the icon fade and as the stagger between icons.
            const float kShift = 0.083f;

            float targetLineSize = line.size.x * 0.5f;

            Sound.Play_UI_sequence_start_score_slide_in(gameObject);
            // Slide runs 0–0.9 s and the line and apparatus restore over 0.417–1.0 s; after a
            // 0.083 s pause each row fades in from its last icon, 0.083 s apart, and UpdateLastVFX
            // then starts any needed pulses.
            var sequence = DOTween.Sequence()
                .Append(
                    transform.DOLocalMoveX(0, 0.9f).SetEase(Ease.OutQuint)
                )
                .Insert(0.417f,
                    line.DOSize(new Vector2(targetLineSize, line.size.y), 0.583f).SetEase(Ease.OutExpo)
                )
                .Join(
                    apparatus.DOLocalMoveX(targetLineSize, 0.583f).SetEase(Ease.OutExpo).SetRelative(true)
                )
                ;

            sequence.AppendInterval(kShift)
                .Append(
                    AnimateSmallBoxes(1, kShift, true)
                )
                .AppendCallback(UpdateLastVFX);

            return sequence;
        }

        public Sequence AnimateSmallBoxes(int direction, float stagger, bool sfx = false)
        {
            // Direction 1 gives alpha 1 and translate 0: checks jump up 0.5, strikes down 0.5,
            // then both ease to local y 0 while fading in. Direction −1 gives alpha 0 and
            // translate −1: no jump, checks move to local y 0.5 and strikes to −0.5 while fading
            // out.
            var alpha = ((direction + 1f) / 2);
            var translate = alpha - 1f;

            // Only the longer row, or the check row on a tie, plays boops, so each stagger step
            // sounds once.
            bool checkboxFirst = checkboxes.Count >= strikeboxes.Count;

            var length = checkboxes.Count - 1;
            Sequence sequence = DOTween.Sequence();
            for (var i = length; i >= 0; i--)
            {
                var box = checkboxes[i];
                // The jump happens while the sequence is built, not when it plays.
                box.transform.Translate(0, 0.5f * alpha, 0, Space.Self);

                // The last icon gets index 0 and offset 0; with stagger 0.083 the third from last
                // starts at 0.166. Each iteration has its own index for the boop callback to use.
                var index = length - i;
                float offset = index * stagger;
                sequence
                    .Insert(offset,
                        box.transform.DOLocalMoveY(-0.5f * translate, 0.375f)
                    )
                    .Join(
                        box.spriteRenderer.DOFade(alpha, 0.375f)
                    );

                if (sfx & checkboxFirst)
                    sequence.InsertCallback(offset, () => { Sound.PlayBoop(index, gameObject); });

                // Join attaches to this icon's move tween, so a pulsing icon's ring fades along
                // with it.
                if (box.IsPulsing)
                    sequence.Join(
                        box.lastVfx.DOFade(alpha, 0.375f)
                    );
            }

            length = strikeboxes.Count - 1;
            for (var i = length; i >= 0; i--)
            {
                var box = strikeboxes[i];
                box.transform.Translate(0, -0.5f * alpha, 0, Space.Self);

                var index = length - i;
                float offset = index * stagger;
                sequence
                    .Insert(offset,
                        box.transform.DOLocalMoveY(0.5f * translate, 0.375f)
                    )
                    .Join(
                        box.spriteRenderer.DOFade(alpha, 0.375f)
                    );

                if (sfx && !checkboxFirst)
                    sequence.InsertCallback(offset, () => { Sound.PlayBoop(index, gameObject); });

                if (box.IsPulsing)
                    sequence.Join(
                        box.lastVfx.DOFade(alpha, 0.375f)
                    );
            }

            return sequence;
        }

        #region Animate Result

        public Sequence AnimateCheck()
        {
            return AnimateBox(checkboxes, checkboxPrefab);
        }

        public Sequence AnimateStrike()
        {
            return AnimateBox(strikeboxes, strikeboxPrefab);
        }

        public Sequence AnimateBox(List<BoxIcon> icons, BarkBox prefab)
        {
            const float kColorIn = 0.75f;
            const float kScaleUp = 0.75f;

            // The row must not be empty; removing the icon right away means UpdateLastVFX at the
            // end sees the shortened row.
            var iconIndex = icons.Count - 1;

            var box = icons[iconIndex];
            icons.RemoveAt(iconIndex);

            smallBoxOutParticles.transform.position = box.transform.position;

            // Icon timeline: brighten and scale to 1.3 over 0.75 s from 0, a 0.25 s hold, a snap
            // to 1.75 at 1.0 s, then shrink to 0 by 1.25 s.
            Sequence iconSequence = DOTween.Sequence()
                .AppendCallback(() =>
                {
                    smallBoxOutParticles.Play();
                    Sound.Play_UI_sequence_end_stamp_buildUp(gameObject);
                })
                .Join(
                    box.DOBrighten(kColorIn).SetEase(Ease.Linear)
                )
                .Join(
                    box.transform.DOScale(1.3f, kScaleUp).SetEase(Ease.Linear)
                )
                .AppendInterval(kColorIn - 0.5f)
                .AppendCallback(() => { box.transform.localScale = new Vector3(1.75f, 1.75f, 1); })
                .Append(
                    box.transform.DOScale(0, 0.25f).SetEase(Ease.InQuad)
                );

            // The bark box appears at once beside the arrow, invisible at scale 1.5, with the
            // current input state; adding it to activeBoxes now makes AnimateArrowOver pick the
            // following slot.
            var barkBox = Instantiate(prefab, transform);
            barkBox.transform.position = arrow.position + (Vector3.right * boxArrowOffset);
            barkBox.transform.localScale = new Vector3(1.5f, 1.5f, 1);
            barkBox.button.alphaGroup.Alpha = 0;
            barkBox.button.interactable = inputActive;

            activeBoxes.Add(barkBox);

            barkBoxInParticles.transform.position = barkBox.transform.position;

            const float kFadeInOffset = 0.62f;
            const float kColorInOffset = 0.125f;

            var mat0 = barkBox.spriteRenderer.sharedMaterial;
            // This is the icon's own material copy, put on its renderer by DOBrighten while
            // building, so that call must come before this read. The bark box wears it briefly
            // while its tint fades to ColorHelpers.white0, then gets its own material back.
            var mat = box.spriteRenderer.sharedMaterial;
            barkBox.spriteRenderer.sharedMaterial = mat;
            // Compares prefab identity, so any prefab other than checkboxPrefab plays the negative
            // sound.
            bool positive = prefab == checkboxPrefab;
            // After the icon's 1.25 s, the bark box fades in over 0.5 s and scales to 1 by 0.625
            // s; particles and a sound fire at 0.62 s, then its material is restored and the icon
            // destroyed, and UpdateLastVFX runs last.
            return iconSequence.Append(
                    DOTween.Sequence()
                        .Append(
                            barkBox.button.alphaGroup.DOFade(1, kFadeInOffset - 0.12f).SetEase(Ease.InExpo)
                        )
                        .Append(
                            barkBox.transform.DOScale(1, 0.125f).SetEase(Ease.InQuad)
                        )
                        .Join(
                            mat.DOColor(ColorHelpers.white0, "_LerpColor", kColorInOffset).SetEase(Ease.InQuad)
                        )
                        .InsertCallback(kFadeInOffset, () =>
                        {
                            barkBoxInParticles.Play();
                            if (positive)
                                Sound.Play_UI_sequence_end_stamp_pop_positive(gameObject);
                            else
                                Sound.Play_UI_sequence_end_stamp_pop_negative(gameObject);
                        })
                        .AppendCallback(() =>
                        {
                            barkBox.spriteRenderer.sharedMaterial = mat0;
                            Destroy(box.gameObject);
                        })
                )
                .AppendCallback(UpdateLastVFX);
        }

        public Sequence AnimateArrowOver()
        {
            // The mask starts kLineHalfWidth behind apparatus and both move with the same timing
            // and ease, so the gap holds during the slide.
            mask.gameObject.SetActive(true);

            Vector3 maskDestination = apparatus.transform.position;
            maskDestination.x -= kLineHalfWidth;
            mask.transform.position = maskDestination;

            var maxBoxCount = Mathf.Max(checkboxes.Count, strikeboxes.Count);
            // maxIconStart 4 with rows now at 3 and 2 gives 0.75, so iconsParent ends 0.75 left of
            // its start.
            float targetIconTranslate = (maxIconStart - maxBoxCount) * boxSpacing;

            // activeBoxes.Count, which AnimateBox raises immediately, picks the slot; its x
            // becomes apparatus's local target.
            Vector3 position = GetNextBarkBoxPosition(activeBoxes.Count);
            // All three moves last 0.625 s; the sparks stop at 0.63 s, just after.
            return DOTween.Sequence()
                .AppendCallback(() =>
                {
                    arrowSparkParticles.Play();
                    Sound.Play_UI_sequence_end_progress_slide(gameObject);
                })
                .Join(
                    apparatus.transform.DOLocalMoveX(position.x, 0.625f).SetEase(Ease.OutQuint)
                )
                .Join(
                    mask.transform.DOLocalMoveX(position.x - kLineHalfWidth, 0.625f).SetEase(Ease.OutQuint)
                )
                .Join(
                    iconsParent.DOLocalMoveX(localIconsStartX - targetIconTranslate, 0.625f).SetEase(Ease.OutQuint)
                )
                .InsertCallback(0.63f, arrowSparkParticles.Stop)
                ;
        }

        private Vector3 GetNextBarkBoxPosition(int index)
        {
            Vector3 p0 = t0.position;
            Vector3 p1 = t1.position;

            // One slot sits midway, which also avoids dividing by zero when maxBoxes is 1.
            if (maxBoxes == 1)
                return Vector3.Lerp(p0, p1, 0.5f);

            // maxBoxes 4 and index 2 give 2/3 of the way from t0 to t1; an index at or past
            // maxBoxes − 1 lands on t1, since Vector3.Lerp clamps.
            return Vector3.Lerp(p0, p1, index / (float)(maxBoxes - 1));
        }

        public void SetInputActive(bool active)
        {
            // Stored so boxes spawned later in AnimateBox start with the same interactable state.
            inputActive = active;
            foreach (var box in activeBoxes)
            {
                box.button.interactable = active;
            }
        }

        public void SetBarkText(List<BarkLine> lines, Func<List<BarkLine>, UniTask> onClick)
        {
            // Targets the newest bark box, so activeBoxes must not be empty; each call adds one
            // more listener.
            var lastBox = activeBoxes[activeBoxes.Count - 1];
            // The copy keeps later changes to the caller's list out of what the click passes on.
            lines = new List<BarkLine>(lines);
            lastBox.button.onClick.AddListener(async () =>
            {
                // The highlight stays on while onClick's task runs; if it throws, the highlight is
                // not cleared.
                lastBox.highlight.SetHighlighted(true);
                await onClick(lines);
                lastBox.highlight.SetHighlighted(false);
            });
        }

        #endregion

        #region VFX

        private void UpdateLastVFX()
        {
            // A lone icon left in one row while the other row is empty stops pulsing.
            if (checkboxes.Count == 0 && strikeboxes.Count == 1 && strikeboxes[0].IsPulsing)
            {
                strikeboxes[0].Stop();
                return;
            }

            if (strikeboxes.Count == 0 && checkboxes.Count == 1 && checkboxes[0].IsPulsing)
            {
                checkboxes[0].Stop();
                return;
            }

            // A row down to one icon that isn't pulsing starts pulsing; when both start together
            // the strike pulse is delayed, so the two alternate half a second apart. Icons already
            // pulsing are skipped, so loops never stack.
            var fadingThisFrame = false;

            if (checkboxes.Count == 1 && !checkboxes[0].IsPulsing)
            {
                checkboxes[0].DOPulse(false);
                fadingThisFrame = true;
            }

            if (strikeboxes.Count == 1 && !strikeboxes[0].IsPulsing)
            {
                strikeboxes[0].DOPulse(fadingThisFrame);
            }
        }

        #endregion

        #region Outro

        /// <summary>
        /// Builds one non-interactive bark box per result, sizes the line to span and centre them,
        /// trims icons, then fits the tooltip collider over the boxes and the remaining icons.
        /// </summary>
        public void LayoutOutro(List<bool> results, int startingChecks, int startingStrikes)
        {
            // Generate boxes. We do this first so we can determine how far to scale the apparatus.

            int checkCount = 0;
            int strikeCount = 0;
            for (var i = 0; i < results.Count; i++)
            {
                if (results[i])
                    checkCount++;
                else
                    strikeCount++;

                BarkBox box = Instantiate(results[i] ? checkboxPrefab : strikeboxPrefab, outroBoxParent, false);
                activeBoxes.Add(box);
                // 3 results with spacing 2 sit at 0, 2 and 4; the parent then shifts left by 2 to
                // centre them on −2, 0 and 2, and apparatus lands at 2.5.
                box.transform.localPosition = new Vector2(i * outroBoxSpacing, 0);
                box.button.interactable = false;
                box.circleCollider.enabled = false;
            }

            float targetLineSize = (results.Count - 1) * outroBoxSpacing;
            float targetLineSizeH = targetLineSize / 2;
            // One result gives zero length, so the line is hidden and apparatus sits at 0.5.
            if (results.Count == 1)
            {
                line.enabled = false;
            }
            else
            {
                line.size = new Vector2(targetLineSize, line.size.y);
                outroBoxParent.Translate(new Vector2(-targetLineSizeH, 0));
            }

            apparatus.localPosition = new Vector2(targetLineSizeH + 0.5f, 0);

            // Remove whatever boxIcons are no longer necessary.

            for (var i = 0; i < 4 - startingChecks + checkCount; i++)
            {
                // Removes 4 − startingChecks + checkCount icons from the front: 3 starting checks
                // with 2 earned remove 3, so the row must hold at least that many.
                Destroy(checkboxes[0].gameObject);
                checkboxes.RemoveAt(0);
            }

            for (var i = 0; i < 4 - startingStrikes + strikeCount; i++)
            {
                Destroy(strikeboxes[0].gameObject);
                strikeboxes.RemoveAt(0);
            }

            // Set up the tooltip

            var bottomX = activeBoxes[0].spriteRenderer.bounds.min.x;
            // The span runs from the first outro box's left edge to the first remaining icon's
            // right edge, so at least one icon must remain in either row.
            var topX = (checkboxes.Count > 0 ? checkboxes[0] : strikeboxes[0]).spriteRenderer.bounds.max.x;
            var centerX = Mathf.Lerp(bottomX, topX, 0.5f);

            // The offset is the span's centre relative to the collider's transform, and the size
            // is the full span.
            tooltipCollider.offset = tooltipCollider.offset.SetX(centerX - tooltipCollider.transform.position.x);
            tooltipCollider.size = tooltipCollider.size.SetX(topX - bottomX);
        }

        #endregion
    }
}

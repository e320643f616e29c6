using AK.Wwise;
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UniRx.Async;
using UnityEngine;

namespace Mivitec {
    /// <summary>
    /// The timeline is used to animate the current game day upwards. It also keeps track of how many newly-acquired fatigue cards need to be stored on the wand.
    /// </summary>
    public class Timeline : MonoBehaviour {
        /// <summary>
        /// Reads the saved day on every access, so it can differ from cachedToday, which is only
        /// captured when Preview runs.
        /// </summary>
        public int Today {
            get { return SaveManager.Instance.Time; }
        }

        public float FatigueCountDuration {
            get { return fatigueCountAnimation.duration; }
        }

        /// <summary>
        /// Day 1 sits at x = 0 and each later day shifts the strip left by one element; with
        /// elementWidth 80, day 5 gives -320.
        /// </summary>
        private float GetX(int day) {
            return -elementWidth * (day - 1);
        }

        const int kVisibleNumberCount = 6;
        public float elementWidth = 80;
        public float slideSpeed = 700;
        public float colorFadeTime = 0.3f;
        public float scalePulseTime = 0.67f;
        public Transform daysParent;
        public Transform highlight;
        public DayNumber dayPrefab;
        public int target;
        public Color targetColor;
        public float targetScale = 1.4f;
        public float passAlpha = 0.5f;

        public SpriteRenderer fatigueCardPrefab;
        public List<Transform> fatigueCardLocators;
        public List<Dissolver> fatigueRemoveCards;

        public AnimationCurve rewindCurve;
        public AnimationCurve rewindVelocityCurve;
        public ParticleSystem rewindParticles;

        public List<DayNumber> dayNumbers = new List<DayNumber>(kVisibleNumberCount);
        public List<DayNumber> extraNumbers = new List<DayNumber>(kVisibleNumberCount);

        public AK.Wwise.Event tickEvent;
        public AK.Wwise.Event fatigueEvent;
        public AK.Wwise.Event playResetEvent;
        public AK.Wwise.Event stopResetEvent;
        public AK.Wwise.Event removeFatigueEvent;

        public int cachedToday;
        public int cachedFatigueCount;
        public TextMeshPro fatigueCountText;
        public DG.Tweening.DOTweenAnimation fatigueCountAnimation;

        public SpriteRenderer line;
        public Material outlineMaterial;
        public RectTransform numberRect;

        public float dissolveFatigueStagger = 0.2f;
        [Tooltip("How far each remove fatigue card floats up during the remove fatigue sequence")]
        public float removeFatigueYDistance = 0.5f;

        [TextArea]
        public string lastDayTooltip = "TODO: last day tooltip text";
        [TextArea]
        public string mainQuestTooltip = "TODO: this is an important day";
        private int mainQuestDay = -1;


        private bool previewing;
        private int fatigueIndex;
        public List<SpriteRenderer> fatigueCards = new List<SpriteRenderer>();
        public GameObject fatigueGroup;
        private List<Sequence> emitSequences = new List<Sequence>(5);

        public static Timeline Instance { get; private set; }

        private Vector3[] corners = new Vector3[4];

        /// <summary>
        /// Setup the component by assigning it to a static reference so the timeline can be accessed from other classes
        /// </summary>
        public static void Init(Timeline instance) {
            Instance = instance;
            instance.Init();
        }

        /// <summary>
        /// Reflect days with fatigue, the last day and the main quest day
        /// </summary>
        public void Init() {
            // Snaps the strip to the saved day before the per-day markers are applied.
            SetToday(Today);

            GlobalData globalData = GlobalData.Instance;
            // Assumes dayNumbers holds at least 50 entries, one per day from 1 to 50.
            for (int i = 0; i < 50; i++) {
                DayNumber dayNumber = dayNumbers[i];
                if (globalData.IsFatigueDay(i + 1)) {
                    dayNumber.isFatigueDay = true;
                    // Passes false only for day 50, the final entry.
                    dayNumber.ShowFatigue(i < 49);
                }
            }
            // Index 49 is day 50, the last day of the cycle.
            dayNumbers[49].SetLastDay(lastDayTooltip);

            RefreshFatigueCount(true);
            UpdateMainQuestText();

            //If the player hasn't acquired any fatigue cards, hide the unused board
            if (!SaveManager.Instance.gotFatigue) {
                fatigueGroup.SetActive(false);
            }
        }

        /// <summary>
        /// Upon time travel, refresh the timeline
        /// </summary>
        public void BeginCycle() {
            SetToday(Today);
            RefreshFatigueCount(true);
            UpdateMainQuestText();
        }

        /// <summary>
        /// Show the main quest tooltip attached to the day in which the main quest must be completed by
        /// </summary>
        public void UpdateMainQuestText() {
            int mainQuest = SaveManager.Instance.GetCurrentMainQuestEndDay();
            // A value of zero or below means there is no deadline day to mark.
            if (mainQuest > 0) {
                // The day is 1-based, so a deadline on day 12 uses index 11.
                DayNumber number = dayNumbers[mainQuest - 1];
                // Each marked day gets its own copy of the outline material, so changes to it do
                // not touch the shared asset.
                Material newMat = new Material(outlineMaterial);
                number.SetMainQuestDay(newMat, mainQuestTooltip, GlobalData.Instance.IsFatigueDay(mainQuest));
                // Remembered so DoEndCycleAnimation can unmark this day later.
                mainQuestDay = mainQuest;
            }
        }

        /// <summary>
        /// Begin previewing the timeline by shifting to the right some amount of days
        /// </summary>
        public void Preview(int delta) {
            // Stops tweens from an earlier preview where they are, without jumping them to their
            // end values, so the new preview starts from the current visuals.
            DOTween.Kill(this, false);
            cachedToday = Today;
            // Keeps the target at day 50 or earlier; from day 47 a jump of 10 becomes 3, giving a
            // target of 50.
            delta = Mathf.Min(delta, 50 - cachedToday);
            target = cachedToday + delta;

            for (int i = 0; i < dayNumbers.Count; i++) {
                DayNumber number = dayNumbers[i];
                int day = i + 1;
                Color c = number.DefaultColor;
                float scale = 1;
                int loops = 1;
                // Days the jump will pass over are dimmed, the target day pulses, and later days
                // return to their default look.
                if (day < target) {
                    c = c.SetAlpha(passAlpha);
                } else if (day == target) {
                    c = targetColor;
                    scale = targetScale;
                    // With -1 the yoyo pulse repeats until the tweens are killed.
                    loops = -1;
                    rewindParticles.transform.SetParent(number.transform, false);
                    rewindParticles.transform.localPosition = Vector3.zero;
                    // Resets the scale so the pulse starts from rest and not from a half-finished
                    // earlier pulse.
                    number.text.transform.localScale = Vector3.one;
                }
                number.text.DOColor(c, colorFadeTime).SetTarget(this);
                number.text.transform.DOScale(scale, scalePulseTime).SetTarget(this).SetLoops(loops, LoopType.Yoyo);
            }

            // The strip only slides past today when the jump runs beyond the visible range. A
            // delta of 7 gives (8 - 6) * 80 = 160 extra; a delta of 5 or less gives 0.
            float endOffset = Mathf.Max(0, (delta + 1) * elementWidth - 6 * elementWidth);
            // Speed-based, so longer slides take longer. The particles start only once the strip
            // stops.
            daysParent.DOLocalMoveX(GetX(cachedToday) - endOffset, slideSpeed, false).SetSpeedBased().SetTarget(this).OnComplete(rewindParticles.Play);
            previewing = true;
        }

        /// <summary>
        /// Stop previewing the timeline by resetting it to its default state.
        /// </summary>
        /// <param name="resetTarget">True to also set the target day back to its actual state, based on the player's current day. False to only update the timeline itself</param>
        /// <param name="instant">False to animate the transition, True to complete it immediately</param>
        public float Unpreview(bool resetTarget = true, bool instant = false) {
            // Returns 0 when no preview is running, so callers can always wait on the returned
            // duration.
            if (!previewing) return 0;
            previewing = false;

            // Reset state of day numbers
            DOTween.Kill(this);
            Sequence endSequence = DOTween.Sequence().SetTarget(this);
            for (int i = 0; i < dayNumbers.Count; i++) {
                DayNumber number = dayNumbers[i];
                Color c = number.DefaultColor;
                endSequence.Insert(0, number.text.DOColor(c, colorFadeTime));
                endSequence.Insert(0, number.text.transform.DOScale(1, colorFadeTime));
            }

            if (resetTarget) {
                // When false, the chosen target is kept, for example so the travel animation can
                // still move toward it.
                target = 0;
            }

            // Move timeline to correct position for today
            Tweener tween = daysParent.DOLocalMoveX(GetX(cachedToday), slideSpeed, false).SetSpeedBased().SetTarget(this);
            if (instant) {
                endSequence.Complete();
                tween.Complete();
                return 0;
            } else {
                // A speed-based tween only knows its duration after it is initialised, so without
                // this Duration() would not be the real slide time.
                tween.ForceInit();
                return tween.Duration();
            }
        }

        /// <summary>
        /// Set the current day by shifting the timeline. Used at the beginning of gameplay, where moving forward and backward is not possible without traveling.
        /// </summary>
        /// <param name="day">the day number to focus on</param>
        public void SetToday(int day) {
            // The highlight is detached while the strip moves so it stays at its world position,
            // then reattached keeping that position.
            highlight.transform.SetParent(null);
            daysParent.transform.localPosition = new Vector3(-elementWidth * (day - 1), 0, 0);
            highlight.transform.SetParent(daysParent, true);
        }

        /// <summary>
        /// Set the timeline's position from actual today to the target day
        /// </summary>
        /// <param name="t">0 to 1 over the preview transition</param>
        public void SetTimelinePosition(float t) {
            float start = GetX(cachedToday);
            int delta = target - cachedToday;
            // At t = 0 the strip shows cachedToday and at t = 1 it shows target. Values in between
            // slide it linearly.
            daysParent.transform.localPosition = new Vector3(start - elementWidth * delta * t, 0, 0);
        }

        /// <summary>
        /// Prepare the travel animation by finishing running tweens and clearing previously emitted fatigue cards.
        /// </summary>
        public void InitTravelAnimation() {
            // Unlike Preview, this completes running tweens, so every day number reaches its end
            // state first.
            DOTween.Kill(this, true);
            fatigueIndex = 0;
            fatigueCards.Clear();
            // Parents the highlight outside the strip so it stays in place while the days scroll
            // under it.
            highlight.SetParent(transform, true);
        }

        /// <summary>
        /// Play a tick sound
        /// </summary>
        public void UpdateDot() {
            tickEvent.Post(gameObject);
        }

        /// <summary>
        /// Instantiate a fatigue card and move it from a give position to the wand
        /// </summary>
        /// <param name="position">a position in world space to start the fatigue card at</param>
        public void EmitFatigueCard(Vector3 position) {
            // Once every locator slot is filled, further cards are silently dropped.
            if (fatigueIndex >= fatigueCardLocators.Count) {
                return;
            }

            SpriteRenderer spriteRenderer = Instantiate(fatigueCardPrefab);
            spriteRenderer.SetAlpha(0);
            Transform card = spriteRenderer.transform;
            card.position = position;

            Transform target = fatigueCardLocators[fatigueIndex++];

            fatigueEvent.Post(spriteRenderer.gameObject);

            // Auto-kill is off so a finished sequence can still be awaited.
            // WaitForEmitFatigueAsync kills it afterwards.
            Sequence sequence = DOTween.Sequence().Append(spriteRenderer.DOFade(1, 1f)).                      // fade in
                Join(card.DOMove(target.position, 1f)).                     // move from dots to wand
                Join(card.DORotate(target.rotation.eulerAngles, 1f)).       // reorient card to line up with the wand
                SetAutoKill(false).SetTarget(this);
            emitSequences.Add(sequence);
            fatigueCards.Add(spriteRenderer);
        }

        /// <summary>
        /// Make a task to wait until the emitted fatigue cards have reached the wand
        /// </summary>
        public async UniTask WaitForEmitFatigueAsync() {
            if (emitSequences.Count == 0) return;
            // All emit sequences last 1 second, so the last one started is the last to finish.
            await emitSequences[emitSequences.Count - 1].Async();
            foreach (Sequence sequence in emitSequences) {
                sequence.Kill(false);
            }
            emitSequences.Clear();
        }

        /// <summary>
        /// An animation from the wand to the main menu fatigue button
        /// </summary>
        /// <returns>a sequence used to adding callbacks</returns>
        public Sequence FlushFatigueQueue() {
            fatigueGroup.SetActive(true);
            Sequence sequence = DOTween.Sequence().SetTarget(this);
            // Card i starts at i * 0.3 s; the joined move, scale and fade start with its callback.
            for (int i = 0; i < fatigueCards.Count; i++) {
                SpriteRenderer card = fatigueCards[i];
                Sequence subSeq = DOTween.Sequence()
                    .Append(card.transform.DOScale(1.2f, 0.3f))
                    .Append(card.transform.DOScale(0.2f, 0.7f));
                sequence
                    .InsertCallback(i * 0.3f, () => {
                        // The counter goes up as each card leaves, not all at once.
                        cachedFatigueCount++;
                        UpdateFatigueCount(false);
                        // Flattens depth so the card does not draw behind the menu button on its
                        // way there.
                        card.transform.position = card.transform.position.SetZ(0);
                        Sound.Play_card_generic_slide(Bootstrap.Instance.gameObject);
                    })
                    .Join(card.transform.DOMove(MenuButton.Instance.spriteRenderer.transform.position, 1f))
                    .Join(subSeq)
                    .Join(card.DOFade(0, 0.9f));
            }

            // The list is copied because fatigueCards is cleared before the destroy callback runs.
            List<SpriteRenderer> flushedCards = new List<SpriteRenderer>(fatigueCards);
            sequence.AppendCallback(() => {
                foreach (SpriteRenderer card in flushedCards) {
                    Destroy(card.gameObject);
                }
            });

            fatigueCards.Clear();
            return sequence;
        }

        /// <summary>
        /// Plays a flying card animation in which fatigue cards travel from the wand to the fatigue menu button
        /// </summary>
        /// <param name="fatigueTutorial">an async action to begin the relevant tutorial</param>
        public async UniTask FinishTravelAnimation(System.Func<UniTask> fatigueTutorial) {
            // Lands the strip exactly on the target day, whatever the travel tweens left behind.
            daysParent.SetLocalX(GetX(target));
            highlight.SetParent(daysParent, true);

            if (fatigueCards.Count == 0) return;

            // The tutorial plays only when the flag is newly set, so only once.
            if (SaveManager.Instance.SetTutorialFlag(TutorialType.Fatigue)) {
                await fatigueTutorial();
            }

            // The count is checked again because the tutorial ran in between.
            if (fatigueCards.Count > 0) {
                await WaitForEmitFatigueAsync();
                await FlushFatigueQueue().Async();
            }

        }

        /// <summary>
        /// An animation to play when the player finishes or fails their main quest and the game resets
        /// </summary>
        /// <param name="fatigueCount">the amount of fatigue cards on the timeline that need to be removed</param>
        public async UniTask DoEndCycleAnimation(int fatigueCount) {
            highlight.SetParent(transform, true);

            await Show(duration: 0.5f).Async();

            playResetEvent.Post(gameObject);

            // This local value is the slide position, not the target day field. It scrolls the
            // strip until the first extra number sits at the origin.
            float target = -extraNumbers[0].transform.localPosition.x;
            Tweener slideTween = daysParent.DOLocalMoveX(target, slideSpeed).SetSpeedBased().SetEase(rewindCurve);

            Sound.RTPC_map_reset_timer_speed(0);
            await slideTween.OnUpdate(() => {
                float percent = slideTween.ElapsedPercentage(true);
                // Scales the rewind speed for the sound: a curve value of 1.5 gives 100 and 0.75
                // gives 50.
                Sound.RTPC_map_reset_timer_speed(rewindVelocityCurve.Evaluate(percent) / 1.5f * 100);
            }).Async();
            // Reset to zero so the sound parameter does not keep the last rewind speed.
            Sound.RTPC_map_reset_timer_speed(0);

            // Pins the final position after the eased, speed-based slide.
            daysParent.SetLocalX(target);
            stopResetEvent.Post(gameObject);

            rewindParticles.transform.SetParent(extraNumbers[0].transform);
            rewindParticles.transform.localPosition = Vector3.zero;
            rewindParticles.Play();

            Sound.Play_UI_map_cycle_counter_reset(gameObject);

            Sequence innerSequence = DOTween.Sequence();
            // fatigueCount must not exceed the number of fatigueRemoveCards.
            for (int i = 0; i < fatigueCount; i++) {
                Dissolver diss = fatigueRemoveCards[i];
                diss.gameObject.SetActive(true);
                diss.spriteRenderer.SetAlpha(0);
                // Drops the card down first so the relative move up returns it to where it was
                // placed.
                diss.transform.Translate(0, -removeFatigueYDistance, 0, Space.Self);
                // Picks -1 or +1 at random for each of x and y, so cards dissolve in varied
                // directions.
                diss.SetDissolveTransform(new Vector3(Random.Range(0, 2) * 2 - 1, Random.Range(0, 2) * 2 - 1, 1), 0);
                float delay = i * 0.3f;
                innerSequence.InsertCallback(delay, () => Sound.Play_card_generic_slide(Bootstrap.Instance.gameObject))
                    .Join(diss.spriteRenderer.DOFade(1, 0.5f)) // Fade in
                    .Join(diss.transform.DOLocalMoveY(removeFatigueYDistance, 0.5f).SetRelative()); // Move up
            }

            // Holds the row of cards on screen briefly before they dissolve.
            innerSequence.AppendInterval(0.5f);

            await innerSequence.Async();

            if (fatigueCount > 0) {
                Sequence removeSequence = DOTween.Sequence();

                for (int i = 0; i < fatigueCount; i++) {
                    bool last = i == fatigueCount - 1;
                    GameObject go = fatigueRemoveCards[i].gameObject;
                    removeSequence.InsertCallback(i * dissolveFatigueStagger, () => { //offset each dissolveCardfatigue
                        removeFatigueEvent.Post(go);
                        // The last card forces the count to exactly zero, whatever the counter
                        // held before.
                        cachedFatigueCount = last ? 0 : cachedFatigueCount - 1;
                        UpdateFatigueCount(false);
                    }).Join(fatigueRemoveCards[i].Dissolve(1f));
                }
                await removeSequence.Async();
                // Cards are reset and hidden so the next cycle can reuse them.
                for (int i = 0; i < fatigueCount; i++) {
                    fatigueRemoveCards[i].Reset();
                    fatigueRemoveCards[i].gameObject.SetActive(false);
                }
            }

            // x = 0 shows day 1, the start of the new cycle.
            daysParent.SetLocalX(0);
            highlight.SetParent(daysParent, true);
            if (mainQuestDay > 0) {
                // Restores the font material shared by day 1, undoing the per-day outline copy.
                dayNumbers[mainQuestDay - 1].ResetMainQuestDay(dayNumbers[0].text.fontSharedMaterial);
            }
            mainQuestDay = -1;

        }

        /// <summary>
        /// Show the timeline immediately, ie for the main menu
        /// </summary>
        public void ShowImmediate() {
            (transform as RectTransform).anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Hide the timeline immediately, ie for gameplay
        /// </summary>
        public void HideImmediate() {
            (transform as RectTransform).anchoredPosition = new Vector2(0, 2);
        }

        /// <summary>
        /// Show the timeline with UI animation
        /// </summary>
        public Tweener Show(float duration = 1) {
            // Anchored y 0 is the shown position and 2 is the hidden one.
            return (transform as RectTransform).DOAnchorPosY(0, duration);
        }

        /// <summary>
        /// Hide the timeline with UI animation
        /// </summary>
        public Tweener Hide(float duration = 1) {
            return (transform as RectTransform).DOAnchorPosY(2, duration);
        }

        /// <summary>
        /// If fatigue count changed, update it with an animation
        /// </summary>
        public void RefreshFatigueCount(bool instant = false) {
            int fatigueCount = SaveManager.Instance.GetFatigueCount();
            // Only a change plays the animation. An unchanged count leaves the text alone.
            if (fatigueCount != cachedFatigueCount) {
                cachedFatigueCount = fatigueCount;
                UpdateFatigueCount(instant);
            }
        }

        /// <summary>
        /// Update the fatigue count text
        /// </summary>
        public void UpdateFatigueCount(bool instant) {
            // For example, 3 cards show as "x3".
            fatigueCountText.text = $"x{cachedFatigueCount}";
            if (!instant)
                fatigueCountAnimation.DORestart();
        }

        /// <summary>
        /// Determine if the horizontal position of a transform lies between the left and right edge of the timeline's mask
        /// </summary>
        public bool IsInMask(Transform t) {
            numberRect.GetWorldCorners(corners);
            float x = t.position.x;
            // Corner 0 is bottom-left and corner 2 is top-right, so this tests only the x range,
            // edges included.
            return corners[0].x <= x && x <= corners[2].x;
        }
    }
}

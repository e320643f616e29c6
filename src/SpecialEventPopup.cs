/*
 * Runs a special-event popup that changes one card in the player's saved deck. Init stores the
 * event data, sets the story's region variable and knot, and fills in the texts, icons and ability
 * button. Go then runs the whole flow: it slides the panel in and waits for ok or cancel. On ok it
 * lays out the stacked deck in a grid where only cards passing Filter can be picked, and Preview
 * and Unpreview swap the on-card preview as the pick changes. After the continue click,
 * HandleSpecialEffect works out the old def, the new def and the deck slot, Transform animates the
 * change, and Go writes the result into the saved deck. The fields fatigueView,
 * fatigueShieldPreview, hasShielded and currentDissolver carry state from Preview to Transform and
 * the dissolve helpers within one Go.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Mivitec;
using UniRx.Async;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Mivitec
{
    public class SpecialEventPopup : MonoBehaviour
    {
        public TextMeshPro locationTitle;
        public TextMeshPro prompt;
        public TextMeshPro locationPrompt;
        public TextMeshPro body;
        public TextMeshPro instructionText;
        public Transform choiceGroup;
        public ButtonPlus ok;
        public TextMeshPro okText;
        public ButtonPlus cancel;
        public TextMeshPro cancelText;
        public ButtonPlus continueButton;
        public CardViewGrid grid;
        public ButtonPlus chooseCardContinue;
        public SpriteRenderer illustration;
        public SpriteRenderer locationIcon;
        public SpriteRenderer enRouteIcon;
        public SpriteRenderer scrim;
        public GameObject underneathGroup;
        public AbilityButton abilityButton;
        public CardViewData cardViewData;
        public DOTweenAnimation slideInAnimation;
        public DOTweenAnimation revealAnimation;
        public DOTweenAnimation slideOutAnimation;
        public Material cardFadeMaterial;
        public Material dissolveMaterial;
        public Material defaultMaterial;
        public ParticleSystem transformParticles0;
        public ParticleSystem transformParticles1;
        public Material additiveColorMaterial;

        /// <summary>
        /// Set by Init and read by Go, Transform and ShowTutorial, so Init must run before any of
        /// them.
        /// </summary>
        private SpecialEventData specialEventData;
        private StoryPlus story;
        /// <summary>
        /// The stacked fatigue card that is locked, and sometimes hidden, while a shielded copy of
        /// it is previewed. It is cleared when that preview is undone.
        /// </summary>
        private CardView fatigueView;
        /// <summary>
        /// The shielded copy split off the fatigue stack in Preview. It is null whenever no such
        /// copy preview is active, and Transform tests it to pick the shield animation.
        /// </summary>
        private CardView fatigueShieldPreview;
        /// <summary>
        /// Reused buffer for grid.GetFatigues. It is cleared before every fill so stale views never
        /// carry over.
        /// </summary>
        private List<CardView> fatigues = new List<CardView>(2);
        /// <summary>
        /// Set in Preview's shield case when the saved deck already holds a shielded fatigue.
        /// Transform then merges the previewed copy into that existing shielded stack.
        /// </summary>
        private bool hasShielded;
        /// <summary>
        /// The dissolver from the latest CreateDissolve. InitDissolve and DoDissolve act on it, not
        /// on the view they receive, so they must follow CreateDissolve for the same card.
        /// </summary>
        private WorldSpaceDissolver currentDissolver;

        /// <summary>
        /// Places t beside the text, half its rendered width out from the text's position plus 1.5
        /// units more. For example, width 4 and sign -1 give text x minus 3.5. ForceMeshUpdate
        /// makes renderedWidth match the text that was just set.
        /// </summary>
        private void SetButtonPosition(TextMeshPro text, Transform t, float sign)
        {
            text.ForceMeshUpdate();
            var width = text.renderedWidth;
            var vector = Vector3.right * 1.5f * sign;
            t.position = text.transform.position + Vector3.right * width * 0.5f * sign + vector;
        }

        public SpecialEventPopup Init(SpecialEventData specialEventData, Region region)
        {
            this.specialEventData = specialEventData;

            // The region value is stored before SetKnot, so every stitch text read below is
            // produced with it.
            story = SaveManager.Instance.Story;
            story.SetVariable("current_region", (int)region.Random());
            story.SetKnot(specialEventData.id);

            // Both prompts get the intro text because the location branch below keeps only one of
            // them visible.
            prompt.text = locationPrompt.text = story.GetStitchText("intro");
            okText.text = story.GetStitchText("ok");
            cancelText.text = story.GetStitchText("cancel");

            // The popup is activated before the buttons are positioned from the measured text
            // widths.
            gameObject.SetActive(true);

            SetButtonPosition(okText, ok.transform, -1f);
            SetButtonPosition(cancelText, cancel.transform, -1f);

            // Location events show the location icon and title and hide the scrim, en-route icon,
            // illustration and normal prompt panel. Other events show the illustration and hide
            // the location parts.
            if (specialEventData.IsLocationEvent)
            {
                locationIcon.sprite = specialEventData.location.icon;
                locationTitle.text = specialEventData.location.locationName;
                scrim.gameObject.SetActive(false);
                enRouteIcon.gameObject.SetActive(false);
                illustration.gameObject.SetActive(false);
                prompt.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                illustration.sprite = specialEventData.illustration;
                locationIcon.transform.parent.gameObject.SetActive(false);
                locationTitle.gameObject.SetActive(false);
                locationPrompt.gameObject.SetActive(false);
            }

            // The ability button shows the effect's icon and color for AddEffect. For AddShield it
            // appears without its button sprite, and for all other types it is hidden.
            if (specialEventData.success == SpecialEffectType.AddEffect)
            {
                abilityButton.gameObject.SetActive(true);
                var effectData = cardViewData.GetEffectData(specialEventData.effect);
                abilityButton.icon.sprite = effectData.sprite;
                abilityButton.icon.color = effectData.color;
            }
            else if (specialEventData.success == SpecialEffectType.AddShield)
            {
                abilityButton.gameObject.SetActive(true);
                abilityButton.buttonSprite.enabled = false;
            }
            else
            {
                abilityButton.gameObject.SetActive(false);
            }

            return this;
        }

        /// <summary>
        /// Maps the event's success type to the story function whose text output becomes the
        /// instruction line in Go. Types without a mapping return null.
        /// </summary>
        private static string GetFunctionName(SpecialEffectType type)
        {
            switch (type)
            {
                case SpecialEffectType.AddEffect:
                    return "instruction_add_effect";

                case SpecialEffectType.AddShield:
                    return "instruction_add_shield";

                case SpecialEffectType.CopyAndReplace:
                    return "instruction_copy_and_replace";

                case SpecialEffectType.RemoveAndCopy:
                    return "instruction_remove_and_copy";

                case SpecialEffectType.RemoveFatigue:
                    return "instruction_remove_fatigue";

                default:
                    return null;
            }
        }

        /// <summary>
        /// Gives the display name passed as the argument of the add-effect instruction function.
        /// EffectType values not listed here, such as None, return null.
        /// </summary>
        public static string GetEffectName(EffectType effect)
        {
            switch (effect)
            {
                case EffectType.Chain:
                    return "Chatter";

                case EffectType.Inherit:
                    return "Elaborate";

                case EffectType.Duplicate:
                    return "Accommodate";

                case EffectType.Insert:
                    return "Clarify";

                case EffectType.Collapse:
                    return "Backtrack";

                case EffectType.Redraw:
                    return "Reconsider";

                case EffectType.ViewHand:
                    return "Observe";

                case EffectType.Choose:
                    return "Prepare";

                case EffectType.Listen:
                    return "Listen";

                case EffectType.Fatigue:
                    return "Fatigue";

                default:
                    return null;
            }
        }

        public async UniTask Go(CancellationToken ct)
        {
            // With RemoveFatigue and no fatigue to remove, the ok panel is hidden and the cancel
            // panel moves halfway toward the ok panel's height. For example, ok at y 1 and cancel
            // at y -1 puts cancel at 0.
            if (specialEventData.success == SpecialEffectType.RemoveFatigue && SaveManager.Instance.GetFatigueCount() == 0)
            {
                var okPanel = ok.transform.parent;
                var cancelPanel = cancel.transform.parent;
                cancelPanel.SetLocalY(Mathf.Lerp(okPanel.localPosition.y, cancelPanel.localPosition.y, 0.5f));
                ok.transform.parent.gameObject.SetActive(false);
            }

            await slideInAnimation.PlayAsSequence().Async();

            // WhenAny yields the index of the first task to finish, so 0 means ok was clicked.
            // Cancel skips straight to the slide-out below.
            if (await UniTask.WhenAny(ok.OnClickAsync(ct), cancel.OnClickAsync(ct)) == 0)
            {
                underneathGroup.SetActive(true);

                body.text = story.GetStitchText("body");

                var returnString = "";
                var instructionFunctionName = GetFunctionName(specialEventData.success);

                // Only the add-effect instruction takes an argument, the effect's display name.
                // The other functions are called bare.
                if (specialEventData.success == SpecialEffectType.AddEffect)
                {
                    story.story.EvaluateFunction(instructionFunctionName, out returnString,
                        new object[] {GetEffectName(specialEventData.effect)});
                }
                else
                {
                    story.story.EvaluateFunction(instructionFunctionName, out returnString);
                }

                instructionText.text = returnString;
                // The ability button sits to the right of the instruction text, the reverse of the
                // ok and cancel placement.
                SetButtonPosition(instructionText, abilityButton.transform, 1f);

                // Returns the deck with fatigues stacked, plus the plain and shielded fatigue
                // counts that StackFatigue draws on the stack counters.
                var (stackedFatigueDeck, fatigueCount, fatigueShieldCount) = SaveManager.Instance.GetStackedFatigueDeck();

                // Captured and rewritten by the grid click handlers below. def holds the picked
                // card's deck value as it was before any preview changed it.
                CardView selection = null;
                PlayerCardDef def = default;

                foreach (var it in stackedFatigueDeck)
                {
                    // Each card is built with id -1 and placed on the "Really Overlay" layer, both
                    // at creation and on its sorting group.
                    var view = grid.CreateView(new Card(-1, it), "Really Overlay");
                    view.sortingGroup.sortingLayerName = "Really Overlay";
                    // Only cards passing Filter get a click handler. A repeat click on the current
                    // pick is ignored, and otherwise the old pick is unpreviewed before the new
                    // one is previewed. Preview may return a copy view, which then becomes the
                    // selection.
                    if (Filter(specialEventData, it))
                    {
                        grid.Add(view, v =>
                        {
                            if (v == selection)
                            {
                                return;
                            }

                            if (selection != null)
                            {
                                Unpreview(specialEventData, selection);
                            }

                            (selection, def) = Preview(specialEventData, v);
                        });
                    }
                    else
                    {
                        // Cards that fail the filter get the fade material and no click handler,
                        // so they can't be picked.
                        view.SetSpecialEventMode(cardFadeMaterial);
                        grid.Add(view, null);
                    }
                }

                grid.StackFatigue(fatigueCount, fatigueShieldCount);
                grid.Layout(true);
                // Saved so the grid can be put back after the RemoveFatigue recentering below.
                var grid0 = grid.transform.localPosition;

                // For RemoveFatigue, non-fatigue cards are hidden and the grid shifts so that the
                // single fatigue stack, or the midpoint of two stacks, is centered. Scaling by
                // localScale turns the child position into parent space. For example, stacks at x
                // 2 and 4 with scale 0.5 move the grid left by 1.5.
                if (specialEventData.success == SpecialEffectType.RemoveFatigue)
                {
                    foreach (var view in grid.views)
                    {
                        var card = view.Card;
                        if (!card.def.IsFatigue)
                        {
                            view.gameObject.SetActive(false);
                        }
                    }

                    fatigues.Clear();
                    grid.GetFatigues(fatigues);

                    var pos = fatigues.Count == 1 ? fatigues[0].transform.localPosition : Vector3.Lerp(fatigues[0].transform.localPosition, fatigues[1].transform.localPosition, 0.5f);
                    grid.transform.localPosition -= Vector3.Scale(grid.transform.localScale, pos);
                }

                await revealAnimation.PlayAsSequence().Async();

                // Once continue is clicked, the continue and ability buttons are disabled,
                // continue shrinks away after a 0.5 s delay, and the grid stops taking input.
                await chooseCardContinue.OnClickAsync(ct);
                chooseCardContinue.interactable = false;
                abilityButton.button.interactable = false;
                chooseCardContinue.transform.DOScale(new Vector3(0f, 0f, 1f), 0.25f).SetDelay(0.5f);

                grid.canvasGroup.interactable = false;
                selection.highlight.SetHighlighted(false);

                // Particles are moved onto the pick before the effect is applied. CopyAndReplace
                // moves them again onto the card that really changes.
                PlaceParticles(selection);

                // Looks up the pre-preview value in the saved deck to find its slot.
                var ssdi = SaveManager.Instance.playerDeck.IndexOf(def);
                // The saved deck is written only after the transform animation finishes. Index -1
                // means removal. Otherwise newDef goes into that slot: the selected card's slot
                // for most types, or the random card's slot for CopyAndReplace.
                var (oldDef, newDef, newIndex) = HandleSpecialEffect(specialEventData, ssdi, def);

                var effectTween = Transform(selection, oldDef, newDef);

                if (effectTween != null)
                {
                    await effectTween.Async();
                }

                if (newIndex == -1)
                {
                    SaveManager.Instance.playerDeck.Remove(oldDef);
                }
                else
                {
                    SaveManager.Instance.playerDeck[newIndex] = newDef;
                }

                // After a fatigue is removed, the remaining fatigue views are detached while the
                // grid snaps back to grid0. They are then reattached keeping their world position,
                // so they don't jump, and are tweened into their new layout targets.
                if (specialEventData.success == SpecialEffectType.RemoveFatigue)
                {
                    Timeline.Instance.RefreshFatigueCount(instant: true);

                    fatigues.Clear();
                    grid.GetFatigues(fatigues);
                    // The parent is taken before detaching, and it is null when no fatigue is
                    // left.
                    var fatiguesParent = fatigues.Count > 0 ? fatigues[0].transform.parent : null;

                    foreach (var view in fatigues)
                    {
                        view.transform.SetParent(null);
                    }

                    grid.transform.localPosition = grid0;

                    foreach (var view in fatigues)
                    {
                        view.transform.SetParent(fatiguesParent, true);
                    }

                    grid.SetTargets();

                    if (fatigues.Count > 0)
                    {
                        var sequence = DOTween.Sequence();

                        // Walks backward because RemoveAt shifts later entries. This keeps
                        // views[i] and targets[i] paired while fatigue entries are dropped.
                        for (var i = grid.views.Count - 1; i >= 0; i--)
                        {
                            var view = grid.views[i];
                            var card = view.Card;

                            if (!card.def.IsFatigue)
                            {
                                continue;
                            }

                            // Insert at time 0 runs every fatigue move in parallel, and each
                            // deselect tween joins its move.
                            sequence.Insert(0f, view.transform.DOLocalMove(grid.targets[i], 1f / 3f).SetEase(Ease.OutQuart)).Join(grid.Deselect(view));
                            grid.views.RemoveAt(i);
                            grid.targets.RemoveAt(i);
                        }

                        await sequence.Async();
                    }

                    // The hidden non-fatigue cards come back with the default material, then the
                    // grid lays out without fatigues and flies in.
                    foreach (var view in grid.views)
                    {
                        view.gameObject.SetActive(true);
                        view.SetSpecialEventMode(defaultMaterial);
                    }

                    grid.Layout(false);
                    await grid.Fly().Async();
                }

                // Continue pops from 0.3 to full scale over 0.2 s, and the flow waits for its
                // click before sliding out.
                continueButton.gameObject.SetActive(true);
                abilityButton.button.interactable = true;
                continueButton.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
                await continueButton.transform.DOScale(Vector3.one, 0.2f).Async();
                await continueButton.OnClickAsync(ct);
            }

            // Both the ok and cancel paths end here: slide out, then deactivate.
            await slideOutAnimation.PlayAsSequence().Async();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Decides which cards can be picked. AddEffect allows non-fatigue cards whose effect isn't
        /// Duplicate, and AddShield allows any unshielded card, fatigue included. The copy types
        /// allow non-fatigue cards, RemoveFatigue allows only fatigue, and other types allow every
        /// card. IsValidBasedOnDeck uses the same rules.
        /// </summary>
        private static bool Filter(SpecialEventData data, PlayerCardDef cd)
        {
            switch (data.success)
            {
                case SpecialEffectType.AddEffect:
                    return !cd.def.IsFatigue && cd.def.effect != EffectType.Duplicate;

                case SpecialEffectType.AddShield:
                    return !cd.shield;

                case SpecialEffectType.CopyAndReplace:
                case SpecialEffectType.RemoveAndCopy:
                    return !cd.def.IsFatigue;

                case SpecialEffectType.RemoveFatigue:
                    return cd.def.IsFatigue;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns the view that now stands for the pick, which may be a new shielded copy, and the
        /// card's def read before anything was changed.
        /// </summary>
        private (CardView card, PlayerCardDef oldDef) Preview(SpecialEventData data, CardView view)
        {
            var card = view.Card;
            var oldDef = card.GetPlayerCardDef();

            var doPreview = true;

            switch (data.success)
            {
                case SpecialEffectType.AddEffect:
                    // Both tweens here target the view, so Unpreview's DOKill on the view stops
                    // them together. The existing effect icon fades out over 0.25 s, then the new
                    // effect fades in to alpha 0.25.
                    var sequence = DOTween.Sequence().SetTarget(view);

                    if (view.Card.effect != EffectType.None)
                    {
                        sequence.Append(view.effect.DOFade(0f, 0.25f));
                    }

                    var newCard = view.Card;
                    newCard.effect = data.effect;
                    view.SetAll(newCard);
                    view.effect.SetAlpha(0f);
                    sequence.Append(view.effect.DOFade(0.25f, 0.25f).SetEase(Ease.Linear));

                    // ForceInit lets Duration(true) return the full length, so the endless pulse
                    // between alpha 0.25 and 0.5 starts only when the fade-in ends.
                    sequence.ForceInit();

                    DOTween.ToAlpha(() => view.effect.color.SetAlpha(0.25f), v => view.effect.color = v, 0.5f, 1f)
                           .SetDelay(sequence.Duration(true))
                           .SetTarget(view)
                           .SetEase(Easing.sin)
                           .SetLoops(-1);

                    break;

                case SpecialEffectType.AddShield:
                    // Counts the saved deck's unshielded and shielded fatigues, which decide
                    // whether a shielded copy is split off.
                    var fatigueTotalCount = SaveManager.Instance.playerDeck.Count(pcd => pcd.def.IsFatigue && !pcd.shield);
                    var fatigueShieldedCount = SaveManager.Instance.playerDeck.Count(pcd => pcd.def.IsFatigue && pcd.shield);
                    hasShielded = fatigueShieldedCount > 0;

                    // Picking a fatigue splits off a copy when more than one unshielded fatigue
                    // exists or a shielded stack is already there. For example, 3 unshielded
                    // fatigues leave the stack showing 2 and the copy sliding one spacing to the
                    // right. A lone fatigue with no shielded stack is previewed in place.
                    if (view.Card.def.IsFatigue && (fatigueTotalCount > 1 || hasShielded))
                    {
                        fatigueView = view;
                        // Continue stays hidden until the copy finishes sliding. Because view is
                        // reassigned to the copy below before this callback runs, the button lands
                        // under the copy.
                        chooseCardContinue.gameObject.SetActive(false);

                        var copy = DupeFatigueWithoutCounter(view, grid.FatigueCount);
                        var copyCard = view.Card;
                        copyCard.shieldType = ShieldType.OneTime;
                        copy.Init(copyCard, true);
                        copy.tooltipTrigger.enabled = false;

                        // The original is deselected and made unclickable, so the only way back is
                        // to pick a different card.
                        grid.Deselect(view);
                        view.toggle.button.interactable = false;
                        grid.Select(copy, true);

                        copy.transform.DOLocalMoveX(grid.ActualSpacing.x, 1f / 3f).SetRelative().SetEase(Ease.OutQuart).OnComplete(() =>
                        {
                            copy.tooltipTrigger.enabled = true;
                            ((Action)(() =>
                            {
                                chooseCardContinue.gameObject.SetActive(true);
                                chooseCardContinue.interactable = true;
                                chooseCardContinue.alphaGroup.Alpha = 1f;
                                chooseCardContinue.transform.position = view.transform.position + Vector3.down * 2f;
                                chooseCardContinue.transform.DOKill();
                                chooseCardContinue.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
                                chooseCardContinue.transform.DOScale(Vector3.one, 0.2f);
                            }))();
                        });

                        // With just one unshielded fatigue, the original is hidden, since the copy
                        // now stands for it.
                        if (fatigueTotalCount == 1)
                        {
                            view.tooltipTrigger.Hide();
                            view.gameObject.SetActive(false);
                        }

                        view = fatigueShieldPreview = copy;
                        doPreview = false;

                        AddFatigueCount(grid.FatigueCount, -1);
                    }
                    else if (fatigueShieldPreview != null)
                    {
                        fatigueShieldPreview.transform.DOKill();
                        Destroy(fatigueShieldPreview.gameObject);
                        fatigueShieldPreview = null;

                        AddFatigueCount(grid.FatigueCount, 1);

                        if (fatigueTotalCount == 1)
                        {
                            fatigueView.gameObject.SetActive(true);
                        }

                        fatigueView.toggle.button.interactable = true;
                        fatigueView = null;
                    }

                    // The one-time shield preview is drawn on whichever view now stands for the
                    // pick.
                    view.shieldView.oneTime = true;
                    view.shieldView.Preview();

                    break;
            }

            // Shows continue 2 units below the pick and pops it from 0.3 to full scale. DOKill
            // first stops any scale tween already running on it.
            if (doPreview)
            {
                ((Action)(() =>
                {
                    chooseCardContinue.gameObject.SetActive(true);
                    chooseCardContinue.interactable = true;
                    chooseCardContinue.alphaGroup.Alpha = 1f;
                    chooseCardContinue.transform.position = view.transform.position + Vector3.down * 2f;
                    chooseCardContinue.transform.DOKill();
                    chooseCardContinue.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
                    chooseCardContinue.transform.DOScale(Vector3.one, 0.2f);
                }))();
            }

            return (view, oldDef);
        }

        /// <summary>
        /// AddEffect kills the view's fade and pulse tweens before restoring it. AddShield plays
        /// the shield's out animation, and other types need nothing.
        /// </summary>
        private static void Unpreview(SpecialEventData data, CardView view)
        {
            switch (data.success)
            {
                case SpecialEffectType.AddEffect:
                    view.DOKill();
                    view.Unpreview();
                    break;

                case SpecialEffectType.AddShield:
                    view.shieldView.Out();
                    break;
            }
        }

        /// <summary>
        /// Uses its own material copy starting at _LerpColor alpha 0, then tweens it back to the
        /// original color over 0.5 s. Cards already faded keep their material and are skipped, as
        /// are the one or two relevant views.
        /// </summary>
        private Tween FadeIrrelevantCards(CardView relevantView0, CardView relevantView1 = null)
        {
            var m = Instantiate(cardFadeMaterial);
            var color = m.GetColor("_LerpColor");
            m.SetColor("_LerpColor", color.SetAlpha(0f));

            foreach (var v in grid.views)
            {
                if (v != relevantView0 && v != relevantView1 && !v.isSpecialEventMode)
                {
                    v.SetSpecialEventMode(m);
                }
            }

            return m.DOColor(color, "_LerpColor", 0.5f);
        }

        /// <summary>
        /// Returns the animation for the chosen effect, or null for types without one, which Go
        /// then skips.
        /// </summary>
        private Tween Transform(CardView selected, PlayerCardDef oldDef, PlayerCardDef newDef)
        {
            var newCard = new Card(-1, newDef);

            switch (specialEventData.success)
            {
                case SpecialEffectType.AddEffect:
                    // The pulse is killed, and the effect color at full alpha is kept as the end
                    // color. The effect flashes white while the other cards fade. After 0.67 s the
                    // callback swaps in the new card with an additive white tint and particles.
                    // The joined tweens that follow start at the callback, easing the effect back
                    // to its color and the body to black over 0.833 s.
                    selected.DOKill();
                    var effectColor = selected.effect.color.SetAlpha(1f);

                    return DOTween.Sequence()
                        .Append(FadeIrrelevantCards(selected))
                        .Join(selected.effect.DOFade(1f, 0.2f))
                        .Join(selected.effect.DOColor(Color.white, 0.2f))
                        .Join(selected.effectOutline.DOColor(Color.white, 0.2f))
                        .AppendInterval(0.67f)
                        .AppendCallback(() =>
                        {
                            selected.Init(newCard, true);
                            selected.effect.color = Color.white;
                            selected.effectOutline.color = Color.white;
                            selected.mainRenderer.sharedMaterial = additiveColorMaterial;
                            selected.mainRenderer.color = ColorHelpers.whiteThird;
                            selected.sortingGroup.sortingOrder = selected.defaultSortingOrder;
                            PlayParticles(selected.gameObject);
                        })
                        .Join(selected.effect.DOColor(effectColor, 0.833f))
                        .Join(selected.effectOutline.DOColor(effectColor, 0.833f))
                        .Join(selected.mainRenderer.DOColor(Color.black, 0.833f))
                        .Join(selected.transform.DOScale(1f, 0.3f));

                case SpecialEffectType.AddShield:
                    CardView fatigue = null;

                    // When the copy is joining an existing shielded stack, that stack gets the
                    // default material and is kept unfaded as a second relevant view.
                    if (fatigueShieldPreview != null && hasShielded)
                    {
                        fatigue = grid.views.Find(v => v.Card.def.IsFatigue && v.Card.Shield);
                        fatigue.SetSpecialEventMode(defaultMaterial);
                    }

                    var sequence = DOTween.Sequence()
                        .Append(FadeIrrelevantCards(selected, fatigue))
                        .Join(selected.shieldView.InSingle())
                        .AppendCallback(() => PlayParticles(selected.gameObject));

                    if (fatigueShieldPreview != null && hasShielded)
                    {
                        sequence.AppendCallback(() => fatigueShieldPreview.SetSpecialEventMode(defaultMaterial));
                        selected = fatigueShieldPreview;
                    }

                    sequence.AppendCallback(() => selected.sortingGroup.sortingOrder = selected.defaultSortingOrder)
                        .Append(selected.transform.DOScale(1f, 0.3f));

                    // The shielded counter is raised by 1 as soon as Transform runs, not when the
                    // tween plays. The preview copy fades out over 0.3 s so it seems to merge into
                    // that stack.
                    if (fatigueShieldPreview != null && hasShielded)
                    {
                        AddFatigueCount(grid.FatigueShieldCount, 1);
                        sequence.Join(fatigueShieldPreview.colorGroup.DOFade(0f, 0.3f));
                    }

                    return sequence;

                case SpecialEffectType.CopyAndReplace:
                    // oldDef here is the randomly chosen card. Its view is found by matching def,
                    // and the particles are moved onto it.
                    var other = grid.views.Find(v => v.Card.GetPlayerCardDef() == oldDef);
                    PlaceParticles(other);

                    var sequence2 = DOTween.Sequence();

                    // A faded card fades its own material's _LerpColor to clear over 0.2 s. An
                    // unfaded card just gets the default material.
                    if (other.isSpecialEventMode)
                    {
                        var m = other.mainRenderer.material;
                        other.SetSpecialEventMode(m);
                        var clearColor = m.GetColor("_LerpColor").SetAlpha(0f);
                        sequence2.Append(m.DOColor(clearColor, "_LerpColor", 0.2f));
                    }
                    else
                    {
                        other.SetSpecialEventMode(defaultMaterial);
                    }

                    // Selection moves from the picked card to the random card while everything
                    // else fades. After 0.67 s the random card becomes newDef, the picked card's
                    // def.
                    return sequence2
                        .Join(grid.Deselect(selected))
                        .Join(grid.Select(other, false))
                        .Join(FadeIrrelevantCards(other))
                        .AppendInterval(0.67f)
                        .AppendCallback(() =>
                        {
                            other.Init(newCard, true);
                            other.SetLightColor(Color.white);
                            other.shieldView.mainRenderer.color = Color.white;
                            other.mainRenderer.sharedMaterial = additiveColorMaterial;
                            other.mainRenderer.color = ColorHelpers.whiteThird;
                            other.sortingGroup.sortingOrder = other.defaultSortingOrder;
                            PlayParticles(other.gameObject);
                        })
                        .Join(other.mainRenderer.DOColor(Color.black, 0.833f))
                        .Join(other.transform.DOScale(1f, 0.3f));

                // The picked card stays visible, and after 0.67 s it turns into the randomly
                // chosen card's def.
                case SpecialEffectType.RemoveAndCopy:
                    selected.SetSpecialEventMode(defaultMaterial);

                    return DOTween.Sequence()
                        .Append(FadeIrrelevantCards(selected))
                        .AppendInterval(0.67f)
                        .AppendCallback(() =>
                        {
                            selected.Init(newCard, true);
                            selected.SetLightColor(Color.white);
                            selected.shieldView.mainRenderer.color = Color.white;
                            selected.mainRenderer.sharedMaterial = additiveColorMaterial;
                            selected.mainRenderer.color = ColorHelpers.whiteThird;
                            selected.sortingGroup.sortingOrder = selected.defaultSortingOrder;
                            PlayParticles(selected.gameObject);
                        })
                        .Join(selected.mainRenderer.DOColor(Color.black, 0.833f))
                        .Join(selected.transform.DOScale(1f, 0.3f));

                case SpecialEffectType.RemoveFatigue:
                    var playerDeck = SaveManager.Instance.playerDeck;
                    // Counts fatigues in the saved deck that share the pick's shield state, and
                    // picks the matching stack counter.
                    var fatigueTotalCount = oldDef.shield
                        ? playerDeck.Count(d => d.def.IsFatigue && d.shield)
                        : playerDeck.Count(d => d.def.IsFatigue && !d.shield);
                    var fatigueCountText = oldDef.shield ? grid.FatigueShieldCount : grid.FatigueCount;

                    if (oldDef.shield)
                    {
                        selected.SetSpecialEventMode(defaultMaterial);
                    }

                    // With more than one card in the stack, a copy lifts off the top while the
                    // counter drops by 1 and hides at 1. The copy moves 2 up and 5 toward its side
                    // and tilts 20 degrees before dissolving. For example, a copy at x 1.2 gets
                    // sign 1, so it moves by (5, 2) and rotates -20.
                    if (fatigueTotalCount > 1)
                    {
                        var copy = DupeFatigueWithoutCounter(selected, fatigueCountText);
                        SetFatigueCount(fatigueCountText, fatigueTotalCount - 1);
                        CreateDissolve(copy);

                        var signCopy = copy.transform.position.x > 0.1f ? 1 : -1;

                        var targetCopyPos = new Vector3(5f * signCopy, 2f);
                        var targetCopyRot = new Vector3(0f, 0f, -20f * signCopy);

                        return DOTween.Sequence()
                            .Append(copy.transform.DOLocalMove(targetCopyPos, 1f / 3f).SetRelative())
                            .Join(copy.transform.DOLocalRotate(targetCopyRot, 1f / 3f, RotateMode.Fast))
                            .AppendCallback(() => InitDissolve(copy))
                            .AppendInterval(1f / 3f)
                            .AppendCallback(() => copy.highlight.SetHighlighted(false))
                            .Join(DoDissolve(copy))
                            .AppendInterval(0.25f + 1f / 6f);
                    }

                    // A single fatigue is dropped from grid.views so the later layout ignores it,
                    // and it dissolves in place.
                    grid.views.Remove(selected);
                    CreateDissolve(selected);
                    InitDissolve(selected);

                    return DOTween.Sequence().Append(DoDissolve(selected)).AppendInterval(0.25f + 1f / 6f);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Adds a dissolver to the card's sorting group object with its own copy of the dissolve
        /// material. It is stored as currentDissolver for InitDissolve and DoDissolve.
        /// </summary>
        public void CreateDissolve(CardView view)
        {
            var dissolver = view.sortingGroup.gameObject.AddComponent<WorldSpaceDissolver>();
            dissolver.Init();
            dissolver.SpriteMat = Instantiate(dissolveMaterial);
            dissolver.T = 1f;

            currentDissolver = dissolver;
        }

        /// <summary>
        /// Collects the child renderers except the highlight sprite and sets up their dissolve
        /// materials and rects. Transform calls it only after the copy has finished moving.
        /// </summary>
        public void InitDissolve(CardView view)
        {
            var dissolver = currentDissolver;
            dissolver.SetRenderersFromChildren(dissolver.transform);
            dissolver.spriteRenderers.Remove(view.highlight.spriteRenderer);
            dissolver.SetRectFromRenderers();
            dissolver.SetRendererMaterials();
            dissolver.SetMaterialDissolveRects();
        }

        /// <summary>
        /// Plays the fatigue-removal sound when the dissolve starts, and deactivates the card when
        /// it completes.
        /// </summary>
        public Tween DoDissolve(CardView view)
        {
            return currentDissolver
                .Dissolve(1f)
                .OnStart(() => Sound.Play_card_fatigue_remove(view.gameObject))
                .OnComplete(() => view.gameObject.SetActive(false));
        }

        /// <summary>
        /// True when at least one saved-deck card passes Filter, so an empty deck gives false.
        /// </summary>
        public static bool IsValidBasedOnDeck(SpecialEventData data)
        {
            return SaveManager.Instance.playerDeck.Any(cd => Filter(data, cd));
        }

        /// <summary>
        /// Only AddEffect is gated, and it needs the tutorial flag for its effect to be set. Every
        /// other type passes.
        /// </summary>
        public static bool IsValidBasedOnSeenEffects(SpecialEventData data)
        {
            if (data.success != SpecialEffectType.AddEffect)
            {
                return true;
            }

            var type = Card.GetTutorialType(data.effect);
            var seen = SaveManager.Instance.HasTutorialFlag(type);
            return seen;
        }

        /// <summary>
        /// Returns (old def, new def, slot to write). AddEffect and AddShield change the picked def
        /// in place. CopyAndReplace writes the picked def over a random other non-fatigue card's
        /// slot. RemoveAndCopy writes that random card's def into the picked slot. RemoveFatigue
        /// returns -1 for removal.
        /// </summary>
        private (PlayerCardDef, PlayerCardDef, int) HandleSpecialEffect(SpecialEventData data, int selectedIndex, PlayerCardDef def)
        {
            var playerDeck = SaveManager.Instance.playerDeck;

            switch (data.success)
            {
                case SpecialEffectType.AddEffect:
                    var old1 = def;
                    def.def.effect = data.effect;
                    return (old1, def, selectedIndex);

                case SpecialEffectType.AddShield:
                    var old3 = def;
                    def.shield = true;
                    return (old3, def, selectedIndex);

                case SpecialEffectType.CopyAndReplace:
                    var candidates2 = playerDeck.Where(cd => cd != def && !cd.def.IsFatigue);

                    // With no other non-fatigue card to choose from, the picked def is written
                    // back unchanged.
                    if (candidates2.Count() == 0)
                    {
                        return (def, def, selectedIndex);
                    }

                    var old4 = SaveManager.Instance.ImportantRandomElement(candidates2);
                    return (old4, def, playerDeck.IndexOf(old4));

                case SpecialEffectType.RemoveAndCopy:
                    var candidates3 = playerDeck.Where(cd => cd != def && !cd.def.IsFatigue);

                    if (candidates3.Count() == 0)
                    {
                        return (def, def, selectedIndex);
                    }

                    var old5 = SaveManager.Instance.ImportantRandomElement(candidates3);
                    return (def, old5, selectedIndex);

                case SpecialEffectType.RemoveFatigue:
                    return (def, def, -1);

                default:
                    return (def, def, selectedIndex);
            }
        }

        /// <summary>
        /// Defaults to the shield tutorial, and only AddEffect shows its effect's own tutorial. The
        /// video plays without being awaited.
        /// </summary>
        public void ShowTutorial()
        {
            var tutorialType = TutorialType.Shield;

            if (specialEventData.success == SpecialEffectType.AddEffect)
            {
                tutorialType = Card.GetTutorialType(specialEventData.effect);
            }

            TutorialVideo.Instance.Play(tutorialType).Forget();
        }

        private void PlaceParticles(CardView view)
        {
            var pos = view.transform.position;
            transformParticles0.transform.position = pos;
            transformParticles1.transform.position = pos;
        }

        private void PlayParticles(GameObject go)
        {
            transformParticles0.Play();
            transformParticles1.Play();

            Sound.Play_UI_sequence_end_win_lastCardHighlight(go);
        }

        /// <summary>
        /// Reads the counter as a plain invariant-culture integer, the format SetFatigueCount
        /// writes, and adds the change.
        /// </summary>
        private void AddFatigueCount(TextMeshPro text, int add)
        {
            var fatigueCount = int.Parse(text.text, CultureInfo.InvariantCulture);
            SetFatigueCount(text, fatigueCount + add);
        }

        /// <summary>
        /// The counter's parent is shown only above 1. For example, dropping from 2 to 1 hides it.
        /// </summary>
        private void SetFatigueCount(TextMeshPro text, int count)
        {
            text.text = $"{count}";
            text.transform.parent.gameObject.SetActive(count > 1);
        }

        /// <summary>
        /// The counter's parent is moved to the scene root, keeping its world position, while the
        /// card is cloned, so the copy doesn't include it. It is then put back under its old
        /// parent. The copy sorts 100 higher, and defaultSortingOrder follows, so Transform's
        /// sorting reset keeps it on top.
        /// </summary>
        private CardView DupeFatigueWithoutCounter(CardView fatigue, TextMeshPro fatigueCount)
        {
            var parentParent = fatigueCount.transform.parent.parent;
            fatigueCount.transform.parent.SetParent(null, true);
            var copy = Instantiate(fatigue, fatigue.transform.parent, false);
            copy.sortingGroup.sortingOrder += 100;
            copy.defaultSortingOrder = copy.sortingGroup.sortingOrder;
            fatigueCount.transform.parent.SetParent(parentParent, true);

            return copy;
        }
    }
}

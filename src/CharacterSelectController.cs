/*
 * Runs a location screen where the player picks a character whose event to play, or chooses to
 * move on. PreInit fills in and hides the location header and places the top row. Init then builds
 * one frame per NPC into choices, marks which NPCs are new, and picks the starting selection. The
 * intro methods build DOTween sequences that fade in the text, slide in or reveal the frames and
 * fade in the buttons. ChooseEventAsync awaits the continue or move-on click and returns the
 * selected event, or null for move on. Call order matters: PreInit stores locationData, which Init
 * uses, and Init fills choices, which every later method reads.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using AK.Wwise;
using UniRx.Async;
using TMPro;

namespace Mivitec
{
    public class CharacterSelectController : MonoBehaviour
    {
        public TextMeshPro locationTitleText;
        public TextMeshPro locationDescriptionText;
        public TextMeshPro characterNameText;
        public TextMeshPro characterDescriptionText;
        public ButtonPlus continueButton;
        public ButtonPlus moveOnButton;
        public OutlineAnimation moveOnHighlight;
        public ButtonPlus endCycleButton;
        public OutlineAnimation endCycleHighlight;
        public SpriteRenderer locationIcon;
        public TextBackingFitter symbolsFitter;
        public SpriteAlphaGroup bubble;
        public CharacterSelectButton framePrefab;
        public CharacterSelectLayoutGroup layoutGroup;
        public SpriteRenderer infoBacking;
        public Material desaturateMaterial;
        public Transform infoGroup;
        /// <summary>
        /// The event of the selected character; null when that character has no event.
        /// ChooseEventAsync returns it after a continue click.
        /// </summary>
        EventData selectedEvent;
        LocationData locationData;
        public TooltipTrigger bubbleTrigger;
        public GameObject mainStuff;
        public SpriteAlphaGroup textAlphaGroup;
        public SpriteAlphaGroup buttonAlphaGroup;
        public Transform topStuff;
        public CharacterSelectButton obituaryButton;
        public TextMeshPro obituaryText;
        public float infoSlideOutY;
        public float infoDefaultY;
        public SpriteRenderer descriptionBacking;
        public Transform revealParent;
        public Transform tempRevealParent;
        public AnimationCurve revealCurve;
        public FrameAnimation confetti;
        /// <summary>
        /// Set by Init when any non-obituary NPC is new. It routes AnimateAllCharacterButtons
        /// through the reveal, and it makes SlideInCharactersAndInfoGroup return before sliding the
        /// info group.
        /// </summary>
        public bool unseenCharacters;
        public AK.Wwise.Event newCharacterEvent;

        /// <summary>
        /// One entry per NPC in Init order. An entry's index is captured by its frame's click
        /// listener and matches layoutGroup.items and targets, so entries must not be reordered or
        /// removed after Init.
        /// </summary>
        List<Choice> choices = new List<Choice>();
        /// <summary>
        /// Value type: to change an entry, copy it, edit the copy and write it back, as
        /// ChooseEventAsync does.
        /// </summary>
        struct Choice
        {
            public CharacterSelectButton frame;
            public NPCData npcData;
            public EventData eventData;
        }
        public float topRowSpacing = 0.5f;
        Timeline timeline;
        /// <summary>
        /// Index of the frame selected at start; -1 until Init sets it. RevealUnseenCharacters
        /// leaves this frame in the reveal spot instead of moving it to its layout target.
        /// </summary>
        int startIndex = -1;
        System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
        /// <summary>
        /// True while the obituary frame is selected. SelectCharacter uses it to slide the info
        /// group back into place instead of cross-fading the text.
        /// </summary>
        bool wasObituary;
        public CharacterSelectAnimationData ad;

        /// <summary>
        /// Layout callback: the selected frame is made non-interactable, so clicking it again
        /// cannot restart SelectCharacter.
        /// </summary>
        void OnLayout(int index, bool selected)
        {
            choices[index].frame.button.interactable = selected == false;
        }

        /// <summary>
        /// Fills the header from the location data and hides all text, buttons, the info group and
        /// the bubble for the intro to reveal. Returns this for chaining.
        /// </summary>
        public CharacterSelectController PreInit(LocationData locationData)
        {
            this.locationData = locationData;

            // Drops the header 7 world units; FadeAndSlideLocationDescription later tweens it back
            // to local y 0.
            topStuff.Translate(0, -7, 0, Space.World);
            textAlphaGroup.Alpha = 0;
            buttonAlphaGroup.Alpha = 0;
            infoGroup.gameObject.SetActive(false);
            locationDescriptionText.alpha = 0;
            locationDescriptionText.text = SaveManager.Instance.Story.GetDescription(locationData.Id);
            descriptionBacking.sprite = locationData.descriptionBacking;
            locationTitleText.color = ColorHelpers.SetAlpha(locationData.nameColor, 0f);
            locationTitleText.text = locationData.locationName;
            locationIcon.sprite = locationData.icon;
            infoBacking.sprite = locationData.infoBacking;
            // A per-screen copy of the material, so frame desaturation does not alter the shared
            // asset. infoBacking gets a second copy so its _Desaturation value is separate from
            // the frames'.
            desaturateMaterial = Instantiate(desaturateMaterial);
            infoBacking.sharedMaterial = Instantiate(desaturateMaterial);

            // Must follow setting the title text, because LayoutTop measures the title's preferred
            // width.
            LayoutTop();

            mainStuff.gameObject.SetActive(false);
            // Completing at once leaves the bubble hidden at alpha 0 and scale 0.3, the state
            // BubbleIn starts from.
            BubbleOut().Complete();


            return this;
        }

        /// <summary>
        /// Builds the character frames and the starting selection; needs PreInit first. With
        /// endingCycle, the end-cycle button and its highlight replace the move-on fields, so the
        /// rest of the code uses them unchanged.
        /// </summary>
        public CharacterSelectController Init(Camera mainCamera, List<NPCData> npcs, List<EventData> events, bool endingCycle)
        {
            timeline = Timeline.Instance;
            infoDefaultY = infoGroup.localPosition.y;

            if (endingCycle)
            {
                moveOnButton.gameObject.SetActive(false);
                endCycleButton.gameObject.SetActive(true);
                moveOnButton = endCycleButton;
                moveOnHighlight = endCycleHighlight;
            }
            else
            {
                // The move-on tooltip stays enabled only at the location with id "home".
                if (locationData.Id != "home")
                {
                    moveOnButton.GetComponent<TooltipTrigger>().enabled = false;
                }
            }

            choices.Clear();

            if (npcs.Count > 0)
            {
                var cycle = SaveManager.Instance.Cycle;
                // Sentinel larger than any index; it stays 10000 unless a new NPC is found, which
                // the later check against npcs.Count detects.
                int firstUnseenIndex = 10000;
                var dictionary = SaveManager.Instance.Story;
                for (int i = 0; i < npcs.Count; ++i)
                {
                    var npc = npcs[i];
                    // Only at the location with id "bukam_boro" can an NPC use the prebuilt
                    // obituary frame; obituary NPCs are never counted as new.
                    bool obituary = locationData.id == "bukam_boro" && npc.IsObituary(cycle);
                    if (obituary)
                    {
                        obituaryButton.gameObject.SetActive(true);
                        obituaryText.text = SaveManager.Instance.Story.GetDescription(npc.id);
                    }
                    bool isNew = !obituary && SaveManager.Instance.IsCharacterNew(npc.id);
                    // The loop runs in ascending order, so only the first new NPC sets
                    // firstUnseenIndex.
                    if (isNew && i < firstUnseenIndex)
                    {
                        unseenCharacters = true;
                        firstUnseenIndex = i;
                    }

                    // Passes the first event whose npc is this NPC, or null when there is none; a
                    // null event leaves the frame desaturated.
                    AddCharacter(npc, events.FirstOrDefault(d => d.npc == npc), obituary, isNew: isNew);
                }

                layoutGroup.onLayout = OnLayout;
                layoutGroup.Init(choices.Select(f => f.frame).ToList());
                // Start index: the first frame with an event, or 0 when there is none (FindIndex
                // gives -1, which Max raises to 0). The first new NPC overrides both. Example:
                // events at indices 2 and 3 and a new NPC at 1 give 1.
                startIndex = choices.FindIndex(c => c.eventData != null);
                startIndex = Mathf.Max(0, startIndex);
                if (firstUnseenIndex < npcs.Count)
                    startIndex = firstUnseenIndex; 
                var startFrame = choices[startIndex];
                SetNPCText(startFrame.npcData);
                // Continue is shown and the info backing is in full color only when the start
                // frame has an event.
                if (startFrame.eventData != null)
                {
                    var eventData = startFrame.eventData;
                    selectedEvent = eventData;
                    UpdateBubble(eventData);
                    continueButton.interactable = true;
                    continueButton.alphaGroup.Alpha = 1;
                    infoBacking.material.SetFloat("_Desaturation", 0);
                }
                else
                {
                    continueButton.interactable = false;
                    continueButton.alphaGroup.Alpha = 0;
                    infoBacking.material.SetFloat("_Desaturation", 1);
                }
                // Computes the layout targets with startIndex selected; the slide-in and the
                // reveal move frames to these targets.
                layoutGroup.GetTargets(startIndex);
            }
            else
            {
                // With no NPCs the character area stays hidden, and PlayDefaultIntro only fades in
                // the buttons.
                mainStuff.SetActive(false);
            }

            return this;
        }
        
        /// <summary>
        /// After offset seconds, hides the copied title group and shows the real title, then fades
        /// the text group over 0.333 s. The title turns black at offset+0.125 and the description
        /// fades at offset+0.625. With the default 1.125, the description fades from 1.75 s to 2.0
        /// s.
        /// </summary>
        public Sequence GetTextFadeAndRevealSequence(GameObject locationTitleCopyGroup, float offset = 1.125f)
        {
            return DOTween.Sequence()
                .AppendInterval(offset)
                .AppendCallback(() =>
                {
                    locationTitleCopyGroup.SetActive(false);
                    locationTitleText.alpha = 1;
                })
                .Append(textAlphaGroup.DOFade(1, 0.333f).SetEase(Ease.Linear))
                .Insert(offset + 0.125f, locationTitleText.DOColor(Color.black, 0.458f).SetEase(Ease.Linear))
                .Insert(offset + 0.625f, locationDescriptionText.DOFade(1, 0.25f));
        }

        /// <summary>
        /// Slides each non-new frame in from local x 40 to its target x. All start at 0, and the
        /// k-th moved frame takes slide duration + k × delay, so later frames land later. Returns
        /// null when there are no choices.
        /// </summary>
        public Sequence SlideInCharactersAndInfoGroup()
        {
            infoGroup.gameObject.SetActive(true);
            if (choices.Count == 0)
                return null;
            var dictionary = SaveManager.Instance.Story;
            mainStuff.gameObject.SetActive(true);
            var seq = DOTween.Sequence();
            // The swipe sound plays only if at least one frame will slide.
            if (layoutGroup.items.Any(csb => csb.isNew == false))
                seq.AppendCallback(() => Sound.Play_UI_swipe(gameObject));
            int slotMoved = 0;
            for (int i = 0; i < layoutGroup.items.Count; i++)
            {
                var csb = layoutGroup.items[i];
                var trans = csb.transform;
                // New frames are skipped here because RevealUnseenCharacters places them.
                if (!csb.isNew)
                {
                    var totarget = layoutGroup.targets[i];
                    trans.localPosition = Vector3.right * 40;
                    trans.localRotation = totarget.rotation;
                    trans.localScale = totarget.scale;
                    seq.Insert(0, trans.DOLocalMoveX(totarget.position.x, ad.characterButtonSlideInDuration + slotMoved++ * ad.characterButtonSlideInDelay).SetEase(ad.characterButtonSlideInCurve));
                }
            }
            // During a reveal, RevealUnseenCharacters has already animated the info group, so it
            // is not slid in here.
            if (unseenCharacters)
                return seq;
            var firstFrame = choices[0].frame;
            // When choices[0] uses the obituary frame, the info group is parked at the slide-out
            // height. wasObituary is set so the next selection slides it back.
            if (firstFrame && firstFrame == obituaryButton)
            {
                infoGroup.transform.SetLocalY(infoSlideOutY);
                wasObituary = true;
            }
            else
            {
                // From() makes the group travel from local x 40 to its current x.
                seq.Insert(0, infoGroup.DOLocalMoveX(40, ad.infoGroupSlideInDuration).From().SetEase(ad.infoGroupSlideInCurve));
            }

            return seq;
        }
        
        /// <summary>
        /// Parents saved by RevealUnseenCharacters so FinishRevealUnseenCharacters can restore
        /// them.
        /// </summary>
        Transform csbParent0;
        Transform infoParent0;

        /// <summary>
        /// Moves the info group down 10 world units and under revealParent, then appends one
        /// sub-sequence per new frame, last to first. Each pops the frame in large at revealParent,
        /// plays confetti, raises the info group with that NPC's text, shrinks back and parks the
        /// frame under tempRevealParent. The loop runs backwards and startIndex is the lowest new
        /// index, so the start frame is revealed last and its text stays up.
        /// </summary>
        public Sequence RevealUnseenCharacters()
        {
            var dictionary = SaveManager.Instance.Story;
            continueButton.alphaGroup.Alpha = 0;

            var seq = DOTween.Sequence();

            infoParent0 = infoGroup.parent;
            infoGroup.gameObject.SetActive(true);
            infoGroup.Translate(0, -10, 0, Space.World);
            infoGroup.SetParent(revealParent.transform, true);
            for (int i = layoutGroup.items.Count - 1; i >= 0; --i)
            {
                var csb = layoutGroup.items[i];
                if (!csb.isNew)
                    continue;

                csb.gameObject.SetActive(false);
                var csbt = csb.transform;
                // Overwritten on each pass; all new frames were created under
                // layoutGroup.transform, so the last value is used for all of them.
                csbParent0 = csbt.parent;
                var parent = revealParent;
                var targ = layoutGroup.targets[i];

                // Marks the NPC as seen when the sequence is built, not when its reveal plays.
                SaveManager.Instance.SeeNPC(csb.data.id);
                var seq2 = DOTween.Sequence()
                    .AppendCallback(() =>
                    {
                        newCharacterEvent.Post(csb.gameObject);
                        var trans = csbt.transform;
                        trans.SetParent(revealParent, false);
                        // Resets revealParent for each frame: it starts at scale 2 and y 2, tweens
                        // to 1.5 with revealCurve, then to scale 1 and y 0.
                        revealParent.localScale = new Vector3(2f, 2f, 1);
                        revealParent.localPosition = new Vector3(0, 2f, 0);
                        csb.gameObject.SetActive(true);
                        SetNPCText(csb.data);
                    })
                    .Append(parent
                        .DOScale(new Vector3(1.5f, 1.5f, 1f), 0.458f)
                        .SetEase(revealCurve))
                    .InsertCallback(0.417f, confetti.Play)
                    .Insert(0.542f, infoGroup.DOLocalMoveY(10, 0.292f).SetRelative().SetEase(Ease.OutExpo))
                    .Insert(0.917f, parent.DOScale(1, 0.333f).SetEase(Ease.InExpo))
                    .Join(parent.DOLocalMoveY(0, 0.333f).SetEase(Ease.InExpo))
                    .AppendCallback(() =>
                    {
                        csbt.SetParent(tempRevealParent, true);
                    });

                // Each frame except the start one then waits 1 s, moves to its layout target and
                // drops the info group 10 units so the next reveal can raise it again.
                if (i != startIndex)
                {
                    seq2
                        .AppendInterval(1)
                        .Append(csbt.DOLocalMove(targ.position, 0.333f))
                        .Join(csbt.DOLocalRotateQuaternion(targ.rotation, 0.333f))
                        .Join(csbt.DOScale(targ.scale, 0.333f))
                        .Join(infoGroup.DOLocalMoveY(-10, 0.333f).SetRelative().SetEase(Ease.InExpo))
                        .AppendInterval(0.5f)
                    ;
                }

                seq.Append(seq2);
            }

            return seq;
        }

        /// <summary>
        /// Runs after the reveal and slide-in. It puts new frames back under their saved parent and
        /// the info group under its old parent, keeping world positions, then clears the saved
        /// parents.
        /// </summary>
        public void FinishRevealUnseenCharacters()
        {
            foreach(var csb in layoutGroup.items)
            {
                if(csb.isNew)
                {
                    csb.transform.SetParent(csbParent0);
                }
            }
            infoGroup.SetParent(infoParent0, true);
            csbParent0 = null;
            infoParent0 = null;
        }

        /// <summary>
        /// The bubble and continue button fade in with the move-on button only when a character
        /// with an event is selected.
        /// </summary>
        public Sequence FadeInMoveOnButtonAndSymbolsAndContinueButton()
        {
            var s = DOTween.Sequence()
                .Append(buttonAlphaGroup.DOFade(1, ad.moveOnButtonFadeInDuration));
            if (selectedEvent != null)
            {
                s
                    .Join(BubbleIn())
                    .Join(continueButton.FadeIn(0.2f));
            }
            return s;
        }

        /// <summary>
        /// Hides the bubble at once, then fades in the header text and raises topStuff back to y 0
        /// after the drop made in PreInit.
        /// </summary>
        public Sequence FadeAndSlideLocationDescription()
        {
            BubbleOut().Complete();
            locationTitleText.color = ColorHelpers.SetAlpha(Color.black, 0f);
            return DOTween.Sequence()
                .Append(textAlphaGroup.DOFade(1, ad.infoTextFadeInDuration))
                .Join(locationDescriptionText.DOFade(1, ad.infoTextFadeInDuration))
                .Join(locationTitleText.DOFade(1, ad.infoTextFadeInDuration))
                .Join(topStuff.DOLocalMoveY(0, ad.infoTextMoveUpDuration));
        }

        public Sequence PlayDefaultIntro()
        {
            var s = FadeAndSlideLocationDescription();
            // With no characters, only the buttons fade in after the header.
            if (choices.Count == 0)
                return s.Append(buttonAlphaGroup.DOFade(1, ad.moveOnButtonFadeInDuration));
            else
                return s
                    .Append(AnimateAllCharacterButtons())
                    .Append(FadeInMoveOnButtonAndSymbolsAndContinueButton());
        }

        /// <summary>
        /// Same as PlayDefaultIntro but skips the header fade, which has already been shown.
        /// </summary>
        public Sequence PlayNewCharacterIntroReturningFromEvent()
        {
            var s = DOTween.Sequence()
                .Append(AnimateAllCharacterButtons())
                .Append(FadeInMoveOnButtonAndSymbolsAndContinueButton());
            return s;
        }

        public Sequence AnimateAllCharacterButtons()
        {
            var seq = DOTween.Sequence();
            // Reveal path: a 0.5 s pause, the new-character reveal, the slide-in of the other
            // frames, then a callback to restore parents.
            if (unseenCharacters)
            {
                seq.AppendInterval(0.5f)
                   .Append(RevealUnseenCharacters())
                   .Append(SlideInCharactersAndInfoGroup())
                   .AppendCallback(FinishRevealUnseenCharacters);
            }
            else
            {
                seq.Append(SlideInCharactersAndInfoGroup());
            }
            return seq;
        }

        /// <summary>
        /// index is this NPC's position in choices, captured by the click listener. sortingOrder
        /// -index draws earlier frames above later ones.
        /// </summary>
        void AddCharacter(NPCData npc, EventData eventData, bool obituary, bool isNew)
        {
            // Obituary NPCs reuse the prebuilt obituary frame; every other NPC gets a new frame
            // under the layout group.
            var frame = obituary ? obituaryButton : Instantiate(framePrefab, layoutGroup.transform, false);
            var index = choices.Count;
            frame.sortingGroup.sortingOrder = -index;
            frame.button.onClick.AddListener(() => SelectCharacter(index));
            var npcView = Instantiate(SaveManager.Instance.story.GetPortraits(npc).GetAsset<GameObject>(), frame.characterParent, false).GetComponent<NPCView>();
            npcView.SetSprite(ExpressionType.Neutral);
            frame.Init(npc, npcView, locationData.portraitBacking, isNew);
            // An NPC already seen mad shows the mad face and loses its event, so it cannot be
            // chosen and its frame is desaturated.
            if (SaveManager.Instance.IsSeenMad(npc.id))
            {
                npcView.SetSprite(ExpressionType.Mad);
                eventData = null;
            }
            if (eventData == null)
                frame.SetMaterials(desaturateMaterial);
            choices.Add(new Choice
            {
                frame = frame,
                npcData = npc,
                eventData = eventData
            });
        }

        void SetNPCText(NPCData npc)
        {
            var sm = SaveManager.Instance;
            characterNameText.text = sm.Story.GetNPCName(npc);
            characterDescriptionText.text = sm.Story.GetDescription(npc.id);
        }

        /// <summary>
        /// Fills the symbol bubble and its tooltip from the preview card of the event's deck for
        /// the current cycle.
        /// </summary>
        void UpdateBubble(EventData eventData)
        {
            CardDef preview = eventData.GetDeck(SaveManager.Instance.Cycle).preview;
            symbolsFitter.SetAndFit(preview.GetSymbolString());
            bubbleTrigger.text = CardView.GetSymbolTooltip(preview);
        }

        /// <summary>
        /// Handles a click on frame index. It builds a text transition for one of three cases and
        /// runs the layout slide with the bubble hidden. With an event, it restores the info
        /// backing's color, fades in continue and refreshes and shows the bubble; without one, it
        /// desaturates and hides continue.
        /// </summary>
        void SelectCharacter(int index)
        {
            var info = choices[index];
            var npc = info.npcData;
            var eventData = selectedEvent = info.eventData;
            var obituary = info.frame == obituaryButton;
            // Stops any earlier selection's sequence, tagged with this by SetTarget below, so
            // rapid clicks do not overlap.
            DOTween.Kill(this);
            characterDescriptionText.color = Color.black;
            var textSequence = DOTween.Sequence();
            if (obituary)
            {
                // Obituary: the info group slides out and the text is left unchanged.
                textSequence.Append(infoGroup.DOLocalMoveY(infoSlideOutY, ad.characterTextFadeOutDuration));
                    
            }
            else
            {
                // Coming back from the obituary: the text is hidden and replaced at once while the
                // group slides back, then faded in below.
                if (wasObituary)
                {
                    characterNameText.alpha = 0f;
                    characterDescriptionText.color = Color.clear;
                    SetNPCText(npc);
                    textSequence.Append(infoGroup.DOLocalMoveY(infoDefaultY, ad.characterTextFadeOutDuration));
                }
                else
                {
                    textSequence
                        .Append(characterNameText.DOFade(0, ad.characterTextFadeOutDuration))
                        .Join(characterDescriptionText.DOUnreveal(10, ad.characterTextFadeOutDuration))
                        .AppendCallback(() =>
                        {
                            // Swaps the text only after the old text is hidden, and regenerates
                            // the mesh so the reveal works on the new text.
                            characterDescriptionText.color = Color.clear;
                            SetNPCText(npc);
                            characterDescriptionText.ForceMeshUpdate();
                        })
                    ;
                }
                textSequence
                  .Append(characterNameText.DOFade(1, ad.characterTextFadeInDuration))
                  .Join(characterDescriptionText.DOReveal(10, ad.characterTextFadeInDuration))
                ;
            }
            var seq = layoutGroup.Layout(index, ad.characterButtonSlideDuration, ad.characterButtonUnselectedDelay)
                .InsertCallback(0, () =>
                {
                    ad.slideEvent.Post(gameObject);
                })
                .Insert(0, textSequence)
                .Insert(0, BubbleOut())
                ;
            if (eventData != null)
            {
                continueButton.interactable = true;
                seq
                    .Insert(0, infoBacking.material.DOFloat(0, "_Desaturation", 1))
                    .Insert(0, continueButton.FadeIn(0.5f))
                    .InsertCallback(ad.symbolBubbleFadeInDelay - float.Epsilon, () => UpdateBubble(eventData))
                    .Insert(ad.symbolBubbleFadeInDelay, BubbleIn())
                ;
            }
            else
            {
                continueButton.interactable = false;
                seq
                    .Insert(0, infoBacking.material.DOFloat(0.95f, "_Desaturation", 1))
                    .Insert(0, continueButton.FadeOut(0.5f))
                ;
            }
            // Tags the whole sequence so the next SelectCharacter call or ChooseEventAsync's
            // finally can kill it.
            seq.SetTarget(this);
            // Updated after the sequence is built so the next call knows whether this selection
            // was the obituary.
            wasObituary = obituary;
        }

        /// <summary>
        /// Waits for continue (result 0) or move on (result 1). On continue with a newly mad NPC,
        /// it records the mad state and clears that choice's event. It plays the refusal animation
        /// and waits for another click, repeating as needed. Then it clears highlights and
        /// tooltips, disables both buttons and returns null for move on or selectedEvent for
        /// continue.
        /// </summary>
        public async UniTask<EventData> ChooseEventAsync(System.Threading.CancellationToken ct)
        {
            moveOnButton.interactable = true;
            Tween buttonAnimation = null;
            // When no character offers an event, the move-on highlight turns on after 0.5 s.
            if (choices.All(c => c.eventData == null))
            {
                buttonAnimation = DOVirtual.DelayedCall(0.5f, () =>
                {
                    moveOnHighlight.SetHighlighted(true);
                });
            }
            try
            {
                int result = await UniTask.WhenAny(
                    continueButton.OnClickAsync(ct),
                    moveOnButton.OnClickAsync(ct));
                while (result == 0 && SaveManager.Instance.IsNewlyMad(selectedEvent.npc))
                {
                    SaveManager.Instance.SeeMad(selectedEvent.npc.id);
                    var index = choices.FindIndex(c => c.npcData == selectedEvent.npc);
                    var info = choices[index];
                    // Choice is a struct, so the edited copy is written back into the list.
                    info.eventData = null;
                    choices[index] = info;
                    var frame = info.frame;
                    continueButton.interactable = false;
                    // Refusal timeline: at 0 s the face turns mad, continue and the bubble fade
                    // and the description hides. At 0.208 s the frame shrinks to 0.875 and drops 1
                    // unit. At 0.292 s a sound plays, the strike animation plays enlarged 1.3× and
                    // the frame shakes. At 0.542 s it desaturates, and at 0.833 s it recovers
                    // while the backing desaturates to 0.95. The description is then re-shown.
                    await DOTween.Sequence()
                      .AppendCallback(() => frame.npcView.SetSprite(ExpressionType.Mad))
                      .Append(continueButton.FadeOut(0.125f))
                      .Join(BubbleOut())
                      .Join(characterDescriptionText.DOUnreveal(10, ad.characterTextFadeOutDuration))
                      .Insert(0.208f, frame.transform.DOScale(0.875f, 0.083f).SetEase(Ease.InQuad))
                      .Join(frame.transform.DOLocalMoveY(-1f, 0.083f).SetEase(Ease.InQuad))
                      .InsertCallback(0.292f, () => 
                      {
                          Sound.Play_UI_char_refuse_to_speak(gameObject);
                          frame.npcView.strikeAnimation.transform.localScale *= 1.3f;
                          frame.npcView.strikeAnimation.Play();
                      })
                      .Join(frame.transform.DOShakePosition(0.458f, 0.4f, 20))
                      .InsertCallback(0.542f, () => frame.SetMaterials(desaturateMaterial))
                      .Insert(0.833f, frame.transform.DOScale(1f, 0.208f).SetEase(Ease.InExpo))
                      .Join(frame.transform.DOLocalMoveY(0f, 0.208f).SetEase(Ease.InExpo))
                      .Join(infoBacking.material.DOFloat(0.95f, "_Desaturation", 0.208f))
                        .AppendCallback(() =>
                        {
                            characterDescriptionText.color = Color.clear;
                            SetNPCText(selectedEvent.npc);
                        })
                        .Append(characterDescriptionText.DOReveal(10, ad.characterTextFadeInDuration))
                      .Async();
                    result = await UniTask.WhenAny(
                        continueButton.OnClickAsync(ct),
                        moveOnButton.OnClickAsync(ct));
                }
                
                // Reached with result 1, or result 0 once the selected NPC is not newly mad.
                moveOnHighlight.SetHighlighted(false);

                var tooltip = moveOnButton.GetComponent<TooltipTrigger>();
                if (tooltip != null)
                {
                    tooltip.SetActive(false);
                    tooltip.Hide();
                }
                // Both tooltips are hidden because endCycleButton may have replaced moveOnButton
                // in Init.
                tooltip = endCycleButton.GetComponent<TooltipTrigger>();
                if (tooltip != null)
                {
                    tooltip.SetActive(false);
                    tooltip.Hide();
                }
                buttonAnimation?.Kill();

                continueButton.interactable = false;
                moveOnButton.interactable = false;

                // Result 1 is move on, which returns no event.
                if (result == 1)
                    return null;
                else
                    return selectedEvent;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            finally
            {
                // Runs on return and on cancellation, stopping any selection sequence still tagged
                // with this.
                DOTween.Kill(this);
            }
        }

        /// <summary>
        /// Title is centered at 0; width is half its preferred width. The icon goes left and both
        /// buttons right, each offset by its own half-width plus spacing. Example: a 4-wide title,
        /// icon extent 0.5 and spacing 0.5 put the icon at x -3.
        /// </summary>
        void LayoutTop()
        {
            float width = locationTitleText.GetPreferredValues().x * 0.5f;
            locationIcon.transform.localPosition = new Vector3(-width - locationIcon.bounds.extents.x - topRowSpacing, 0, 0);
            float moveOnButtonWidth = moveOnButton.animationTarget.GetComponent<SpriteRenderer>().bounds.extents.x;
            moveOnButton.transform.localPosition = new Vector3(width + moveOnButtonWidth + topRowSpacing, 0, 0);
            float endCycleButtonWidth = endCycleButton.animationTarget.GetComponent<SpriteRenderer>().bounds.extents.x;
            endCycleButton.transform.localPosition = new Vector3(width + endCycleButtonWidth + topRowSpacing, 0, 0);
        }

        Sequence BubbleIn()
        {
            // Killing tweens targeted at the bubble stops a running fade out; the new sequence is
            // tagged with bubble so the next call can kill it too.
            DOTween.Kill(bubble);
            return DOTween.Sequence().Append(bubble.DOFade(1, ad.symbolBubbleFadeInDuration))
                .Join(bubble.transform.DOScale(Vector3.one, ad.symbolBubbleFadeInDuration).SetEase(Ease.OutBack))
                .SetTarget(bubble);
        }

        Sequence BubbleOut()
        {
            // Hides the bubble to alpha 0 and scale 0.3, killing any fade in still running.
            DOTween.Kill(bubble);
            return DOTween.Sequence().Append(bubble.DOFade(0, ad.symbolBubbleFadeOutDuration))
                .Join(bubble.transform.DOScale(Vector3.one * 0.3f, ad.symbolBubbleFadeOutDuration).SetEase(Ease.InBack))
                .SetTarget(bubble);
        }
    }
}

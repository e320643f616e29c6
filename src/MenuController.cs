/*
 * Runs the in-game menu overlay. Init must run before the other members: it stores the save, fills
 * the resolution list, wires the ability buttons, copies stored settings into the controls and
 * parks both layers off-screen. Show slides the layers in and then does one of two things: it
 * opens only the settings page, or it builds character, card, item and calendar content from the
 * save. Hide slides the layers out, destroys that content if it was built, and deactivates the
 * object. InitMasking caches renderers once content exists, EnableMasking switches them to the
 * sprite mask when the slide-in ends, and DisableMasking reverts them on close.
 */
using UnityEngine;
using UnityEngine.Rendering;
using TMPro;
using System;
using Ink.Runtime;
using UniRx.Async;
using AK.Wwise;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using Event = AK.Wwise.Event;

namespace Mivitec
{
    public class MenuController : MonoBehaviour
    {
        [Header("General")]
        public MenuTab[] tabs;
        /// <summary>
        /// The tabs array must hold settings, cards, items and calendar at indices 0 to 3, because
        /// these properties read fixed slots.
        /// </summary>
        private MenuTab SettingsTab { get { return tabs[0]; } }
        private MenuTab CardsTab { get { return tabs[1]; } }
        private MenuTab ItemsTab { get { return tabs[2]; } }
        private MenuTab CalendarTab { get { return tabs[3]; } }
        public MenuTab activeTab;
        public float openCloseDuration = 0.375f;
        public GameObject background;
        public Transform foreground;
        /// <summary>
        /// Open x position of the foreground; Init and Hide park it at 40, and Show tweens it to
        /// this value.
        /// </summary>
        private float foregroundX = 3.89f;
        /// <summary>
        /// On an animated tab switch, the new page starts this far up and slides to 0, while the
        /// old page slides to minus this value.
        /// </summary>
        public float pageSwitchY = 20f;

        [Header("Settings")]
        public TogglePlus tutorialsToggle;
        public TogglePlus tooltipsToggle;
        public SpriteSlider musicSlider;
        public SpriteSlider sfxSlider;
        public TogglePlus muteInBackgroundToggle;
        public TogglePlus vsyncToggle;
        public TextMeshPro resolutionText;
        public TogglePlus windowedToggle;
        public TogglePlus fastTextToggle;
        public TogglePlus screenShakeToggle;
        private Vector2Int[] resolutions;
        private int resolutionIndex;
        public GameObject quitGroup;

        [Header("Profiles")]
        public CharacterIcon characterIconPrefab;
        public GridPage charactersGrid;
        public Sprite truckIcon;
        public MasterSymbolData symbolData;

        [Header("Cards")]
        public CardViewGrid grid;
        public AbilityButton[] abilityButtons;

        [Header("Items")]
        public QuestItemView itemPrefab;
        public GridPage itemsGrid;
        public QuestItem locketData;

        [Header("Calendar")]
        public GameObject calendarGroup;
        public Calendar calendarPrefab;

        private int blipCount;

        private int itemPage;
        private List<string> itemIds;

        public SaveManager save;
        public Transform pagesParent;

        public Material defaultTextMaterial;
        public Material maskableTextMaterial;
        public GameObject transitionInputBlocker;
        public SpriteMask mask;

        public Event openEvent;
        public Event closeEvent;
        public Event slideSideEvent;
        public Event slideUpEvent;

        /// <summary>
        /// Show sets this and Hide reads it; Hide only tears down built tab content when it is
        /// false.
        /// </summary>
        private bool settingsMode;

        /// <summary>
        /// InitMasking fills these caches, and EnableMasking and DisableMasking walk them; they
        /// include inactive children under pagesParent.
        /// </summary>
        private List<SpriteRenderer> srCache = new List<SpriteRenderer>(500);
        private List<TextMeshPro> textCache = new List<TextMeshPro>(500);
        /// <summary>
        /// Reused buffer for one NPC's event history; it is cleared before each fill so counts
        /// never mix between NPCs.
        /// </summary>
        private List<EventHistory> playedEvents = new List<EventHistory>(20);

        /// <summary>
        /// Set in Init and read by the static SlideSubpage, which therefore needs Init to have run.
        /// </summary>
        private static MenuController instance;

        public void Init(SaveManager save)
        {
            instance = this;

            this.save = save;

            // Screen.resolutions can list one size several times at different refresh rates;
            // Distinct keeps one entry per width and height, in first-seen order.
            resolutions = Screen.resolutions.Select(r => new Vector2Int(r.width, r.height)).Distinct().ToArray();
            var curr = new Vector2Int(Screen.width, Screen.height);
            // The current window size selects its own entry, so 1280x720 at position 2 gives index
            // 2; a size not in the list falls back to the last entry.
            var i = Array.IndexOf(resolutions, curr);
            if (i >= 0) resolutionIndex = i;
            else resolutionIndex = resolutions.Length - 1;
            resolutionIndex = Mathf.Clamp(resolutionIndex, 0, resolutions.Length - 1);
            UpdateResolutionText(resolutionIndex);

            // Button 0 gets no listener. Each later button i plays GetTutorialType(i), held in a
            // per-iteration local so every lambda keeps its own value.
            for (var i2 = 1; i2 < abilityButtons.Length; i2++)
            {
                var tutorial = Card.GetTutorialType(i2);
                abilityButtons[i2].button.onClick.AddListener(() => TutorialVideo.Instance.Play(tutorial, 1000, 500).Forget());
            }

            // Quality level 1 stands for vsync on, matching ToggleVsync, which only ever sets
            // level 1 or 0.
            vsyncToggle.IsOn = QualitySettings.GetQualityLevel() == 1;
            windowedToggle.IsOn = !Screen.fullScreen;

            tutorialsToggle.IsOn = Settings.Tutorials;
            tooltipsToggle.IsOn = Settings.Tooltips;
            musicSlider.Value = Settings.MusicVolume;
            sfxSlider.Value = Settings.SFXVolume;
            muteInBackgroundToggle.IsOn = Settings.MuteInBackground;
            fastTextToggle.IsOn = Settings.TextAnimation;
            screenShakeToggle.IsOn = Settings.ScreenShake;

            // Parks both layers off-screen; Show tweens the background to 0 and the foreground to
            // foregroundX.
            background.transform.SetLocalX(-40);
            foreground.SetLocalX(40);
        }

        /// <summary>
        /// The instant flag only affects hiding; Show always animates.
        /// </summary>
        public void Toggle(bool show, bool instant)
        {
            if (show) Show();
            else Hide(instant);
        }

        public void Show()
        {
            openEvent.Post(gameObject);

            gameObject.SetActive(true);
            quitGroup.SetActive(true);

            // Input stays blocked until the whole open sequence ends, including calendar
            // animations appended later in Show. Masking can turn on at that point because
            // InitMasking has already filled the caches synchronously.
            transitionInputBlocker.SetActive(true);
            var seq = DOTween.Sequence().Append(background.transform.DOLocalMoveX(0, openCloseDuration)).Join(foreground.DOLocalMoveX(foregroundX, openCloseDuration).SetEase(Ease.OutQuart)).OnComplete(() =>
            {
                transitionInputBlocker.SetActive(false);
                EnableMasking();
            });

            // Only settings are shown on the title screen or outside the flow states between
            // Tutorial2 and End. In that case no tab content is built, and Hide skips tearing
            // it down.
            var flag = Bootstrap.Instance.inTitle || !(save.flowState > FlowState.Tutorial2 && save.flowState < FlowState.End);
            if (flag)
            {
                settingsMode = true;
                SetPageActive(SettingsTab, true);

                // Hiding every tab button leaves the settings page as the only reachable page.
                foreach (var tab in tabs)
                    tab.gameObject.SetActive(false);

                if (Bootstrap.Instance.inTitle)
                    quitGroup.SetActive(false);

                // The caches are still needed here because the open sequence calls EnableMasking
                // when it completes.
                InitMasking();

                return;
            }

            settingsMode = false;
            foreach (var tab in tabs)
                tab.gameObject.SetActive(true);

            playedEvents.Clear();
            _ = ScriptableSingleton<MasterEventData>.Instance;
            var npcData = ScriptableSingleton<MasterNPCData>.Instance;

            // An NPC whose id is in this list gets no location sticker, even when its location is
            // known.
            var keys = save.HiddenNPCs;
            var seen = save.seen;

            foreach (var id in seen)
            {
                playedEvents.Clear();
                var data = npcData.Get(id);
                var name = save.story.GetNPCName(id);
                save.GetPlayedEvents(id, playedEvents);
                var loc = save.story.GetKnownNPCLocation(id);
                // The description line is set only when a location is known; the "home" id shows a
                // fixed place name instead of the location's own name.
                string extraDesc = null;
                if (loc != null)
                {
                    var locString = loc.id == "home" ? "Bartow" : loc.locationName;
                    extraDesc = $"Currently in <b>{locString}</b>.";
                }

                var icon = (loc == null || keys.ContainsItemNamed(data.id)) ? null : loc.sticker;
                // The "dog" id always uses the truck icon and its own description, whatever its
                // location, and its location icon is then scaled to 0.9.
                if (data.id == "dog")
                {
                    icon = truckIcon;
                    extraDesc = "Currently snoozing in your <b>truck</b> cab.";
                }

                // The preview card of this cycle's deck supplies the tooltip text and the input
                // and output symbol sprites; the concordance and discordance counts come from the
                // NPC's played events.
                var preview = data.GetDeck(save.Cycle).preview;
                var iconInstance = Instantiate(characterIconPrefab).Init(name, data.headshot, data.desc + "\n" + CardView.GetSymbolTooltip(preview), icon, extraDesc, ListEventHistoryExtensions.GetConcordanceCount(playedEvents), ListEventHistoryExtensions.GetDiscordanceCount(playedEvents), symbolData.Get(preview.input).sprite, symbolData.Get(preview.output).sprite);
                if (data.id == "dog") iconInstance.locationIcon.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                charactersGrid.Add(iconInstance.transform);
            }

            _ = ScriptableSingleton<MasterNPCData>.Instance.ActiveCount;
            _ = save.seen.Count;
            // Active NPCs not yet seen are added after all seen ones, as blank placeholders that
            // use only the unseen sprite; the set makes each membership check constant time.
            var seenSet = new HashSet<string>(save.seen);
            foreach (var data in ScriptableSingleton<MasterNPCData>.Instance.data.Where(d => d.active && !seenSet.Contains(d.id)))
            {
                var unseenIconInstance = Instantiate(characterIconPrefab).Init(null, data.unseen, null, null, null, 0, 0, null, null);
                unseenIconInstance.SetUnseen();
                charactersGrid.Add(unseenIconInstance.transform);
            }

            // Layout runs once after every icon is added, and then the grid opens on page 0.
            charactersGrid.Layout();
            charactersGrid.SetPage(0, true);

            // The tuple holds the card list plus two values passed to StackFatigue; the cards are
            // added first, then stacked, then laid out.
            var deck = save.GetStackedFatigueDeck();
            var list = deck.Item1;
            var fatigueIt = deck.Item2;
            var fatigueIx = deck.Item3;
            grid.AddRange(list, null, "Menu Card");
            grid.StackFatigue(fatigueIt, fatigueIx);
            grid.Layout(true);

            // Ability buttons from index 1 upward are shown only when the save has the matching
            // tutorial flag, using the same indices wired in Init.
            for (var i = 1; i < abilityButtons.Length; i++)
            {
                var tutorial = Card.GetTutorialType(i);
                abilityButtons[i].SetActive(SaveManager.Instance.HasTutorialFlag(tutorial));
            }

            itemIds = save.GetInventory();

            // Once the story has visited this path at least once, the locket item is placed before
            // all inventory items.
            var hasLetter = save.story.story.state.VisitCountAtPathString("event_elias_home.exit") > 0;
            if (hasLetter)
            {
                var iv = Instantiate(itemPrefab);
                iv.Init(locketData);
                // Item sprites use the same "Menu Card" sorting layer as the card grid.
                iv.spriteRenderer.sortingLayerName = "Menu Card";
                itemsGrid.Add(iv.transform);
            }

            foreach (var id in itemIds)
            {
                var itemView = Instantiate(itemPrefab);
                var data = ScriptableSingleton<MasterItemData>.Instance.Get(id);
                itemView.Init(data);
                itemView.spriteRenderer.sortingLayerName = "Menu Card";
                itemsGrid.Add(itemView.transform);
            }

            itemsGrid.Layout();
            itemsGrid.SetPage(0, true);

            // The calendar tab is the page shown on opening, switched in instantly without a
            // slide.
            SetPageActive(CalendarTab, true);
            // The calendar becomes a child of calendarGroup; Hide destroys child 0 and expects
            // this instance there.
            var calInstance = Instantiate(calendarPrefab, calendarGroup.transform, false);
            var escaped = !(save.Story.story.state.VisitCountAtPathString("event_nadine_welcome.sequence_0_start") <= 0);
            // The next-cycle animation plays only if the story has visited this path and the save
            // has not recorded seeing it. Marking it seen stops it replaying on later opens.
            // Appended animations run after the slide-in and delay the input unblock.
            var animateCycle = !save.HasSeenCalendarAnim() && escaped;
            var showSticker = calInstance.Init(save.Cycle, save.Time, escaped, animateCycle);
            if (animateCycle)
            {
                seq.Append(calInstance.AnimateNextCycle());
                save.SetSeenCalendarAnim();
            }
            if (showSticker)
                seq.Append(calInstance.CurrentPage.DoStickerAnimation());

            // Runs after all content is built, so the caches include the new renderers and texts.
            InitMasking();
        }

        /// <summary>
        /// Slides both layers back to their parked positions, then runs one callback. Outside
        /// settings mode the callback tears down built content; in every case it clears tab
        /// highlights, resets and hides the active page, unblocks input, restores masking and
        /// deactivates the menu. With instant set, Complete(true) runs the whole sequence and
        /// callback at once, and no close sound is posted.
        /// </summary>
        public void Hide(bool instant)
        {
            transitionInputBlocker.SetActive(true);
            var q = DOTween.Sequence().Append(background.transform.DOLocalMoveX(-40, openCloseDuration)).Join(foreground.DOLocalMoveX(40, openCloseDuration).SetEase(Ease.OutQuart)).AppendCallback(() =>
            {
                if (!settingsMode)
                {
                    Destroy(calendarGroup.transform.GetChild(0).gameObject);
                    grid.Hide();
                    itemsGrid.Clear();
                    charactersGrid.Clear();
                }
                foreach (var tab in tabs)
                {
                    tab.highlight.gameObject.SetActive(false);
                }
                ResetActiveTab();
                activeTab?.page.SetActive(false);
                activeTab = null;

                transitionInputBlocker.SetActive(false);

                DisableMasking();

                gameObject.SetActive(false);
            });

            if (instant)
                q.Complete(true);
            else
                closeEvent.Post(gameObject);
        }

        /// <summary>
        /// Passing true to GetComponentsInChildren includes inactive objects, so pages not
        /// currently shown are cached too.
        /// </summary>
        public void InitMasking()
        {
            srCache.Clear();
            pagesParent.GetComponentsInChildren(true, srCache);

            textCache.Clear();
            pagesParent.GetComponentsInChildren(true, textCache);
        }

        /// <summary>
        /// Every cached sprite becomes visible only inside the mask, and every cached text takes
        /// the maskable shared material.
        /// </summary>
        public void EnableMasking()
        {
            mask.gameObject.SetActive(true);
            foreach (var props in srCache)
                props.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            foreach (var tmp in textCache)
                tmp.fontSharedMaterial = maskableTextMaterial;
        }

        public void DisableMasking()
        {
            mask.gameObject.SetActive(false);
            foreach (var props in srCache)
                props.maskInteraction = SpriteMaskInteraction.None;
            foreach (var tmp in textCache)
                tmp.fontSharedMaterial = defaultTextMaterial;
        }

        /// <summary>
        /// Reverses what SetPageActive did to the tab: highlight off, button enabled, shifted back
        /// by 0.5 on x, and sorting order restored from the value cached in MenuTab.Awake.
        /// </summary>
        private void ResetActiveTab()
        {
            if (activeTab != null)
            {
                activeTab.highlight.SetHighlighted(false);
                activeTab.button.interactable = true;
                activeTab.button.transform.Translate(0.5f, 0, 0, Space.Self);
                activeTab.sortingGroup.sortingOrder = activeTab.cachedSortingOrder;
            }
        }

        /// <summary>
        /// The slide direction is the sign of the index change. From index 0 to 1 the sign is 1, so
        /// the next page enters from 38.4 to 0 while the current page leaves to -38.4. Mathf.Sign
        /// returns 1 for zero, so equal indices slide the same way. The caller must activate
        /// nextPage, and input unblocks when the longer outgoing tween ends.
        /// </summary>
        public static void SlideSubpage(Transform currPage, Transform nextPage, int currPageIndex, int nextPageIndex)
        {
            instance.transitionInputBlocker.SetActive(true);

            var dir = Mathf.Sign(nextPageIndex - currPageIndex);
            nextPage.SetLocalX(38.4f * dir);
            nextPage.DOLocalMoveX(0, 0.3f);
            instance.slideSideEvent.Post(currPage.gameObject);

            currPage.DOLocalMoveX(38.4f * -dir, 0.333f).OnComplete(() =>
            {
                currPage.gameObject.SetActive(false);
                instance.transitionInputBlocker.SetActive(false);
            });
        }

        /// <summary>
        /// ResetActiveTab runs first, so each tab button carries at most one -0.5 shift. The
        /// animated path reads activeTab.page, so it needs a tab that is already active; DOKill
        /// stops any running slide on either page before a new one starts. The chosen tab's sorting
        /// order is raised to 3000.
        /// </summary>
        public void SetPageActive(MenuTab tab, bool instant)
        {
            ResetActiveTab();

            tab.page.SetActive(true);

            if (instant)
            {
                tab.page.transform.SetLocalY(0);
                activeTab?.page.SetActive(false);
            }
            else
            {
                transitionInputBlocker.SetActive(true);
                tab.page.transform.DOKill();
                tab.page.transform.SetLocalY(pageSwitchY);
                tab.page.transform.DOLocalMoveY(0, 0.3f);
                slideUpEvent.Post(tab.page);

                var prevPage = activeTab.page.transform;
                prevPage.DOKill();
                prevPage.DOLocalMoveY(-pageSwitchY, 0.3f).OnComplete(() =>
                {
                    prevPage.gameObject.SetActive(false);
                    transitionInputBlocker.SetActive(false);
                });
            }

            tab.highlight.SetHighlighted(true);
            tab.button.interactable = false;
            tab.button.transform.Translate(-0.5f, 0, 0, Space.Self);
            tab.sortingGroup.sortingOrder = 3000;

            activeTab = tab;
        }

        public void SetPageActiveAnimated(MenuTab tab)
        {
            SetPageActive(tab, false);
        }

        #region Settings

        public void ToggleMuteInBackground(bool on)
        {
            Settings.MuteInBackground = on;
        }
        
        public void ToggleTutorials(bool on)
        {
            Settings.Tutorials = on;
        }

        public void ToggleTooltips(bool on)
        {
            Settings.Tooltips = on;
        }

        public void ToggleFastText(bool on)
        {
            Settings.TextAnimation = on;
        }
        
        public void ToggleScreenShake(bool on)
        {
            Settings.ScreenShake = on;
        }

        /// <summary>
        /// Level 1 means vsync on and level 0 means off, as read back in Init.
        /// </summary>
        public void ToggleVsync(bool on)
        {
            QualitySettings.SetQualityLevel(on ? 1 : 0);
        }
        
        public void ToggleWindowed(bool on)
        {
            Screen.fullScreen = !on;
        }

        /// <summary>
        /// Stores the value in Settings and applies it through Sound at once; SetSFXVolume does the
        /// same for effects.
        /// </summary>
        public void SetMusicVolume(float v)
        {
            var value = v;
            Settings.MusicVolume = value;
            Sound.SetMusicVolume01(value);
        }

        public void SetSFXVolume(float v)
        {
            var value = v;
            Settings.SFXVolume = value;
            Sound.SetSFXVolume01(value);
        }

        /// <summary>
        /// After confirmation, cancels the Bootstrap cancellation token source; declining does
        /// nothing.
        /// </summary>
        public async void QuitToTitle()
        {
            if (await GoHomePopup.Instance.GetConfirmationAsync("Are you sure you want to quit? In-progress conversations will not be saved.", true))
            {
                Bootstrap.Instance.cts.Cancel();
            }
        }

        public async void QuitGame()
        {
            if (await GoHomePopup.Instance.GetConfirmationAsync("Are you sure you want to quit? In-progress conversations will not be saved.", true))
            {
                Bootstrap.Quit();
            }
        }

        /// <summary>
        /// Only updates the index and the label; SetSelectedResolution applies the size.
        /// </summary>
        private void UpdateResolutionText(int index)
        {
            resolutionIndex = index;
            var res = resolutions[index];
            resolutionText.text = $"{res.x} x {res.y}";
        }

        /// <summary>
        /// Wraps forward: with four entries, index 3 goes to 0.
        /// </summary>
        public void NextResolution()
        {
            UpdateResolutionText((resolutionIndex + 1) % resolutions.Length);
        }

        /// <summary>
        /// Steps back through the Mod extension, because C#'s % would give -1 for index 0.
        /// </summary>
        public void PrevResolution()
        {
            UpdateResolutionText((resolutionIndex - 1).Mod(resolutions.Length));
        }

        /// <summary>
        /// Applies the selected size and keeps the current fullscreen state.
        /// </summary>
        public void SetSelectedResolution()
        {
            var res = resolutions[resolutionIndex];
            Screen.SetResolution(res.x, res.y, Screen.fullScreen);
        }

        #endregion
    }

    /// <summary>
    /// Awake stores the sorting group's designed order, so ResetActiveTab can restore it after
    /// SetPageActive raises it to 3000.
    /// </summary>
    public class MenuTab : MonoBehaviour
    {
        public ButtonPlus button;
        public OutlineAnimation highlight;
        public GameObject page;
        public SortingGroup sortingGroup;
        public int cachedSortingOrder;

        private void Awake()
        {
            cachedSortingOrder = sortingGroup.sortingOrder;
        }
    }
}

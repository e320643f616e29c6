// The scene table: for each scene the game loads, the objects the Unity scene holds and the wiring the
// code relies on (references between objects, list entries it indexes, button-to-handler links).
// Everything else is a blank placeholder. Objects are built under inactive roots, wired, then activated.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

namespace Mivitec.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Boot calls this on every start, including after Reset, so the list is cleared first;
        /// otherwise each new boot would append the seven names again and shift the build indices.
        /// </summary>
        public static void Register()
        {
            SceneManager.BuildScenes.Clear();
            // The position in this list is the build index. Boot loads index 0, so "Splash" comes
            // up first, and "Map" is index 3.
            SceneManager.BuildScenes.AddRange(new[] { "Splash", "Title", "Game", "Map", "Store", "Cycle End", "Credits" });
            var b = SceneManager.SceneBuilders;
            // Splash needs no wiring, so its builder is just an activated root holding the
            // controller.
            b["Splash"] = () => Controller<SplashController>("Splash");
            b["Title"] = Title;
            b["Game"] = Game;
            b["Map"] = Map;
            b["Store"] = Store;
            b["Cycle End"] = CycleEnd;
            b["Credits"] = Credits;
        }

        /// <summary>
        /// Each scene builder adds its controller to this inactive root and only calls
        /// SetActive(true) at the end. Until then, Unity holds back Awake and OnEnable on
        /// everything under it, so they run after the wiring is done.
        /// </summary>
        static GameObject Root(string name)
        {
            var g = new GameObject(name);
            g.SetActive(false);
            return g;
        }

        /// <summary>
        /// The child is deactivated before its component is added, so an inactive child's component
        /// does not wake yet. The parent is set with worldPositionStays false, so local position
        /// and scale stay at their defaults. A rect of true gives a RectTransform, which the
        /// timeline needs.
        /// </summary>
        static T Add<T>(Component parent, string name, bool active = true, bool rect = false) where T : Component
        {
            var g = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            g.transform.SetParent(parent.transform, false);
            g.SetActive(active);
            return g.AddComponent<T>();
        }

        /// <summary>
        /// The component keeps its local transform under its new parent. It is returned so calls
        /// can chain, as in Move(...).gameObject.SetActive(false).
        /// </summary>
        static T Move<T>(T c, Component parent) where T : Component
        {
            c.transform.SetParent(parent.transform, false);
            return c;
        }

        /// <summary>
        /// For a ButtonPlus, Clickables only lists the button once it has more than one onClick
        /// listener, and this listener is what puts it over that count.
        /// </summary>
        static ButtonPlus Button(Component parent, string name, UnityAction onClick) => Link(Add<ButtonPlus>(parent, name), onClick);

        static T Link<T>(T button, UnityAction onClick) where T : UnityEngine.UI.Button
        {
            button.onClick.AddListener(onClick);
            return button;
        }

        static void Controller<T>(string scene) where T : Component => Root(scene).AddComponent<T>().gameObject.SetActive(true);

        /// <summary>
        /// The names, labels and handlers arrays are matched by index and must stay in the same
        /// order. Each button sits i * textSpacing up, so Settings (i = 2) is at y = 2 *
        /// textSpacing.
        /// </summary>
        static void Title()
        {
            var t = Root("Title").AddComponent<TitleController>();
            t.bootstrap = MakeBootstrap();
            var names = new[] { "Continue", "StartOver", "Settings", "Credits", "Quit" };
            var labels = new[] { "CONTINUE STORY", "START OVER", "SETTINGS", "CREDITS", "QUIT" };
            var handlers = new UnityAction[] { t.LoadGame, t.StartOver, t.ShowSettings, t.LoadCredits, t.Quit };
            for (int i = 0; i < names.Length; i++) {
                var button = Button(t, names[i], handlers[i]);
                button.transform.localPosition = new Vector3(0, i * t.textSpacing, 0);
                var text = Add<TextMeshPro>(button.animationTarget, "text");
                text.text = labels[i];
                // The highlight starts inactive, like the highlights that Renderers hides on
                // prefabs.
                var highlight = Add<SpriteRenderer>(button, "highlight", false).gameObject.AddComponent<OutlineAnimation>();
                t.buttons.Add(button);
                t.texts.Add(text);
                t.highlights.Add(highlight);
            }
            // Index 1 is "StartOver" in the names array.
            t.startOverButton = t.buttons[1];
            t.logo.sprite = new Sprite();
            Link(t.discordButton, () => t.OpenURL("https://discord.com/"));
            t.gameObject.SetActive(true);
        }

        /// <summary>The title scene's inactive Bootstrap with the global services; TitleController.Awake
        /// activates it.</summary>
        static Bootstrap MakeBootstrap()
        {
            var b = Root("Bootstrap").AddComponent<Bootstrap>();
            // The host's commands build their pointer events from EventSystem.current, and this is
            // the only EventSystem the scenes add.
            b.gameObject.AddComponent<EventSystem>();
            b.inkJson = Resources.Load<TextAsset>("story");
            // Every data singleton but the event data, which Bootstrap initialises on its own.
            b.singletons = typeof(ScriptableSingleton).Assembly.GetTypes()
                .Where(t => typeof(ScriptableSingleton).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(MasterEventData))
                .Select(t => Resources.Load(t.Name, t) as ScriptableSingleton).Where(s => s != null).ToList();
            // The overlay curve is linear from (0,0) to (1,1), so halfway through the transition
            // it returns 0.5.
            b.overlay = Add<OverlayTransition>(b, "overlay", false);
            b.overlay.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            b.tooltip = Add<Tooltip>(b, "tooltip");
            // The text joins the tooltip's alpha group so that it fades with the group. Alpha 0
            // starts the tooltip invisible.
            b.tooltip.alphaGroup.texts.Add(b.tooltip.text);
            b.tooltip.alphaGroup.Alpha = 0;
            b.menu = MakeMenu(b);
            // The menu is assigned before the click handler is linked. Once
            // menuButton.IsMenuShowing is true, Clickables limits its list to this menu's buttons
            // plus the menu button.
            b.menuButton = Add<MenuButton>(b, "menuButton", false);
            b.menuButton.menu = b.menu;
            b.menuButton.tooltip.text = "Menu";
            Link(b.menuButton.button, b.menuButton.ToggleUnity);
            b.popup = Add<GoHomePopup>(b, "popup", false);
            b.tutorialVideo = MakeTutorialVideo(b);
            b.flowMan = Add<FlowMan>(b, "flowMan");
            b.timeline = MakeTimeline(b);
            // Any character prefab reference that is set but lacks an NPCView gets a fresh prefab
            // named after the character.
            Portraits();
            b.overlayText.gameObject.SetActive(false);
            return b;
        }

        static MenuController MakeMenu(Component parent)
        {
            var m = Add<MenuController>(parent, "menu", false);
            // Tab order matters: the Moves below place grids by index (1 cards, 2 items, 3
            // calendar). Reordering these names would put grids on the wrong pages.
            m.tabs = new[] { "settings", "cards", "items", "calendar" }.Select(n => {
                var tab = Add<MenuTab>(m.foreground, n + "Tab");
                Move(tab.page.transform, m.pagesParent).gameObject.SetActive(false);
                Link(tab.button, () => m.SetPageActiveAnimated(tab));
                return tab;
            }).ToArray();
            // No tab is active at the start.
            m.activeTab = null;
            Move(m.charactersGrid, m.tabs[1].page.transform);
            Move(m.grid, m.tabs[1].page.transform);
            Move(m.itemsGrid, m.tabs[2].page.transform);
            Move(m.calendarGroup.transform, m.tabs[3].page.transform);
            // The characters grid gets 3 pages of 3 by 1 (9 slots), and the items grid 3 pages of
            // 2 by 2 (12 slots).
            Pages(m.charactersGrid, 3, 3, 1);
            Pages(m.itemsGrid, 3, 2, 2);
            Cards(m.grid);
            var page = m.tabs[0].page.transform;
            var toggles = new (TogglePlus, UnityAction<bool>)[] {
                (m.tutorialsToggle, m.ToggleTutorials), (m.tooltipsToggle, m.ToggleTooltips),
                (m.muteInBackgroundToggle, m.ToggleMuteInBackground), (m.vsyncToggle, m.ToggleVsync),
                (m.windowedToggle, m.ToggleWindowed), (m.fastTextToggle, m.ToggleFastText), (m.screenShakeToggle, m.ToggleScreenShake) };
            // The button flips its own toggle, and the toggle reports to the menu's handler. With
            // the group cleared, each setting changes independently of the others.
            foreach (var (toggle, handler) in toggles) {
                Link(Move(toggle, page).button, toggle.Toggle);
                toggle.group = null;
                toggle.onValueChanged.AddListener(handler);
            }
            foreach (var (slider, handler) in new (SpriteSlider, UnityAction<float>)[] { (m.musicSlider, m.SetMusicVolume), (m.sfxSlider, m.SetSFXVolume) }) {
                // The width sets how far Command presses along the track: drag 0.5 presses 2 units
                // right of the fill.
                Move(slider, page).width = 4;
                slider.onValueChanged.AddListener(handler);
            }
            Move(m.resolutionText, page);
            Button(page, "prevResolution", m.PrevResolution);
            Button(page, "nextResolution", m.NextResolution);
            Button(page, "applyResolution", m.SetSelectedResolution);
            Move(m.quitGroup.transform, page);
            Button(m.quitGroup.transform, "quitToTitle", m.QuitToTitle);
            Button(m.quitGroup.transform, "quitGame", m.QuitGame);
            // One ability button per effect type; index 0 (None) has none of its own.
            m.abilityButtons = Enum.GetNames(typeof(EffectType)).Select(n => Add<AbilityButton>(m.tabs[1].page.transform, n)).ToArray();
            var calendar = m.calendarPrefab.page;
            // The calendar gets 50 days, named day1 to day50, matching the timeline's 50 main day
            // numbers.
            calendar.days = Enumerable.Range(1, 50).Select(d => Add<CalendarDay>(calendar, "day" + d)).ToArray();
            // Date strips are sized from the day box's sprite.
            calendar.dayPrefab.box.sprite = new Sprite();
            calendar.dateStripPrefab.leftBox.gameObject.SetActive(false);
            calendar.dateStripPrefab.rightBox.gameObject.SetActive(false);
            return m;
        }

        /// <summary>A menu grid of pages of cols x rows, with its page dots and arrows.</summary>
        static void Pages(GridPage g, int pages, int cols, int rows)
        {
            // Each page gets an inactive parent holding a Grid of cols by rows, plus one dot.
            // Every dot shares a single sprite.
            g.parents = new Transform[pages];
            g.grids = new Grid[pages];
            for (int i = 0; i < pages; i++) {
                g.parents[i] = Add<Transform>(g, "page" + (i + 1), false);
                g.grids[i] = Add<Grid>(g.parents[i], "grid");
                g.grids[i].size = new Vector2Int(cols, rows);
            }
            g.blips = Enumerable.Range(1, pages).Select(i => Add<SpriteRenderer>(g.blipParent, "blip" + i)).ToArray();
            g.blipSprites = new[] { new Sprite() };
            // "itemsGrid" becomes "itemsPrev"/"itemsNext". Named would otherwise show a field
            // called "button" under its parent's name, so this keeps the arrows of the two grids
            // apart in the click list.
            var name = g.name.Replace("Grid", "");
            Link(g.leftButton, g.PrevPage).name = name + "Prev";
            Link(g.rightButton, g.NextPage).name = name + "Next";
        }

        static TutorialVideo MakeTutorialVideo(Component parent)
        {
            // The root starts hidden, with the title, description and close button nested under
            // mainGroup inside it.
            var v = Add<TutorialVideo>(parent, "tutorialVideo");
            v.root.SetActive(false);
            Move(v.mainGroup, v.root.transform);
            foreach (var c in new Component[] { v.title, v.description, v.button }) Move(c, v.mainGroup);
            // The rename makes the click list show "closeTutorial" instead of the parent's name.
            v.button.name = "closeTutorial";
            // Entries are indexed by the flag's bit position (Utilities.FlagToIndex): one per TutorialType value.
            v.data = Enum.GetNames(typeof(TutorialType)).Select(n => new TutorialData { clip = new VideoClip { name = n, length = 5 }, title = n, description = "" }).ToArray();
            return v;
        }

        static Timeline MakeTimeline(Component parent)
        {
            // This is built with a RectTransform because Status casts the timeline's transform to
            // RectTransform and reads its anchoredPosition.
            var t = Add<Timeline>(parent, "timeline", false, true);
            t.lastDayTooltip = "The trip ends on this day: you head home.";
            t.mainQuestTooltip = "Your main date is due on this day.";
            // Numbers 1 to 50 go into dayNumbers. Numbers 51 to 56 go into extraNumbers, named
            // day1 to day6 again, and continue the row: d = 53 is "day3" at x = 52 * elementWidth.
            for (int d = 1; d <= 56; d++) {
                var number = Add<DayNumber>(t.daysParent, "day" + (d <= 50 ? d : d - 50));
                number.fatigueTooltip = "A fatigue card is added to your deck on this day.";
                number.transform.localPosition = new Vector3(t.elementWidth * (d - 1), 0, 0);
                (d <= 50 ? t.dayNumbers : t.extraNumbers).Add(number);
            }
            // As many fatigue slots as the cycle has fatigue days.
            var global = Resources.Load<GlobalData>("GlobalData");
            // Each fatigue day in days 1 to 50 adds one locator and one inactive dissolver, so
            // both lists have the same length.
            for (int d = 1; d <= 50; d++)
                if (global.IsFatigueDay(d)) {
                    // The locator only needs a transform, so it is a bare GameObject parented
                    // without moving.
                    t.fatigueCardLocators.Add(new GameObject("fatigueLocator").transform);
                    t.fatigueCardLocators.Last().SetParent(t.fatigueGroup.transform, false);
                    t.fatigueRemoveCards.Add(Add<Dissolver>(t.fatigueGroup.transform, "fatigueRemove", false));
                }
            return t;
        }

        static void Credits()
        {
            // Credits only wires its back button and a website button, then activates.
            var c = Root("Credits").AddComponent<CreditsController>();
            Add<TextMeshPro>(c, "title").text = "CREDITS";
            Link(c.backButton, c.QuitToTitle);
            Button(c, "website", () => c.OpenURL("https://example.com/"));
            c.gameObject.SetActive(true);
        }
    }
}

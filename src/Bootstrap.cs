/*
 * Sets up the game once as a persistent singleton: Awake loads the saved game or creates a new
 * one, builds the flow runner and initializes the shared UI and scene systems. Saves with version
 * 0 run on a legacy Ink story and legacy event data loaded from Resources. While they do, the
 * current data is parked in inkJson0 and masterEventData0 until SetCurrentData swaps it back.
 * LoadInitialScene runs the flow until its token is cancelled, then returns to the title screen
 * and rebuilds the save from disk. The class also drives the saving indicator and toggles the
 * global blur cameras.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using DG.Tweening;
using Ink.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.U2D;
using UnityEngine.Events;


namespace Mivitec
{
    public class Bootstrap : MonoBehaviour
    {
        public bool inTitle = true;
        /// <summary>
        /// Set when the application quits, so a cancellation caused by shutdown doesn't start the
        /// return to the title screen.
        /// </summary>
        public static bool quitting = false;
        public PlayerData playerData;
        public List<ScriptableSingleton> singletons;
        public MasterEventData masterEventData;
        public MasterLocationData masterLocationData;
        public MasterRoadData masterRoadData;
        public MasterItemData masterItemData;
        public MasterCycleData masterCycleData;
        public TextAsset inkJson;
        public List<SpriteAtlas> preloadAtlases;
        public List<Sprite> preloadSprites;
        public OverlayTransition overlay;
        public FlowRunner flow;
        public Tooltip tooltip;
        public MenuController menu;
        public MenuButton menuButton;
        public GoHomePopup popup;
        public TutorialVideo tutorialVideo;
        public FlowMan flowMan;
        public Timeline timeline;
        public TextMeshPro overlayText;
        public MasterSymbolData symbolData;
        public CancellationTokenSource cts;

        /// <summary>
        /// Non-null only while legacy version-0 data is active; these fields then hold the current
        /// story and event data waiting to be restored.
        /// </summary>
        private TextAsset inkJson0;
        private MasterEventData masterEventData0;
        
        public static Bootstrap Instance { get; private set; }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        public static void EditorInit()
        {
            // The invariant culture keeps number and date formatting independent of the player's
            // system locale.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
                Cursor.SetCursor(Resources.Load<Texture2D>("cursor32"), Vector2.zero, CursorMode.Auto);
            LightMan.Reset();
        }
        
        private void OnApplicationQuit()
        {
            quitting = true;
            // Kills every running tween as the application quits.
            DOTween.KillAll();
        }

        public static void Quit()
        {
            Application.Quit();
        }

        private void SetCurrentData()
        {
            // Moves the parked current data back, empties the parking slots, then initializes the
            // restored event data.
            inkJson = inkJson0;
            inkJson0 = null;
            masterEventData = masterEventData0;
            masterEventData0 = null;
            masterEventData.Init();
        }

        public SaveManager ResetAndReinitializeSaveAndFlow()
        {
            // A new save always uses current data, so any active legacy data is swapped back
            // first.
            if (inkJson0 != null)
                SetCurrentData();
            
            // The new save starts with the player's tutorial cards and a newly built story, and it
            // is written to disk at once.
            SaveManager save = SaveManager.Create(playerData.tutorialCards).InitX(GetStory());
            InitializeFlow(save);
            save.Save();
            return save;
        }

        public bool ReinitializeSaveAndFlow()
        {
            SaveManager save;
            // Returns false when no save loads; Awake then falls back to
            // ResetAndReinitializeSaveAndFlow.
            if (SaveManager.Load(out save))
            {
                if (save.version == 0)
                {
                    // A version-0 save still in Tutorial0 is replaced by a new save instead of
                    // running on legacy data.
                    if (save.flowState == FlowState.Tutorial0)
                        save = SaveManager.Create(playerData.tutorialCards);
                    else if (inkJson0 == null)
                    {
                        // Legacy data is loaded only if it is not already active, and the current
                        // story and event data move into the parking slots.
                        TextAsset j = Resources.Load<TextAsset>("Version 0/story_0");
                        inkJson0 = inkJson;
                        inkJson = j;
                        MasterEventData md = Resources.Load<MasterEventData>("Version 0/event_data_0");
                        masterEventData0 = masterEventData;
                        masterEventData = md;
                        masterEventData.Init();
                    }
                }
                else if (inkJson0 != null)
                    SetCurrentData();
                
                // GetStory reads whichever inkJson the branches above left active, so the story
                // matches the save's version.
                save.InitX(GetStory());
                InitializeFlow(save);
                return true;
            }
            return false;
        }
        
        public void InitializeFlow(SaveManager save)
        {
            flow = new FlowRunner(save);
            menu.save = save;
        }

        public static async void LoadInitialScene()
        {
            Sound.SetCycle(SaveManager.Instance.Cycle);
            Sound.SetTextStateNormal();
            // The listener makes the menu button and the timeline visible whenever a scene is
            // about to load.
            SceneMan.onWillLoadScene.AddListener(() =>
            {
                Instance.menuButton.gameObject.SetActive(true);
                Instance.timeline.gameObject.SetActive(true);
            });
            Instance.inTitle = false;
            SaveManager.Instance.onSave = Instance.OnSave;
            Timeline.Instance.Init();
            // A run starts only once per save. The run-start analytics event is queued only when
            // the flow state is Tutorial0, and the save is written afterwards.
            if (!SaveManager.Instance.StartedRun)
            {
                SaveManager.Instance.StartRun();
                if (SaveManager.Instance.flowState == FlowState.Tutorial0)
                    Analytics.StartRun();
                SaveManager.Instance.Save();
            }
            try
            {
                // The token source is stored on Instance so other code can cancel the flow; the
                // using block disposes it when the flow ends or throws.
                using (Instance.cts = new CancellationTokenSource())
                    await Instance.flow.FlowX(Instance.flowMan, Instance.cts.Token);
            }
            catch (OperationCanceledException)
            {
                // A cancellation during quit ends here; any other cancellation returns the game to
                // the title screen.
                if (quitting)
                    return;
                Instance.cts = null;
                // Unsent analytics from the abandoned flow are discarded before the reset.
                Analytics.ClearEvents();
                Sound.SetLocationTitle();
                await SceneMan.LoadIn("Title", OverlayTransitionType.Splotch);
                // After the title scene loads, the in-memory save is reset with an empty card
                // list, and ReinitializeSaveAndFlow reloads it from disk and builds a new flow
                // runner.
                SaveManager.Instance.Reset(new List<CardDef>());
                Instance.ReinitializeSaveAndFlow();
                // The menu is closed if it is open and the timeline is hidden before the scene is
                // revealed.
                if (MenuButton.Instance.IsMenuShowing)
                    MenuButton.Instance.Toggle(true);
                Timeline.Instance.HideImmediate();
                TitleController.Instance.GoFast();
                await SceneMan.RevealScene(OverlayTransitionType.Splotch);
            }
        }

        private void Awake()
        {
            // A second Bootstrap destroys itself, so only the first instance survives and stays
            // across scene loads.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            
            DontDestroyOnLoad(gameObject);
            Instance = this;
            
            // The save and flow are set up before the init calls below, since menu.Init receives
            // SaveManager.Instance.
            if (!ReinitializeSaveAndFlow())
                ResetAndReinitializeSaveAndFlow();

            masterEventData.Init();
            foreach (var singleton in Instance.singletons)
                singleton.Init();
            tooltip.Init();
            tutorialVideo.Init();
            overlay.Init();
            menu.Init(SaveManager.Instance);
            SceneMan.Init(overlay);
            MenuButton.Init(menuButton);
            Timeline.Init(timeline);
            GoHomePopup.Init(popup);
        }

        /// <summary>
        /// Builds a new Story from the active JSON on every call, so each save gets its own story
        /// state.
        /// </summary>
        public Story GetStory()
        {
            return new Story(inkJson.text);
        }

        private void InitSettings()
        {
            Sound.SetMusicVolume01(Settings.MusicVolume);
            Sound.SetSFXVolume01(Settings.SFXVolume);
        }

        private void Start()
        {
            InitSettings();
            Sound.PreloadBanks();
        }

        public float savingSlideDuration = 0.2f;
        public float savingShowDuration = 1f;
        public float savingDotCycleDuration = 1f;
        
        public Transform savingIndicator;
        public TextMeshPro savingText;

        public void OnSave()
        {
            // Killing the existing tweens first lets a save during a running indicator animation
            // restart it cleanly.
            savingIndicator.DOKill();
            savingIndicator.DOLocalMoveX(0f, savingSlideDuration);
            // After savingShowDuration the indicator slides back to x 4, and its dot animation is
            // stopped.
            savingIndicator.DOLocalMoveX(4f, savingSlideDuration)
                .SetDelay(savingShowDuration)
                .OnComplete(() => savingText.DOKill());
            // "Saving..." has 9 characters, so the text starts at 6 ("Saving") and reveals the
            // three dots over savingDotCycleDuration, looping without end (-1).
            int chars = "Saving...".Length;
            savingText.maxVisibleCharacters = chars - 3;
            savingText.DOKill();
            savingText.DOMaxVisibleCharacters(chars, savingDotCycleDuration).SetEase(Ease.Linear).SetLoops(-1);
        }

        public Camera globalCam;
        public Camera noBlurGlobalCam;
        public WiseOldBlur globalBlur;

        public WiseOldBlur BlurMode()
        {
            // The "Global UI (No Blur)" layer is taken out of the blurred global camera's mask and
            // drawn by noBlurGlobalCam instead.
            var lm = LayerMask.NameToLayer("Global UI (No Blur)");
            // XOR flips the layer bit, so it clears the bit only when it is set, which is how
            // NormalMode leaves it.
            globalCam.cullingMask ^= 1 << lm;
            noBlurGlobalCam.gameObject.SetActive(true);
            globalBlur.enabled = true;
            return globalBlur;
        }
        
        public void NormalMode()
        {
            var lm = LayerMask.NameToLayer("Global UI (No Blur)");
            // OR sets the bit back unconditionally, returning the layer to globalCam.
            globalCam.cullingMask |= 1 << lm;
            noBlurGlobalCam.gameObject.SetActive(false);
            globalBlur.enabled = false;
        }
    }
}

/*
 * Runs a location scene: the static Load sets mood and location audio, loads the Game scene behind
 * a transition, may show an overlay caption, then calls Init on the scene singleton before
 * revealing the scene. Init spawns the location prefab for the current cycle and, on a first
 * visit, builds a kept-alive intro tween that pans the camera and animates the title underline.
 * Callers then alternate ChooseEvent, which builds the character select, and DoEvent, which
 * replaces it with a game controller. The intro and played flags decide which transition each step
 * plays, and loaded portraits are kept in a set and released in OnDestroy.
 */
using AK.Wwise;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TMPro;
using UniRx.Async;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;

namespace Mivitec
{
	public class LocationController : SceneController<LocationController>
	{
		public GameController gameControllerPrefab;
		public CharacterSelectController characterSelectPrefab;
		public SpecialEventPopup specialEventPopup;
		public EndingPopup endingPopup;

		public Camera mainCamera;
		public Camera backgroundCamera;
		public EventSystem eventSystem;
		public WiseOldBlur blur;
		public TextureCombiner blurFader;
		public CameraTransition transition;
		
		public TutorialEffects tutorialEffects;
		public Transform cameraTransform;

		private LocationData locationData;
		
		public TextMeshPro locationTitleText;
		public TextMeshPro underlineText;
		public AK.Wwise.Event underlineEvent;

		private GameController gameController;
		private CharacterSelectController characterSelect;

		private Sequence introSequence;

		/// <summary>
		/// Releases every portrait reference gathered by ChooseEvent and DoEvent; the set holds
		/// each reference once, so each is released once.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			foreach (var portrait in loadedPortraits)
				portrait.ReleaseAssetIfLoaded();

			loadedPortraits.Clear();
		}

		public static async UniTask Load(LocationData locationData, bool firstTime)
		{
			var instance = SaveManager.Instance;
			var state = instance.flowState;
			var firstCycle = instance.IsFirstCataclysmCycle;
			var secretEnd = state == FlowState.SecretEnd;

			switch (locationData.id)
			{
				case "store":
					Sound.SetGlobalMood(443572635);
					break;

				default:
				{
					// On the first cataclysm cycle these three locations share the store's mood;
					// otherwise old_marae gets its own mood during a cataclysm, and any other
					// location gets the default one.
					if (firstCycle && (locationData.id == "home" || locationData.id == "clifton" ||
					                   locationData.id == "tosende_canals"))
					{
						Sound.SetGlobalMood(443572635);
					}
					else if (instance.IsCataclysm && locationData.id == "old_marae")
					{
						Sound.SetGlobalMood(1206605712);
					}
					else
					{
						Sound.SetGlobalMood(748895195);
					}
					break;
				}
			}

			if (secretEnd)
			{
				Sound.SetLocationSecretEnding(instance.currentEvent);
			}
			else if (firstCycle && locationData.id == "home" &&
			         instance.story.story.state.VisitCountAtPathString("event_elias_materials.title") == 0)
			{
				Sound.SetLocationHomeNoMusic();
			}
			else
			{
				Sound.SetLocation(locationData.id);
			}

			await SceneMan.LoadIn("Game", secretEnd ? OverlayTransitionType.Splotch : OverlayTransitionType.Wave);

			// A caption is shown only for Tutorial2 and End; End sets it to "10 Years Later",
			// while Tutorial2 keeps whatever text the overlay already holds.
			var showText = state == FlowState.Tutorial2 || state == FlowState.End;

			var text = Bootstrap.Instance.overlayText;
			text.color = Color.white;

			if (state == FlowState.End)
				text.text = "10 Years Later";

			if (showText)
			{
				text.gameObject.SetActive(true);
				await text.DOReveal(10, 10).Async();
			}

			// Init runs while the caption is on screen, and the caption then stays at least 1.5 s
			// more before fading over 1 s.
			await Instance.Init(locationData, firstTime);

			if (showText)
			{
				await UniTask.Delay(1500);
				await text.DOFade(0, 1).Async();
				text.gameObject.SetActive(false);
			}

			MenuButton.Instance.button.interactable = true;
			// Secret endings enter with Splotch and reveal with Wave; all other loads enter with
			// Wave and reveal with Fade.
			await SceneMan.RevealScene(secretEnd
				? OverlayTransitionType.Wave
				: OverlayTransitionType.Fade);
		}

		public async UniTask Init(LocationData locationData, bool firstTime)
		{
			Timeline.Instance.HideImmediate();

			this.locationData = locationData;

			// Special locations turn the blur component off entirely.
			if (locationData.special)
				blur.enabled = false;

			// The prefab variant depends on the save's cycle (see GetPrefabReference), and Init
			// waits until it is instantiated.
			var handle = locationData.GetPrefabReference(SaveManager.Instance.Cycle).InstantiateAsync();
			await handle.Task;

			tutorialEffects.gameObject.SetActive(locationData.id == "home_past");

			if (firstTime)
			{
				intro = true;

				MenuButton.Instance.spriteRenderer.SetAlpha(0);

				// fov is (34.844444 - 38.4) / 2 = -1.777778, so translating by Vector3.left * fov
				// shifts the background camera about 1.78 units right in its own space; the intro
				// then pans its local X to 0 over 2.917 s.
				var fov = (34.844444f - 38.4f) / 2;

				backgroundCamera.orthographicSize = 9.8f;
				backgroundCamera.transform.Translate(Vector3.left * fov);

				blur.T = 0;

				var ul = underlineText;
				var tt = locationTitleText;

				underlineText.transform.parent.gameObject.SetActive(true);

				locationTitleText.text = locationData.locationName;
				underlineText.color = locationTitleText.color = locationData.nameColor;

				ul.gameObject.SetActive(true);

				// The next steps solve for the underline spacing that makes it as wide as the
				// title, sampling width at spacing 0 and 300 to get the width per spacing unit and
				// assuming a linear change. Example: widths 4 and 7 give charmul 0.01; with cs0 0,
				// width2 4 and title width 6, end = 0 + 2 / 0.01 = 200, less 0.01 gives 199.99.
				var cs0 = ul.characterSpacing;

				ul.characterSpacing = 0;
				ul.ForceMeshUpdate();
				var width0 = ul.GetPreferredValues().x;

				ul.characterSpacing = 300;
				ul.ForceMeshUpdate();
				var width1 = ul.GetPreferredValues().x;

				ul.characterSpacing = cs0;

				var charmul = (width1 - width0) / 300;

				ul.ForceMeshUpdate();
				var width2 = ul.GetPreferredValues().x;

				tt.ForceMeshUpdate();
				var width3 = tt.GetPreferredValues().x;

				var width4 = width3 - width2;

				var end = cs0 + width4 / charmul;

				end -= 0.01f;

				// The underline is hidden again until the title sequence's first callback shows it
				// and posts its sound.
				underlineText.gameObject.SetActive(false);

				var titleSequence = DOTween.Sequence()
					.AppendCallback(() =>
					{
						ul.gameObject.SetActive(true);
						underlineEvent.Post(gameObject);
					})
					.Append(DOTween.To(() => ul.characterSpacing, v => ul.characterSpacing = v, end,
						0.333f).SetEase(Ease.Linear))
					.AppendCallback(() =>
					{
						// After the stretch, the underline takes the title's spacing and an
						// invisible copy of the title text, so it lines up with the title.
						ul.characterSpacing = tt.characterSpacing;
						ul.text = "<alpha=#00>" + tt.text + "</color>";
					})
					.Insert(0.4167f, tt.transform.DOLocalMoveY(ul.transform.localPosition.y, 0.292f))
					.AppendCallback(() =>
					{
						// The title now carries the underline itself with the underline text's
						// material, so the separate underline can be hidden.
						tt.fontStyle |= FontStyles.Underline;
						tt.fontSharedMaterial = ul.fontSharedMaterial;
						ul.gameObject.SetActive(false);
					});

				// Auto-kill is off so the sequence outlives its completion;
				// FinishIntroSequenceEvent and ChooseEvent await or read it, and
				// CleanupIntroSequence kills it.
				introSequence = DOTween.Sequence()
					.Append(backgroundCamera.transform.DOLocalMoveX(0, 2.917f).SetEase(Ease.Linear))
					.Insert(1, titleSequence)
					.SetRecyclable(false)
					.SetAutoKill(false)
					.SetTarget<Sequence>(this);
			}

			// Secret endings drop the blur, show the ending popup and hide the menu button.
			if (SaveManager.Instance.flowState == FlowState.SecretEnd)
			{
				blur.T = 0;

				endingPopup.gameObject.SetActive(true);
				MenuButton.Instance.gameObject.SetActive(false);
			}
		}

		private async UniTask FinishIntroSequenceEvent()
		{
			// Waits out the rest of the intro and kills it, then fades the title while zooming the
			// background camera to size 10.8, and only after that fades the menu button in.
			if (!introSequence.IsComplete())
			{
				await introSequence.Async();
			}

			CleanupIntroSequence();

			await DOTween.Sequence()
				.Append(locationTitleText.DOFade(0, 0.25f))
				.Join(backgroundCamera.DOOrthoSize(10.8f, 0.25f).SetEase(Ease.Linear))
				.Append(MenuButton.Instance.spriteRenderer.DOFade(1, 0.3f))
				.Async();

			locationTitleText.gameObject.SetActive(false);
		}

		private void CleanupIntroSequence()
		{
			// Recycling is switched back on just before the kill, since the sequence was built
			// non-recyclable.
			introSequence.SetRecyclable().Kill();
		}

		public async UniTask DoSpecialEvent(CancellationToken ct, SpecialEventData specialEventData)
		{
			// A first visit that goes straight to a special event finishes the intro here; the
			// intro flag itself is cleared only in ChooseEvent and DoEvent.
			if (intro)
			{
				await FinishIntroSequenceEvent();
			}

			if (specialEventData != null)
			{
				SaveManager.Instance.story.GetDescription(locationData.id);

				specialEventPopup.Init(specialEventData, specialEventData.location.region);
				await specialEventPopup.Go(ct);
			}
			else
			{
				Debug.LogError("We need to figure out what to do when there isn't an available event");
				await UniTask.Delay(1000);
			}
		}

		public async UniTask DoSecretEnding(CancellationToken ct, EventData eventData)
		{
			// The popup takes the event's ending sprite and the story's ending text for the
			// event's NPC, and the analytics run ends before the popup is awaited.
			endingPopup.spriteRenderer.sprite = eventData.endingSprite;
			endingPopup.text.text = SaveManager.Instance.story.GetEndingText(eventData.npc.id);

			Analytics.EndRun();
			await endingPopup.Go(ct);
		}

		/// <summary>
		/// Every portrait reference loaded for this location; re-adding an existing reference
		/// leaves the set unchanged.
		/// </summary>
		public HashSet<AssetReferenceGameObject> loadedPortraits = new HashSet<AssetReferenceGameObject>();

		public async UniTask<EventData> ChooseEvent(CancellationToken ct, List<EventData> choices, bool endingCycle)
		{
			// Input stays off during setup and the intro animations and is turned back on just
			// before waiting for the player's choice.
			eventSystem.enabled = false;

			characterSelect = Instantiate(characterSelectPrefab).PreInit(locationData);

			Sound.SetLocationIfNoMusic(locationData.id);

			if (intro)
			{
				characterSelect.GetTextFadeAndRevealSequence(underlineText.transform.parent.gameObject, 1.125f);
			}

			var npcs = SaveManager.Instance.Story.GetCharactersAtLocation(locationData.Id);

			// Portraits load one after another, each awaited before the next.
			foreach (var npcData in npcs)
			{
				var nameReference = SaveManager.Instance.Story.GetPortraits(npcData);
				loadedPortraits.Add(nameReference);
				await nameReference.LoadAssetIfUnloadedAsync();
			}

			var currentCycle = SaveManager.Instance.Cycle;

			// NPCs with an available event come first, then those whose obituary applies to the
			// current cycle, then higher priority; ordering a bool descending puts true before
			// false.
			npcs = npcs.OrderByDescending(n => choices.Any(c => c.npc == n))
				.ThenByDescending(n => n.IsObituary(currentCycle))
				.ThenByDescending(n => n.priority).ToList();

			characterSelect.Init(mainCamera, npcs, choices, endingCycle);

			if (intro)
			{
				intro = false;

				introSequence.ForceInit();

				// elapsed is the intro time past its first second, capped at 1.8, and shifts each
				// insert so it lands at a fixed point of the intro. Example: 1.5 s in gives 0.5,
				// so the blur starts at 1.417 and the top group at 1.5; once the intro is over,
				// elapsed is 1.8 and the blur starts at 0.117.
				var elapsed = Mathf.Min(1.8f, introSequence.Elapsed(true) - 1);

				var sequence = DOTween.Sequence()
					.Insert(1.917f - elapsed, blur.BlurIn(0.25f).SetEase(Ease.Linear))
					.Join(backgroundCamera.DOOrthoSize(10.8f, 0.25f).SetEase(Ease.Linear))
					.Insert(2.0f - elapsed, characterSelect.topStuff.DOLocalMoveY(0, 0.333f));

				if (characterSelect.unseenCharacters)
				{
					sequence.Append(characterSelect.AnimateAllCharacterButtons());
				}
				else
				{
					var seq = characterSelect.SlideInCharactersAndInfoGroup();

					// The slide-in may be null, in which case nothing is inserted.
					if (seq != null)
						sequence.Insert(1.8f - elapsed, seq);
				}

				sequence.Append(characterSelect.FadeInMoveOnButtonAndSymbolsAndContinueButton())
					.Join(MenuButton.Instance.spriteRenderer.DOFade(1, characterSelect.ad.moveOnButtonFadeInDuration));

				// The timeline joins only after the first cycle or once the player has left home.
				if ((SaveManager.Instance.Cycle > 1) || SaveManager.Instance.LeftHome)
				{
					sequence.Join(Timeline.Instance.Show(1));
				}

				await sequence.Async();

				CleanupIntroSequence();
			}
			else if (played)
			{
				// Returning from an event, the finished game controller is destroyed, the
				// character select's intro is snapped to its end with Complete, and the view
				// dissolves and blurs in over 0.5 s.
				if (gameController != null)
				{
					Destroy(gameController.gameObject);
					gameController = null;
				}

				if (characterSelect.unseenCharacters)
				{
					characterSelect.FadeAndSlideLocationDescription().Complete();
				}
				else
				{
					characterSelect.PlayDefaultIntro().Complete();
				}

				transition.enabled = true;
				transition.t = 0;

				var introSeq = DOTween.Sequence();

				if (SaveManager.Instance.Cycle > 1 || SaveManager.Instance.LeftHome)
				{
					introSeq.Append(Timeline.Instance.Show(1));
				}

				introSeq.InsertCallback(0, () =>
					{
						Sound.Play_UI_swipe(gameObject);
					})
					.Join(transition.DissolveIn(0.5f))
					.Join(blur.BlurIn(0.5f));

				await introSeq.Async();
				transition.enabled = false;

				if (characterSelect.unseenCharacters)
				{
					await characterSelect.PlayNewCharacterIntroReturningFromEvent().Async();
				}
			}
			else
			{
				if ((SaveManager.Instance.Cycle > 1) || SaveManager.Instance.LeftHome)
				{
					// Here Show is neither joined nor awaited, so it runs alongside the default
					// intro.
					Timeline.Instance.Show(1);
				}

				await characterSelect.PlayDefaultIntro().Async();
			}

			eventSystem.enabled = true;

			return await characterSelect.ChooseEventAsync(ct);
		}

		/// <summary>
		/// Set by a first-time Init and cleared once ChooseEvent or DoEvent has played out the
		/// intro.
		/// </summary>
		private bool intro;
		/// <summary>
		/// Becomes true once an event completes, so later ChooseEvent calls take the
		/// return-from-event path.
		/// </summary>
		private bool played;

		public async UniTask<GameState> DoEvent(CancellationToken ct, EventData eventData, bool surprise)
		{
			if (intro)
			{
				await FinishIntroSequenceEvent();
			}

			// Back-to-back events only swap game controllers; coming from the character select
			// instead blurs and dissolves it out, unless the intro is still in effect, and then
			// destroys it.
			if (gameController != null)
			{
				Destroy(gameController.gameObject);
				gameController = null;
			}
			else
			{
				eventSystem.enabled = false;
				
				if (!intro)
				{
					var seq = DOTween.Sequence()
						.Append(blur.BlurOut(0.5f));

					if (characterSelect != null)
					{
						transition.enabled = true;
						seq.InsertCallback(0, () =>
							{
								Sound.Play_UI_swipe(gameObject);
							})
							.Join(transition.DissolveOut(0.5f))
							.Join(Timeline.Instance.Hide(1));
					}

					await seq.Async();
				}

				transition.enabled = false;

				if (characterSelect != null)
				{
					Destroy(characterSelect.gameObject);
					characterSelect = null;
				}
			}

			intro = false;

			var instance = SaveManager.Instance;

			// The game controller shares this scene's camera, blur and fader, and the NPC portrait
			// is loaded before input is re-enabled.
			gameController = Instantiate(gameControllerPrefab).Init(mainCamera, blurFader, blur, eventData, instance, cameraTransform);

			var portraitReference = instance.Story.GetPortraits(eventData.npc);
			loadedPortraits.Add(portraitReference);
			await portraitReference.LoadAssetIfUnloadedAsync();

			eventSystem.enabled = true;

			var state = await gameController.Go(ct, locationData, surprise);

			// played is set only after Go returns, so an event that throws leaves it unchanged.
			played = true;

			return state;
		}
	}
}

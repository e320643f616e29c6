/*
 * Runs a single card-game event from setup to results. Init connects the ink story, a CommandMan,
 * the PC and AI players and a GameRunner. Go then builds the NPC portrait and the anchor slots,
 * plays the intro and awaits runner.PlayGame. After that it waits on gameOverTcs, which the
 * GameOver handler completes, and shows the outro, fatigue removal, deck building and analytics in
 * that order. Dialogue goes through Bark, which blurs the scene, drains story text into the shared
 * lines list and shows it with DoText. SetInputActive is how the controller, the CommandMan
 * callbacks and the text button turn player input on and off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DG.Tweening;
using Ink.Runtime;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Rendering;

namespace Mivitec {

public partial class GameController : MonoBehaviour, ICommander {

	/// <summary>
	/// Horizontal gap between anchor slots. Slot i sits at x = (i + 1) * 3 + 0.3, so slot 0 is at
	/// 3.3 and slot 4 at 15.3.
	/// </summary>
	public const float kCardSpacingX = 3f;
	/// <summary>
	/// Extra width added after the anchor when CompleteSequence sizes its sweeping highlight.
	/// </summary>
	public const float kAnchorSpacingX = 0.15f;

	public CardGameData data;
	public PlayerHandView handView;
	public HandView npcHandView;
	public CardView playerCardPrefab;
	public CardView npcCardPrefab;
	public Transform anchorParent;
	public Transform playerCardSpawn;
	public Button advanceTextButton;
	public TMP_Text characterName;
	string npcName;
	public SpriteRenderer characterNameBacking;
	/// <summary>
	/// Raised by one for each card ConnectBegin moves, so a card moved later draws above one moved
	/// earlier.
	/// </summary>
	int highOrder;

	public CardView anchorView;
	public SpriteRenderer slotPrefab;
	public Sprite disabledSlotSprite;
	/// <summary>
	/// Holds the five slot renderers built in Go; GetSlot, UpdateSlots and ConnectBegin index into
	/// it.
	/// </summary>
	readonly List<SpriteRenderer> slots = new List<SpriteRenderer>();

	public SpriteAlphaGroup brockAlphaGroup;
	NPCView brock;
	public SpriteAlphaGroup gameplayGroup;

	public Button introButton;
	public ButtonPlus continueButton;
	public DeckBuildView deckBuildView;
	public CardViewGrid chooseGrid;
	public GameOutroPanel gameOutroPanel;
	public TMP_Text introPanelTitle;
	public TMP_Text introPanelBody;

	public Transform symbolEffectParent;

	/// <summary>
	/// Maps a card id to its view. Draw and Go add entries and Collapse removes them; GetCardView
	/// reads through the indexer, which throws for an unknown id.
	/// </summary>
	readonly Dictionary<int, CardView> viewMap = new Dictionary<int, CardView>();
	/// <summary>
	/// One entry per outcome, true for a completed sequence and false for a strike, in play order;
	/// the outro panel receives it.
	/// </summary>
	readonly List<bool> resultHistory = new List<bool>();

	EventData eventData;
	PlayerData playerData;

	public DOTweenAnimation surpriseBubbleAnimation;
	public DOTweenAnimation introAnimation;
	public DOTweenAnimation slideOutAnimation;
	public DOTweenAnimation setupAnimation;
	public DOTweenAnimation handsAnimation;
	public DOTweenAnimation gameOverAnimation;
	public DOTweenAnimation outroSlideOutAnimation;
	public DOTweenAnimation startDeckBuildAnimation;
	public DOTweenAnimation deckBuildSlideOutAnimation;

	public Placemat placemat;
	public SpriteRenderer continueSquiggle;
	public TextMeshPro pageNumber;

	public FrameAnimation barkTail;
	public Transform handsParent;
	public Laser leftLaser;
	public Laser rightLaser;
	public WorldSpaceDissolver promptGroup;
	public SpriteAlphaGroup promptAlphaGroup;
	public TextMeshPro promptText;
	public Transform handChooseLocator;
	public Transform handGameplayLocator;
	public ButtonPlus chooseCardContinue;
	public SpriteRenderer ash;
	public Sprite babySprite;
	public Sprite adultSprite;

	public BoxTimeline boxTimeline;
	public TMP_Text deckCount;

	public TextMeshPro surpriseText;
	public EffectVisualData vd;

	public ParticleSystem connectionParticlesPrefab;
	readonly List<ParticleSystem> connectionParticles = new List<ParticleSystem>(4);

	public ParticleSystem lastCardOutlineParticles;
	public ParticleSystem lastCardDotParticles;

	public QuestItem locketData;
	WiseOldBlur blur;
	PCGamePlayer pcPlayer;
	AIGamePlayer npcPlayer;
	CommandMan commander;
	public GameRunner runner;
	public LightMan lightMan;
	TextureCombiner blurFader;

	LocationData locationData;

	/// <summary>
	/// Bark lines waiting to be shown. AdvanceSetNPCSprite adds one early, Bark adds the rest and
	/// clears the list after display.
	/// </summary>
	readonly List<BarkLine> lines = new List<BarkLine>(5);

	/// <summary>
	/// True while the Listen prompt counting the player's two cards is on screen.
	/// </summary>
	bool listening;

	StoryPlus story;
	/// <summary>
	/// Selects the sequence_N_start and sequence_N_end stitches and the current sequence length.
	/// </summary>
	int currentSequenceIndex;

	/// <summary>
	/// Counts NPC draws so Draw can pick the starting-hand sound for the first one.
	/// </summary>
	int npcDrawCount;

	IconText locationIconText;
	IconText roadIconText;
	string locationUnlockId;
	string roadUnlockId;

	/// <summary>
	/// Name of the first item found missing when the ink items list shrinks; sent to analytics.
	/// </summary>
	string itemLoseId;
	InkList itemsState;

	GlobalData globalData;
	Game game;

	/// <summary>
	/// The NPC sprite that SetInputActive returns to, one second after input comes back.
	/// </summary>
	Sprite npcSprite0;

	/// <summary>
	/// Returns this so it can be chained. The CommandMan is built before the players because both
	/// the PC player and the runner take it. Runner construction sits between ImportantRandomStart
	/// and ImportantRandomEnd. Its last argument is true for every flow state after Tutorial1.
	/// </summary>
	public GameController Init(Camera uiCamera, TextureCombiner blurFader, WiseOldBlur blur, EventData eventData, SaveManager save, Transform cameraTransform) {

		Sound.SetTextStateNormal();
		placemat.writer.cameraTransform = cameraTransform;

		story = SaveManager.Instance.Story;
		story.StartObserveLists(this, new[] {"items", "dates"});
		handView.cam = npcHandView.cam = uiCamera;
		this.blurFader = blurFader;
		globalData = GlobalData.Instance;
		this.eventData = eventData;
		this.blur = blur;

		var flowState = SaveManager.Instance.flowState;
		// Flow states up to Tutorial2 show the baby sprite and pick the tutorial voice state. End
		// shows the adult sprite, and any other state keeps the sprite as it is.
		if(flowState <= FlowState.Tutorial2) {
			ash.sprite = babySprite;
			if(flowState == FlowState.Tutorial1) {
				Sound.SetTutorialElias();
			} else {
				Sound.SetTutorialMom();
			}
		} else {
			Sound.SetTutorialNone();
			if(flowState == FlowState.End) {
				ash.sprite = adultSprite;
			}
		}

		placemat.text.text = "";
		// The first callback turns input off and the second turns it back on with the delayed
		// sprite reset.
		commander = new CommandMan(this,
		delegate {
			SetInputActive(false);
		},
		delegate {
			SetInputActive(true, true);
		});

		pcPlayer = new PCGamePlayer(commander, handView);
		npcPlayer = new AIGamePlayer(eventData.npc.prefersDoubles, 20);
		save.ImportantRandomStart();
		runner = new GameRunner(eventData, save, pcPlayer, npcPlayer, commander, save.flowState > FlowState.Tutorial1);
		save.ImportantRandomEnd();

		deckCount.text = $"{save.playerDeck.Count}";

		if(eventData.npc.id == "dog") {
			surpriseText.text = "Bork!";
		}

		promptGroup.Init();
		promptGroup.SetMaterialDissolveTextures();
		promptGroup.SetRendererMaterials();

		itemsState = save.Items;
		story.story.ObserveVariable("items", ItemsVariableObserver);
		return this;
	}

	/// <summary>
	/// Keeps itemsState in step with the ink items list. When the new list is shorter, the first
	/// entry of the old list that is absent from the new one is recorded. For example, old {a, b}
	/// and new {a} gives itemLoseId = b. When the list grows, only the stored state changes.
	/// </summary>
	void ItemsVariableObserver(string key, object value) {
		if(key == "items") {
			if(((InkList) value).Count < itemsState.Count) {
				itemLoseId = itemsState.Without(((InkList) value)).First().Key.itemName;
			}
			itemsState = (InkList) value;
		}
	}

	/// <summary>
	/// Valid for indexes 0 to 4, and only once Go has created the slots.
	/// </summary>
	public Transform GetSlot(int index) {
		return slots[index].transform;
	}

	/// <summary>
	/// Turns input on or off for both hand views, the box timeline and the menu button. When input
	/// is turned on with updateSprite, pending NPC sprite tweens are killed. If the sprite has
	/// drifted from npcSprite0, a restore is scheduled after one second. The delayed call is
	/// targeted at the sprite, so a later DOKill on it also cancels the restore.
	/// </summary>
	void SetInputActive(bool active, bool updateSprite = false) {
		handView.Active = npcHandView.Active = active;
		boxTimeline.SetInputActive(active);
		MenuButton.Instance.button.interactable = active;
		if(active & updateSprite) {
			brock.sprite.DOKill();
			if(brock.sprite.sprite != npcSprite0) {
				DOVirtual.DelayedCall(1, delegate {
					brock.sprite.sprite = npcSprite0;
				}).SetTarget(brock.sprite);
			}

		}
	}

	/// <summary>
	/// Showing the text-advance button always disables other input. Hiding it leaves input as it
	/// is, so callers re-enable input on their own.
	/// </summary>
	void SetAdvanceTextButtonActive(bool active) {
		advanceTextButton.gameObject.SetActive(active);
		if(active) {
			SetInputActive(false);
		}
	}

	/// <summary>
	/// Plays the whole event and returns the final GameState once results and any deck building are
	/// done. locationData is assigned first because UpdateSlots and GetBarkText read it.
	/// </summary>
	public async UniTask<GameState> Go(CancellationToken ct, LocationData locationData, bool surprise) {

		Debug.Log($"Starting event: {eventData.id}");

		this.locationData = locationData;
		Sound.SetGameStateLow();
		Sound.SetCharacter(eventData.npc.id);

		var brockPrefab = story.GetPortraits(eventData.npc).GetAsset<GameObject>();
		brock = Instantiate(brockPrefab, brockAlphaGroup.transform, false).GetComponent<NPCView>();
		brock.SetSprite(ExpressionType.Neutral);
		brockAlphaGroup.renderers.Add(brock.sprite);
		// The portrait starts fully transparent and is faded in later through its alpha group.
		brockAlphaGroup.Alpha = 0;

		continueButton.alphaGroup.Alpha = 0;

		boxTimeline.Init(eventData.sequenceCount, eventData.strikeCount);

		playerData = Bootstrap.Instance.playerData;
		game = runner.game;

		handView.Init(game);
		handView.Active = true;
		npcHandView.Active = true;

		anchorView.Init(game.anchor, true);
		anchorView.sortingGroup.sortingOrder = -1;
		viewMap[game.anchor.id] = anchorView;

		// Builds five slots every time; each sequence length enables a leading subset of them.
		for(int i = 0; i < 5; i++) {
			var slot = Instantiate(slotPrefab, anchorParent, false);
			slot.transform.localPosition = Vector3.right * (i + 1) * kCardSpacingX + Vector3.right * 0.3f;
			slots.Add(slot);
		}

		// The first sequence length decides how many slots start enabled.
		UpdateSlots(eventData.sequence[0]);

		npcName = story.GetNPCName(eventData.npc);

		characterName.text = npcName;
		CardView.npcName = npcName;

		// The name label and its backing are widened to the text's preferred width plus one unit
		// of padding.
		var charWidth = characterName.GetPreferredValues().x + 1;
		characterName.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, charWidth);
		characterNameBacking.size = new Vector2(charWidth, characterNameBacking.size.y);

		// The init stitch is read only for its effect on the story; the returned text is discarded
		// before the mood is taken from tags.
		story.GetStitchText("init");
		story.SetMoodFromTag();
		introPanelTitle.text = story.GetStitchText("title");
		introPanelBody.text = story.GetStitchText("intro");

		story.SetStitch("sequence_0_start");

		// Queues the first bark line and applies its expression; npcSprite0 is captured afterwards
		// so it holds that opening expression.
		AdvanceSetNPCSprite();
		npcSprite0 = brock.sprite.sprite;

		if(surprise) {
			await surpriseBubbleAnimation.PlayAsSequence().Async();
		}

		placemat.text.text = "";

		// Tutorial1 skips the intro panel and its click, and only disables input.
		if(SaveManager.Instance.flowState != FlowState.Tutorial1) {

			await introAnimation.PlayAsSequence().Async();

			await introButton.OnClickAsync(ct);

			SetInputActive(false);
			await slideOutAnimation.PlayAsSequence().Async();
		}
		else {
			SetInputActive(false);
		}

		await setupAnimation.PlayAsSequence().Async();

		promptGroup.SetRectFromRenderers();
		promptGroup.SetMaterialDissolveRects();

		SetAdvanceTextButtonActive(true);
		// Shows the opening dialogue, including the line AdvanceSetNPCSprite already queued.
		await Bark(false, -1);
		await boxTimeline.AnimateIn().Async();

		handsAnimation.PlayAsSequence();

		var flowState = SaveManager.Instance.flowState;
		// The NPC is marked as seen only in flow states strictly between Tutorial2 and End.
		if(flowState > FlowState.Tutorial2 && flowState < FlowState.End) {
			SaveManager.Instance.SeeNPC(eventData.npc.id);
		}

		if(flowState == FlowState.Tutorial1) {
			gameObject.AddComponent<TutorialTimer>().Init(handView);
		}

		// Play ends here, but the result comes from gameOverTcs, which only the GameOver handler
		// completes.
		await runner.PlayGame(ct);

		var resultState = await gameOverTcs.Task;
		commander.ClearHandlers();

		// Item1 is the location icon and Item2 the road icon.
		var items = runner.EndGame();
		string locationIcon = items.Item1;
		string roadIcon = items.Item2;

		story.SetMoodFromTag();
		var resultTitle = story.GetStitchText("title");
		gameplayGroup.SetFromChildren();
		gameOutroPanel.Init(eventData.sequenceCount, eventData.strikeCount, resultTitle, locationIcon, roadIcon, resultHistory);
		// Returns the observed values keyed by the list names passed to StartObserveLists; only
		// the first item and the first date are used.
		var observeResult = story.StopObserveLists(this);

		// Stays default, with no icon or text, when no item was observed and the event is not
		// elias_home.
		IconText itemIconText = default;
		var itemId = observeResult["items"].FirstOrDefault();
		if(!string.IsNullOrEmpty(itemId)) {
			var quest = MasterItemData.Instance.Get(itemId);
			itemIconText.icon = quest.sprite;
			itemIconText.text = quest.tooltip;
		} else if(eventData.id == "elias_home") {
			itemIconText.icon = locketData.sprite;
			itemIconText.text = locketData.tooltip;
		}

		bool win = resultState == GameState.Win;
		SaveManager.Instance.AddEventHistory(eventData.id, win, itemId, surprise);

		// The observer is removed before analytics, so itemLoseId is final when EndEvent0 reads
		// it.
		story.story.RemoveVariableObserver(ItemsVariableObserver);
		var endEventData = Analytics.EndEvent0(eventData.id, win, surprise, game.sequenceCount, game.strikes,
													locationData.id, locationUnlockId, roadUnlockId, itemId, itemLoseId);

		var dateId = observeResult["dates"].FirstOrDefault();
		string dateText = null;
		Color dateColor = default;
		if(!string.IsNullOrEmpty(dateId)) {
			var date = MasterDateData.Instance.Get(dateId);
			dateText = story.GetDateText(date.id, out _);
			dateColor = date.color;
		}

		Sound.SetNoCharacter();
		Sound.SetGameStateResults();
		// Resets the static name that CardView shares across instances.
		CardView.npcName = "The other person";

		await gameOverAnimation.PlayAsSequence().Async();

		SetAdvanceTextButtonActive(false);
		await gameOutroPanel.DoAnimationAsync(itemIconText, locationIconText, roadIconText, dateText, dateColor);
		await gameOutroPanel.WaitForClickAsync(ct);
		advanceTextButton.gameObject.SetActive(true);

		//display lists of result advancements as flyicons
		if(gameOutroPanel.HasFlyers) {
			await gameOutroPanel.WaitForFlyIconsAsync(ct);
		}

		// Delay = floor(FatigueCountDuration * 1000) + 300 ms; for example, 1.25 s gives 1550 ms.
		if(runner.RemoveFatigue()) {
			await Timeline.Instance.Show(0.5f).Async();
			Sound.Play_card_fatigue_remove(gameObject);
			Timeline.Instance.RefreshFatigueCount();
			await UniTask.Delay(Mathf.FloorToInt(Timeline.Instance.FatigueCountDuration * 1000) + 300);
			await Timeline.Instance.Hide(0.5f).Async();
		}

		//results of deck/hand building
		CardDef choiceCard = default;
		// Both stay at IsNone until the player picks from the matching deck-building column.
		PlayerCardDef deckCard = default;

		if(SaveManager.Instance.flowState == FlowState.Tutorial1) {
			SetInputActive(false);
			await outroSlideOutAnimation.PlayAsSequence().Async();
		} else if(runner.GetDeckBuildCards(out var choices, out var toRemove, MasterCycleData.Instance.data)) {

			//If flow is beyond first tutorial, we'll play deck building
			deckBuildView.add.AddRange(choices, PlayerType.NPC, v => {
				// The second argument is true when this column had no pick yet. choiceCard is
				// assigned only after ChoiceCard returns, so the count inside ChoiceCard ignores
				// the current pick.
				choiceCard = ChoiceCard(v, choiceCard.IsNone).def;
			}).Layout();

			deckBuildView.remove.AddRange(toRemove, v => {
				deckCard = ChoiceCard(v, deckCard.IsNone);
			}, "Really Overlay").Layout();

			await UniTask.WhenAll(
					outroSlideOutAnimation.PlayAsSequence().Async(),
					startDeckBuildAnimation.PlayAsSequence().Async()
			);

			advanceTextButton.gameObject.SetActive(false);

			// Reached after continueButton, which ChoiceCard fades in once both columns have a
			// pick.
			await continueButton.OnClickAsync(ct);
			await deckBuildSlideOutAnimation.PlayAsSequence().Async();
			Sound.Stop_deck_building_card_select_loop(gameObject);
			Sound.SetCardSelectState(0);

			runner.ChooseDeckBuildCards(choiceCard, deckCard);
		} else {

			await outroSlideOutAnimation.PlayAsSequence().Async();

		}

		// Sends the deck-building picks, possibly none, alongside the data that EndEvent0
		// returned.
		Analytics.EndEvent1(endEventData, choiceCard, deckCard.def);

		// Uses the flow state read before play began.
		if(flowState == FlowState.End) {
			Analytics.EndRun();
		}

		Sound.SetGameStateDefault();
		Sound.ResetMood();
		return resultState;

		// The select loop sound starts on the very first pick only. On a first pick in a column,
		// type counts earlier picks plus this one. A first pick gives 1. Picking the other column
		// next gives 2, which fades in the continue button. Re-picking in a column that already
		// has a pick changes neither sound state nor button.
		PlayerCardDef ChoiceCard(CardView view, bool isNewType) {

			if(choiceCard.IsNone && deckCard.IsNone) {
				Sound.Play_deck_building_card_select_loop(gameObject);
			}

			if(isNewType) {
				var type = (choiceCard.IsNone ? 0 : 1) + (deckCard.IsNone ? 0 : 1) + 1;
				Sound.SetCardSelectState(type);

				if(type == 2) {
					continueButton.FadeIn();
				}
			}

			return view.Card.GetPlayerCardDef();
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException if the card has no view, for example after Collapse removed it.
	/// </summary>
	public CardView GetCardView(Card card) {
		return viewMap[card.id];
	}

	/// <summary>
	/// Reads the next bark line, applies its expression at once and queues it so Bark shows its
	/// text later.
	/// </summary>
	void AdvanceSetNPCSprite() {
		var line = GetBarkText();
		if(line.expression != null) {
			brock.sprite.DOKill();
			brock.SetSprite(line.expression);
		}
		lines.Add(line);
	}

	/// <summary>
	/// The first count slots take slot 0's sprite and the location's slot colour, and the rest take
	/// the disabled sprite in white. For example, count 3 enables slots 0 to 2 and disables 3 and
	/// 4. Only counts from 0 to 5 fit the five slots.
	/// </summary>
	void UpdateSlots(int count) {
		for(int i = 0; i < count; i++) {
			slots[i].sprite = slots[0].sprite;
			slots[i].color = locationData.slotColor;
		}
		for(int i = count; i < 5; i++) {
			slots[i].sprite = disabledSlotSprite;
			slots[i].color = Color.white;
		}
	}

	/// <summary>
	/// Builds one BarkLine from the story's current text and tags. Each tag is read as a keyword
	/// and a value split on a space; exp, sfx and mood are kept and other keywords are ignored.
	/// </summary>
	BarkLine GetBarkText() {
		BarkLine line = new BarkLine();
		var textAndDropdown = story.GetBarkText();
		var text = textAndDropdown.text;
		var dropdown = textAndDropdown.dropdown;
		line.text = text;

		foreach(var tag in story.story.currentTags) {
			var splitTag = tag.Split(' ');
			switch(splitTag[0]) {
			case "exp":
				line.expression = splitTag[1];
				break;
			case "sfx":
				line.sfx = splitTag[1];
				break;
			case "mood":
				line.mood = splitTag[1];
				break;
			}
		}

		// If the line carries a dropdown, its icon and unlock id are stored for the outro as
		// location or road, replacing any earlier one of the same kind, and the unlock is saved.
		if(story.GetDropdown(dropdown, eventData.npc.id, npcName, locationData.id, ref line)) {

			var icon = new IconText {text = line.dropdownText, icon = line.sticker};
			if(line.IsLocation) {
				locationIconText = icon;
				locationUnlockId = line.unlockId;
			} else {
				roadIconText = icon;
				roadUnlockId = line.unlockId;
			}

			SaveManager.Instance.Unlock(line);
		}

		return line;
	}

	/// <summary>
	/// Shows lines one by one. Each line applies its expression, sound and mood, writes its text,
	/// drops any sticker, waits for a click, then undoes the sticker and text. An expression also
	/// becomes npcSprite0. With squiggle false the lines replay as history, with a page counter in
	/// place of the continue squiggle.
	/// </summary>
	async UniTask DoText(List<BarkLine> lines, bool squiggle = true) {
		for(int i = 0; i < lines.Count; i++) {
			if(!squiggle) {
				pageNumber.text = $"{i + 1}/{lines.Count}";
			}
			var line = lines[i];
			if(line.expression != null) {
				brock.sprite.DOKill();
				brock.SetSprite(line.expression);
				npcSprite0 = brock.sprite.sprite;
			}
			if(line.sfx != null) {
				Sound.PostEvent(line.sfx, gameObject);
			}
			if(line.mood != null) {
				Sound.SetMoodFromString(line.mood);
			}
			await placemat.writer.Write(line.text);
			if(line.HasDropdown) {
				await placemat.dropdown.Drop(line.dropdownText, line.sticker).Async();
			}
			if(squiggle) {
				continueSquiggle.gameObject.SetActive(true);
			}
			await advanceTextButton.OnClickAsync();
			if(line.HasDropdown) {
				await placemat.dropdown.Undrop().Async();
			}
			if(squiggle) {
				continueSquiggle.gameObject.SetActive(false);
			}
			await placemat.writer.Unwrite();
		}
	}

	/// <summary>
	/// Replays earlier lines over a 0.9 overlay with a page counter. At the end it hides the text
	/// button, turns input back on and restores the sprite shown before the replay. The box
	/// timeline receives this as its callback.
	/// </summary>
	async UniTask DoHistoryText(List<BarkLine> lines) {
		var prevSprite = brock.sprite.sprite;
		SetAdvanceTextButtonActive(true);
		pageNumber.gameObject.SetActive(true);
		pageNumber.text = $"{1}/{lines.Count}";
		pageNumber.alpha = 0;
		await DOTween.Sequence()
			.Append(placemat.FadeOverlay(0.9f, 0.5f))
			.Join(pageNumber.DOFade(1, 0.5f))
			.Async();
		await DoText(lines, false);
		await DOTween.Sequence()
			.Append(placemat.FadeOverlay(0, 0.5f))
			.Join(pageNumber.DOFade(0, 0.5f))
			.Async();
		pageNumber.text = "";
		pageNumber.gameObject.SetActive(false);
		SetAdvanceTextButtonActive(false);
		SetInputActive(true);
		brock.sprite.sprite = prevSprite;
	}

	/// <summary>
	/// Shows all pending dialogue. The placemat and NPC move to the No Blur layer and the hands to
	/// Blur Fade, so the blur treats them apart from the scene. Once the blur-in finishes, the
	/// story is drained into lines and shown. Strike lines go straight to the box timeline, while
	/// other lines pile up in checkHistory until the sequence completes. After the blur-out, the
	/// layers return to Default, skipping objects destroyed in the meantime, and lines is cleared.
	/// slotUpdate of 0 or more re-lays the slots right after the fade-in.
	/// </summary>
	async UniTask Bark(bool strike, int slotUpdate = -1) {

		placemat.text.text = "";

		var noBlur = LayerMask.NameToLayer("No Blur");
		noBlurChildren.Clear();
		placemat.GetComponentsInChildren(true, noBlurChildren);
		noBlurChildren.Add(brock.transform);
		noBlurChildren.Add(brock.strikeAnimation.transform);
		foreach(var t in noBlurChildren) {
			t.gameObject.layer = noBlur;
		}

		var blurFade = LayerMask.NameToLayer("Blur Fade");
		blurFadeChildren.Clear();
		handsParent.GetComponentsInChildren(true, blurFadeChildren);
		foreach(var t in blurFadeChildren) {
			t.gameObject.layer = blurFade;
		}

		Sound.Play_textBubble_appear(gameObject);

		blurFader.gameObject.SetActive(true);
		var s = DOTween.Sequence()
			.Append(blur.BlurIn(0.5f))
			.Join(blurFader.FadeOut(0.5f));
		// The bubble tail is hidden in the tutorial_intro event.
		if(eventData.id != "tutorial_intro") {
			s.AppendCallback(() => {
				barkTail.gameObject.SetActive(true);
			});
		}

		s.Join(placemat.FadeOverlay(1, 0.5f));
		// While listening, the prompt dims to the configured alpha during dialogue and returns to
		// full opacity afterwards.
		if(listening) {
			s.Join(promptAlphaGroup.DOFade(vd.listenPromptFadeAlpha, 0.5f));
		}
		if(slotUpdate >= 0) {
			s.AppendCallback(() => {
				UpdateSlots(slotUpdate);
			});
		}
		await s.Async();
		blurFader.gameObject.SetActive(false);
		SetAdvanceTextButtonActive(true);
		while(story.story.canContinue) {
			lines.Add(GetBarkText());
		}
		await DoText(lines);

		if(strike) {
			boxTimeline.SetBarkText(lines, DoHistoryText);
		} else {
			checkHistory.AddRange(lines);
		}

		SetAdvanceTextButtonActive(false);
		blurFader.gameObject.SetActive(true);
		s = DOTween.Sequence()
			.Append(blur.BlurOut(0.5f))
			.Join(placemat.FadeOverlay(0, 0.5f))
			.Join(blurFader.FadeIn(0.5f));
		if(listening) {
			s.Join(promptAlphaGroup.DOFade(1, 0.5f));
		}
		await s.Async();

		var defLayer = LayerMask.NameToLayer("Default");
		foreach(var t in noBlurChildren) {
			if(t != null) {
				t.gameObject.layer = defLayer;
			}
		}
		foreach(var t in blurFadeChildren) {
			if(t != null) {
				t.gameObject.layer = defLayer;
			}
		}
		blurFader.gameObject.SetActive(false);
		SetAdvanceTextButtonActive(false);
		placemat.text.text = "";
		lines.Clear();
	}
}
}

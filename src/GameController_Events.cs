/*
 * Handlers for the commands the game run issues through ICommander. Each handler animates one
 * command against the card views in viewMap, the slots and the NPC portrait. The handlers also
 * drive dialogue through Bark and feed resultHistory, checkHistory and gameOverTcs, which Go
 * reads. When a handler returns, the animation for that command is done.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;
using UniRx.Async;
using UnityEngine.Analytics;

namespace Mivitec {
public partial class GameController {

	/// <summary>
	/// Creates and registers the view for a drawn card at the spawn point; NPC cards show their
	/// back. PC draws refresh the deck count. The first NPC draw plays the starting-hand sound,
	/// later draws below handSize are silent, and draws from handSize on play the normal draw
	/// sound.
	/// </summary>
	public async UniTask Execute(Draw o) {
		bool pc = o.card.IsPC;
		var view = Instantiate(pc ? playerCardPrefab : npcCardPrefab).Init(o.card);
		view.transform.position = playerCardSpawn.transform.position;
		view.ShowBack(!pc);
		viewMap[o.card.id] = view;
		HandView hand = null;
		if(pc) {
			hand = handView;
			Sound.Play_cardDraw(view.gameObject);
			deckCount.text = $"{o.deckCount}";
		} else {
			hand = npcHandView;
			if(npcDrawCount == 0) {
				Sound.Play_card_NPC_draw_starting_hand(view.gameObject);
			} else if(npcDrawCount >= eventData.npc.handSize) {
				Sound.Play_cardDraw(view.gameObject);
			}
			npcDrawCount++;
		}
		await hand.Add(view).Async();
	}

	/// <summary>
	/// Animates a card being played into the row. On a strike, the strike stitch is set before
	/// AdvanceSetNPCSprite so the reaction line comes from it. The second SetStitch argument is 1
	/// for a PC card and 0 for an NPC card. NPC cards wait 500 ms, play any strike animation, then
	/// turn face up.
	/// </summary>
	public async UniTask Execute(ConnectBegin o) {
		
		var view = GetCardView(o.card);
		
		if(o.willStrike) {
			story.SetStitch($"strike_{o.prevStrikes}", o.card.IsPC?1:0);
		}

		if(o.card.playerType == PlayerType.PC) {
			handView.Remove(view);
			if(o.willStrike) {
				AdvanceSetNPCSprite();
			}
		} else {
			npcHandView.Remove(view);

			await UniTask.Delay(500);

			if(o.willStrike) {
				AdvanceSetNPCSprite();
				Sound.Play_UI_char_refuse_to_speak(gameObject);
				await brock.strikeAnimation.PlayAsync();
			}

			view.ShowBack(false);
		}

		Sound.Play_cardPlace(view.gameObject);
		view.transform.SetParent(anchorParent, true);
		view.shieldView.transform.SetParent(view.transform, true);
		string mainLayerName = view.sortingGroup.sortingLayerName;
		string shieldLayerName = view.shieldSortingGroup.sortingLayerName;
		// Sorting layers are raised only for the move and restored from the saved names
		// afterwards.
		view.sortingGroup.sortingLayerName = "Input Blocker";
		view.shieldSortingGroup.sortingLayerName = "Really Overlay";
		var s = DOTween.Sequence();
		if(view.observeIcon.gameObject.activeSelf) {
			view.UpdateVisibility(false);
			s.Append(view.observeIcon.DOFade(0, 0.2F));
		}

		// Each moved index is 1-based, so index 1 lands on slots[0].
		foreach((var card, var index) in o.moved) {
			var targetPosition = slots[index - 1].transform.localPosition;
			var target = GetCardView(card);
			target.sortingGroup.sortingOrder = highOrder++;
			s.Insert(0, target.transform.DOLocalMove(targetPosition, 0.2f))
				.Insert(0, target.transform.DOLocalRotate(Vector3.zero, 0.2f))
				.Insert(0, target.transform.DOScale(1f, 0.2f));
		}

		HandleEffectsWillAnimateIntoPlace(view, o.insert);
		await s.Async();
		view.observeIcon.gameObject.SetActive(false);
		view.EnableAutoTooltips();

		view.sortingGroup.sortingLayerName = mainLayerName;
		view.shieldSortingGroup.sortingLayerName = shieldLayerName;

		//stop moving the hand lasers after the player has played their card
		if(o.card.IsPC) {
			leftLaser.Hide();
			GetCardView(o.prev).HideWedgeOutlines();
			view.HideWedgeOutlines();
			if(o.next.IsSome) {
				GetCardView(o.next).HideWedgeOutlines();
				rightLaser.Hide();
			}
		}

		// A match between different owners shows the PC match expression; a match between
		// same-owner cards shows the NPC one.
		if(o.match) {
			brock.sprite.DOKill();
			if(o.card.playerType != o.prev.playerType) {
				brock.SetSprite(data.pcMatchExpression);

			} else {
				brock.SetSprite(data.npcMatchExpression);
			}
		}

		HandleEffectsDidAnimateIntoPlace(view, o.card.effect);

		// The tutorial video plays once for each effect kind, when SetTutorialFlag returns true;
		// Fatigue never triggers one.
		if(o.card.effect != EffectType.None && o.card.effect != EffectType.Fatigue) {
			var type = Card.GetTutorialType(o.card.effect);
			
			if(SaveManager.Instance.SetTutorialFlag(type)) {
				await TutorialVideo.Instance.Play(type, preDelay: 1000, postDelay: 500);
			}
		}

		// An NPC Listen card opens the prompt at 0/2 unless the game is ending. Each PC card while
		// listening updates the count, and the prompt closes at 2 or when the PC plays a Listen
		// card.
		if(o.card.effect == EffectType.Listen && o.card.IsNPC && !o.willEnd) {
			await ShowPrompt(vd.listenPromptRevealDuration, GetListenText(0)).Async();
			listening = true;
		}
		else if(listening && o.card.IsPC) {
			promptText.text = GetListenText(o.chainCount);
			if(o.chainCount == 2 || o.card.effect == EffectType.Listen) {
				await HidePrompt(vd.listenPromptRevealDuration).Async();
				listening = false;
			}
		}

		if(o.wasPreview) {
			view.Init(o.card, true).Unpreview();
		}
	}

	/// <summary>
	/// Nothing to animate when a connection ends.
	/// </summary>
	public UniTask Execute(ConnectEnd o) {
		return UniTask.CompletedTask;
	}

	/// <summary>
	/// PC cards become visible and the hand finishes its observe effect. NPC cards have their
	/// observe icons fade in at the same time, since each fade is inserted at time 0.
	/// </summary>
	public async UniTask Execute(ShowHand o) {
		if(o.player == PlayerType.PC) {
			foreach(var card in o.hand) {
				GetCardView(card).UpdateVisibility(true);
			}
			await handView.FinishObserveEffect();
		} else {
			var s = DOTween.Sequence();
			foreach(var card in o.hand) {
				var view = GetCardView(card);
				view.observeIcon.gameObject.SetActive(true);
				view.UpdateVisibility(true);
				s.Insert(0, view.observeIcon.DOFade(1, 0.2F));
			}

			await s.Async();
		}
	}

	/// <summary>
	/// Moves the transform by distance along local X relative to where it starts.
	/// </summary>
	static Tweener GetHighlightMover(Transform t, float distance, float duration, Ease ease = Ease.Linear) {
		return t.DOLocalMoveX(distance, duration)
			.SetRelative()
			.SetEase(ease);
	}

	/// <summary>
	/// Creates a light strip 2 units tall. It is placed half its width plus half a card spacing
	/// left of the view's centre, so its right side lines up with that point.
	/// </summary>
	SymbolLight CreateHighlight(string name, LightChannel channel, CardView view, float width, Transform parent) {
		var obj = new GameObject(name);
		var highlight = obj.AddComponent<SymbolLight>().Init(lightMan);
		highlight.channel = channel;
		highlight.transform.SetParent(parent);
		highlight.size = new Vector2(width, 2f);
		highlight.transform.position = view.transform.position + Vector3.left * kCardSpacingX * 0.5f + Vector3.left * highlight.size.x * 0.5f;

		return highlight;
	}

	/// <summary>
	/// Lights the shared symbols blue and sweeps a highlight twice as wide as the left card by its
	/// own width. It sweeps once before the shield appears and once alongside it. The first time
	/// this runs, the code waits for the sweep, cleans up and plays the shield tutorial. Otherwise
	/// the sweep runs on without being awaited, and cleanup runs from OnKill, which DOTween also
	/// calls when a sequence auto-kills on completion.
	/// </summary>
	public async UniTask Execute(CreateShield o) {
		var left = GetCardView(o.left);
		var right = GetCardView(o.right);
		var sequence = right.shieldView.In();
		right.UpdateShield(ShieldType.Normal);
		var symbols = o.symbols;
		left.AddLightColor(Color.blue, symbols);
		right.AddLightColor(Color.blue, symbols);
		SymbolLight highlight = CreateHighlight("Shield Highlight", LightChannel.Blue, left, left.mainRenderer.bounds.size.x * 2, right.transform);
		float distance = highlight.size.x;
		var s = DOTween.Sequence()
			.Append(GetHighlightMover(highlight.transform, distance, 0.5f))
			.Append(sequence)
			.Join(GetHighlightMover(highlight.transform, distance, 0.5f))
			.SetTarget(right.shieldView);

		void CleanUpHighlight() {
			if(highlight != null && highlight.gameObject != null) {
				Object.Destroy(highlight.gameObject);
			}
			left.SubtractLightColor(Color.blue, symbols);
			right.SubtractLightColor(Color.blue, symbols);
		}

		if(SaveManager.Instance.SetTutorialFlag(TutorialType.Shield)) {
			await s.Async();
			CleanUpHighlight();
			await TutorialVideo.Instance.Play(TutorialType.Shield, preDelay: 500, postDelay: 500);
		}
		else {
			s.OnKill(CleanUpHighlight);
		}
	}

	/// <summary>
	/// A one-time shield breaks and waits 500 ms, while others play the out animation. The shield
	/// state is cleared a frame later.
	/// </summary>
	public async UniTask Execute(RemoveShield o) {
		var view = GetCardView(o.card);
		if(o.oneTime) {
			view.shieldView.Break();
			await UniTask.Delay(500);
		} else {
			view.shieldView.Out();
		}
		await UniTask.DelayFrame(1);
		view.UpdateShield(ShieldType.None);
	}

	public async UniTask Execute(Block o) {
		brock.sprite.DOKill();
		brock.SetSprite(data.blockExpression);
		var view = GetCardView(o.card);
		view.UpdateShield(ShieldType.None);
		await view.shieldView.Break().Async();
	}

	/// <summary>
	/// Records a failure, passes the strike total to ink and shows strike dialogue. The arrow
	/// advances only while strikes remain: with strikeCount 3, the third strike skips it.
	/// </summary>
	public async UniTask Execute(Strike o) {
		Sound.Play_sequence_end_fail_card_placed(GetCardView(o.card).gameObject);
		resultHistory.Add(false);

		story.SetVariable("strikes", o.strikes);
		await boxTimeline.AnimateStrike().Async();

		await Bark(true);

		if(o.strikes < eventData.strikeCount) {
			await boxTimeline.AnimateArrowOver().Async();
		}
	}

	/// <summary>
	/// Slides the listed cards left onto the target, staggered by 0.1 s, so with four cards the
	/// last starts at 0.3 s. All but the last listed card are destroyed and unregistered. When an
	/// effect caused the collapse, its card first nudges right by one unit.
	/// </summary>
	public async UniTask Execute(Collapse o) {
		var cards = o.cards;
		bool fromEffect = o.effectTarget.IsSome;

		if(fromEffect) {
			//end card slide right to appear like it pushed other cards
			var view = GetCardView(cards.Last());
			HandleEffectsWillCollapse(view);
			await view.transform.DOLocalMoveX(1, 0.3f)
				.SetRelative()
				.Async();
		}

		var endPosition = GetCardView(o.target).transform.localPosition;
		//start rest of cards sliding left, staggered so the order is obvious (especially in the case of a chain to the same anchor)
		var s = DOTween.Sequence();
		for(int i = 0; i < cards.Count; i++) {
			var card = cards[i];
			var view = GetCardView(card);
			s.Insert(i * 0.1f, view.transform.DOLocalMoveX(endPosition.x, 0.2f)
						).InsertCallback(i * 0.1f, () => {
							Sound.Play_sequence_end_fail_cards_collapse_left(view.gameObject);
						});
		}
		await s.Async();

		//the last (leftmost) card is the anchor,
		//except in the effect case, where it is the card used to create the effect
		for(int i = 0; i < (cards.Count - 1); i++) {
			var card = cards[i];
			Object.Destroy(GetCardView(card).gameObject);
			viewMap.Remove(card.id);
		}

		if(fromEffect) {
			HandleEffectsDidCollapse(GetCardView(cards.Last()), GetCardView(o.effectTarget));
		}

		deckCount.text = $"{o.deckCount}";
	}

	/// <summary>
	/// Replaces the anchor view with the card's existing view and destroys the old anchor object.
	/// </summary>
	public UniTask Execute(UpdateAnchor o) {
		var newAnchorView = GetCardView(o.card);
		Object.Destroy(anchorView.gameObject);
		anchorView = newAnchorView;
		return UniTask.CompletedTask;
	}

	/// <summary>
	/// Shows the sequence opening dialogue and re-lays the slots to the new sequence length.
	/// </summary>
	public async UniTask Execute(BeginSequence o) {
		await Bark(false, o.sequenceLength);
	}

	/// <summary>
	/// Celebrates a finished sequence and moves play on to the next one. The red highlight spans 3
	/// * count + 0.15; four cards give 12.15, and the sweep lasts 12.15 / 18.15, about 0.67 s. Each
	/// card's particle time is when the InSine sweep reaches its right edge. Solving 1 - cos(τπ/2)
	/// = n gives τ = acos(1 - n) / (π/2), scaled by the sweep time and offset by the sweep's 0.5 s
	/// start. For card 0 of four, n = 3.15 / 12.15, about 0.26, so t ≈ 0.81 s; the last card gets n
	/// = 1 and t = 0.5 + time.
	/// </summary>
	public async UniTask Execute(CompleteSequence o) {
		resultHistory.Add(true);

		var anchor = GetCardView(o.cards[0]);

		//the distance between the left edge of the anchor and the right edge of the final card in the sequence
		//Used to scale the time for the highligh to move
		var highlight = CreateHighlight("Complete Sequence Highlight", LightChannel.Red, anchor, kCardSpacingX*o.cards.Count + kAnchorSpacingX, symbolEffectParent);
		float distance = highlight.size.x;

		//The time needed to move the highlight light streak to move the above distance
		var time = distance / 18.15f;

		Sound.RTPC_sequence_win_chargeup(0);
		connectionParticles.Clear();

		// The anchor's materials are saved so the new anchor can switch back after the additive
		// red treatment.
		Material defaultFrontMaterial = anchor.mainRenderer.sharedMaterial;
		Material defaultSwirlMaterial = anchor.swirl.sharedMaterial;

		var s = DOTween.Sequence();
		for(var i = 0; i < o.cards.Count; i++) {
			var card = o.cards[i];
			var view = GetCardView(card);

			//update the material and colors of the cards
			view.mainRenderer.sharedMaterial = data.additiveColorMaterial;
			view.mainRenderer.color = Color.black;
			view.AddLightColor(Color.red, ConnectorType.Circle | ConnectorType.Triangle | ConnectorType.Square | ConnectorType.Diamond | ConnectorType.Spiral | ConnectorType.Dog);

			view.swirl.sharedMaterial = data.symbolMaterial;
			view.swirl.color = Color.red;

			s.Insert(i*0.1f,
				view.mainRenderer.DOColor(new Color(0.25f, 0.25f, 0.225f, 1), 0.167f)
			);

			//normalize the current card's X position by its distance from the anchor
			//and the distance to the end of the last card in the sequence
			float n = ((i + 1) * kCardSpacingX + kAnchorSpacingX) / distance;

			//add 0.5 to find time to start the particle effect.
			float t = 0.5f + Mathf.Acos(-n + 1) * time / (Mathf.PI * .5f);

			var verticalOffset = Vector3.down * 0.25f;

			if(i < o.cards.Count - 1) {
				var nextView = GetCardView(o.cards[i + 1]);

				var particles = Object.Instantiate(connectionParticlesPrefab);
				particles.transform.localPosition = Vector3.Lerp(view.rightConnector.position, nextView.leftConnector.position, 0.5f);
				connectionParticles.Add(particles);

				s.InsertCallback(t, () => {
						particles.Play();
						Sound.Play_UI_sequence_end_win_matchShake(view.wedgeRight.gameObject);
				}).Join(view.wedgeRight.DOPunchPosition(verticalOffset, 0.2f, 10, 1f))
				.Join(nextView.wedgeLeft.DOPunchPosition(verticalOffset, 0.2f, 10, 1f));
			}
			else { //last card
				//position the outline particles on the last card
				lastCardOutlineParticles.transform.position = view.transform.position;
				lastCardDotParticles.transform.position = view.transform.position;

				s
					.InsertCallback(t,() => {
							Sound.Play_UI_sequence_end_win_lastCardHighlight(view.gameObject);
							view.shieldView.InitScaleUp(view.transform.parent);
					})
					.Join(view.transform.DOScale(1.2f, 0.083f).SetEase(Ease.Linear))
					.InsertCallback(t + 0.083f,() =>{
							lastCardOutlineParticles.Play();
							lastCardDotParticles.Play();
					})
					.Join(view.transform.DOScale(1f, 0.583f)).AppendCallback(view.shieldView.FinishScaleUp);
			}
		}

		var t0 = highlight.transform;
		var p0 = t0.localPosition.x;
		var p1 = p0 + distance;

		// The charge-up parameter follows the highlight's progress from 0 to 100 and resets to 0
		// when the sweep ends.
		var tw = GetHighlightMover(t0, distance, time, Ease.InSine)
			.OnStart(() => Sound.Play_sequence_end_win_charge_LOOP(gameObject))
			.OnUpdate(() => Sound.RTPC_sequence_win_chargeup(Mathf.InverseLerp(p0, p1, t0.localPosition.x) * 100))
			.OnComplete(() => {
				Sound.Stop_sequence_end_win_charge_LOOP(gameObject);
				Sound.RTPC_sequence_win_chargeup(0);
				highlight.size.x += 2f;
			});

		s.Insert(0.5f, tw);
		await s.Async();

		var index = o.remaining;
		await boxTimeline.AnimateCheck().Async();

		if(SaveManager.Instance.SetTutorialFlag(TutorialType.BoxTimeline)) {
			await TutorialVideo.Instance.Play(TutorialType.BoxTimeline, preDelay: 1000, postDelay: 500);
		}

		story.SetStitch($"sequence_{currentSequenceIndex}_end");
		await Bark(false);
		// Non-strike dialogue gathered since the last check is handed to the box timeline, then
		// emptied.
		boxTimeline.SetBarkText(checkHistory, DoHistoryText);
		checkHistory.Clear();

		// The last sequence ends the work here, with no new anchor.
		if(index == eventData.sequenceCount - 1) {
			return;
		}

		// Read before the index advances, so it uses the finished sequence's length: 5 gives 0.333
		// s and 3 gives 0.2 s.
		float duration = 0.333f * (eventData.sequence[currentSequenceIndex] / 5f);
		story.SetStitch($"sequence_{++currentSequenceIndex}_start");

		var newAnchorView = GetCardView(o.newAnchor);
		if(o.newAnchor.shieldType == ShieldType.Normal) {
			await newAnchorView.shieldView.Anchorize().Async();
		}

		foreach(var particles in connectionParticles) {
			Object.Destroy(particles.gameObject);
		}
		connectionParticles.Clear();

		var newAnchorPosition = newAnchorView.transform.localPosition.x;

		//sequence anchor and any last second card move over top of it
		var anchorSequence = DOTween.Sequence()
			.Append(newAnchorView.transform.DOScale((Vector2.one * 1.2f), 0.25f).SetEase(Ease.OutExpo));

		var count = o.cards.Count - 1;
		// Cards slide from last to second onto the new anchor, starting at 0.25 s and 0.042 s
		// apart.
		for(var i = count; i >= 1; i--) {
			var card = o.cards[i];
			var view = GetCardView(card);
			var delay = ((count - i) * 0.042f) + 0.25f;
			anchorSequence.InsertCallback(delay, () => Sound.Play_sequence_end_win_card_slide(view.gameObject))
				.Join(view.transform.DOLocalMoveX(newAnchorPosition, duration));
		}

		//position outline ps
		lastCardOutlineParticles.transform.position = anchor.transform.position;
		lastCardOutlineParticles.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
		lastCardDotParticles.transform.position =  anchor.transform.position;

		await anchorSequence
			.AppendCallback(() => {
				// Destroys the middle entries only; the first entry, the old anchor, is destroyed
				// after the animation.
				for(int j = 1; j < o.cards.Count - 1; j++) {
					Object.Destroy(GetCardView(o.cards[j]).gameObject);
				}
				Sound.Play_sequence_end_win_stack_move_left(newAnchorView.gameObject);
			})
			.Append(newAnchorView.transform.DOLocalMoveX(anchor.transform.localPosition.x, 0.375f).SetEase(Ease.InOutQuad))
			.AppendInterval(0.167f)
			.AppendCallback(() => Sound.Play_sequence_end_win_stack_lands_left(newAnchorView.gameObject))
			.Append(newAnchorView.transform.DOScale(Vector2.one, 0.292f).SetEase(Ease.InQuad))
			.InsertCallback(1.458f, () => {
				lastCardOutlineParticles.Play();
				lastCardDotParticles.Play();
			})
			.Join(DOTween.To(
					() => Color.red,
					v => {
							newAnchorView.SetLightColor(v, ConnectorType.Circle | ConnectorType.Triangle | ConnectorType.Square | ConnectorType.Diamond | ConnectorType.Spiral | ConnectorType.Dog);
							newAnchorView.swirl.color = v;
					},
					Color.black,
					0.167f).SetTarget(newAnchorView)
			)
			.Join(newAnchorView.mainRenderer.DOColor(Color.black, 0.167f)) // No lighting
			.Async();

		//added this here to clean up "ghost" light mesh 
		Object.Destroy(highlight.gameObject);

		newAnchorView.mainRenderer.sharedMaterial = defaultFrontMaterial;
		newAnchorView.mainRenderer.color = Color.white;
		newAnchorView.swirl.sharedMaterial = defaultSwirlMaterial;
		newAnchorView.swirl.color = Color.white;

		Object.Destroy(anchor.gameObject);

		anchorView = newAnchorView;

		await boxTimeline.AnimateArrowOver().Async();
		deckCount.text = $"{o.deckCount}";
	}

	/// <summary>
	/// Narrows deck-building candidates by the flag. NewSymbol keeps cards with any connector
	/// absent from symbols. LeastOwnedSymbol counts each symbol in the list and keeps cards with
	/// any of the lowest-count symbols. For [Circle, Circle, Square, Triangle], that keeps cards
	/// with Square or Triangle. An empty symbols list, or any other flag, returns every card.
	/// </summary>
	public IEnumerable<Card> FilterCards(FilterFlags flag, List<ConnectorType> symbols, List<EffectType> effects, List<Card> cards) {
		switch(flag) {
		case FilterFlags.NoEffect:
			return cards.Where(c => c.effect == EffectType.None);
		case FilterFlags.AnyEffect:
			return cards.Where(c => c.effect != EffectType.None);
		case FilterFlags.NewEffect:
			return cards.Where(c => !effects.Contains(c.effect));
		case FilterFlags.NewSymbol:
			return cards.Where(c =>
				c.AllConnectors.Distinct().Except(symbols.Distinct()).Any());

		case FilterFlags.LeastOwnedSymbol:
			var minSymbols =
				symbols.GroupBy(s => s)
					.Select(g => new {Connector = g.Key, Count = g.Count()})
					.GroupBy(g => g.Count, g => g.Connector)
					.OrderBy(g => g.Key)
					.Select(g => g.ToList())
					.FirstOrDefault();

			if(minSymbols != null) {
				return cards.Where(c => c.AllConnectors.Any(connector => minSymbols.Contains(connector)));
			}
			break;
		}

		return cards;
	}

	/// <summary>
	/// TrySetResult lets the first GameOver decide the result that Go is waiting on; later ones are
	/// ignored.
	/// </summary>
	public UniTask Execute(GameOver o) {
		gameOverTcs.TrySetResult(o.state);
		return UniTask.CompletedTask;
	}

	/// <summary>
	/// A PC card slides off to x = -20 and its tweens are killed before destruction; an NPC card
	/// leaves its hand and is destroyed at once.
	/// </summary>
	public async UniTask Execute(Discard o) {
		var view = GetCardView(o.card);
		if(o.card.playerType == PlayerType.PC) {
			handView.Remove(view);
			await view.transform.DOMoveX(-20, 0.1f).Async();
			view.mainRenderer.transform.DOKill();
			view.colorGroup.DOKill();
		} else {
			npcHandView.Remove(view);
		}
		Object.Destroy(view.gameObject);
	}
}
}

/*
 * Lets the player pick a card mid-game and manages the prompt used for card choice and Listen
 * counts. It also holds fields shared across the partial files: the game-over completion source,
 * reusable layer lists for Bark and the dialogue history awaiting a completed sequence.
 */
using System.Collections.Generic;
using DG.Tweening;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

namespace Mivitec {

public partial class GameController {

	readonly UniTaskCompletionSource<GameState> gameOverTcs = new UniTaskCompletionSource<GameState>();

	/// <summary>
	/// Reused by each Bark to hold the objects whose layers it changes and later restores.
	/// </summary>
	readonly List<Transform> noBlurChildren = new List<Transform>(150);
	readonly List<Transform> blurFadeChildren = new List<Transform>(150);

	readonly List<BarkLine> checkHistory = new List<BarkLine>();

	/// <summary>
	/// Adds a card's staggered fly-in to the sequence: it starts transparent and offset by
	/// prepareCardFlyStartX, then moves back to its current x while fading in.
	/// </summary>
	void CardFly(Sequence sequence, CardView view, int i, float offset) {
		view.colorGroup.SetFromChildren();
		view.colorGroup.Color = new Color(1, 1, 1, 0);
		float x = view.transform.localPosition.x;
		sequence
			.Insert(i * vd.prepareCardStagger + offset, view.transform.DOLocalMoveX(x + vd.prepareCardFlyStartX, vd.prepareCardFlyAndFadeDuration)
				.From())
			.Join(view.colorGroup.DOFade(1, vd.prepareCardFlyAndFadeDuration));
	}

	/// <summary>
	/// Only PC choices are handled, and NPC requests return at once. A Listen prompt is hidden and
	/// its text restored afterwards. The continue button appears under the last card clicked, and
	/// the command's tcs receives that card before the hands rise again.
	/// </summary>
	public async UniTask Execute(ChooseCard o) {

		if(o.playerType == PlayerType.PC) {
			SetAdvanceTextButtonActive(true);
			string restorePrompt = null;
			if(listening) {
				restorePrompt = promptText.text;
				await HidePrompt(vd.preparePromptRevealDuration).Async();
			}

			await DOTween.Sequence()
				.Append(handsParent.DOLocalMoveY(handChooseLocator.localPosition.y, vd.prepareHandDropDuration))
				.Insert(vd.preparePromptRevealDelay, ShowPrompt(vd.preparePromptRevealDuration, "Choose a card to add to your hand."))
				.Async();

			CardView selection = null;
			chooseGrid.AddRange(o.choices, v => {
				chooseCardContinue.gameObject.SetActive(true);
				chooseCardContinue.transform.position = v.transform.position + Vector3.down * 2;
				selection = v;
			});
			chooseGrid.Layout();

			foreach(var view in chooseGrid.views) {
				view.sortingGroup.sortingLayerName = "Special Stuff";
			}

			await chooseGrid.Fly().Async();
			SetAdvanceTextButtonActive(false);
			await chooseCardContinue.OnClickAsync();
			chooseCardContinue.gameObject.SetActive(false);
			chooseGrid.Hide();
			o.tcs.TrySetResult(selection.Card);

			await DOTween.Sequence()
				.Append(HidePrompt(vd.preparePromptRevealDuration))
				.Insert(vd.prepareHandRiseDelay, handsParent.DOLocalMoveY(handGameplayLocator.localPosition.y, vd.prepareHandDropDuration))
				.Async();

			if(restorePrompt != null) await ShowPrompt(vd.listenPromptRevealDuration, restorePrompt).Async();
		}
	}

	Tweener ShowPrompt(float duration, string text) {
		promptGroup.gameObject.SetActive(true);
		// T is reset to 0 so every reveal starts from fully hidden.
		promptGroup.T = 0;
		promptText.text = text;
		return promptGroup.Reveal(duration);
	}

	Tweener HidePrompt(float duration) {
		// The prompt object is deactivated only after the dissolve finishes.
		return promptGroup.Dissolve(duration).OnComplete(() => {
			promptGroup.gameObject.SetActive(false);
		});
	}

	string GetListenText(int count) {
		return $"You must play 2 cards. {count}/2 played.";
	}

	void OnDisable() {
		brock.sprite.DOKill();
	}

	void OnDestroy() {
		Sound.Stop_deck_building_card_select_loop(gameObject);
		Sound.SetCardSelectState(0);
	}
}}

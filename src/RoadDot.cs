/*
 * Plays the show and hide animations of a road marker made of a dot and a ring, built with DOTween
 * sequences. Each method builds one sequence for the ring and one for the dot, joins them so they
 * run together, and returns the combined sequence for the caller to run or chain. Durations are
 * written as sixtieths of a second.
 */
using System.Linq;
using UnityEngine;

using DG.Tweening;
 
namespace Mivitec {
	/* ---------------------------------------------------
	 *  Transition effect for road/marker selection 
	 * ------------------------------------------------ */
	
	public class RoadDot : MonoBehaviour {
		public SpriteRenderer dot;
		public SpriteRenderer ring;
		
		/* --------------------------------
		 *  Reset scale and alpha
		 * ------------------------------ */

		void Init() {
			dot.transform.localScale = new Vector3(0,0,1);
			dot.SetAlpha(1);

			ring.transform.localScale = Vector3.one;
			ring.SetAlpha(0);
		}

		/* --------------------------------
		 *  Effect when the road marker appears
		 * ------------------------------ */
		
		public Sequence Appear(float delay) {
			// Hides both parts during the delay: the dot has zero scale and the ring has zero
			// alpha.
			Init();

			// After the delay the ring shows at 0.35 alpha, grows to 0.9 while fading in over 5/60
			// s, then shrinks to 0.3 over 12.5/60 s.
			var ringTween = DOTween.Sequence().AppendInterval(delay).AppendCallback(() => {
				ring.SetAlpha(0.35f);
			}).Append(ring.transform.DOScale(0.9f, 5/60f).SetEase(Ease.Linear)).Join(ring.DOFade(1, 5/60f).SetEase(Ease.Linear)).Append(ring.transform.DOScale(0.3f, 5/60f * 2.5f).SetEase(Ease.Linear));
			
			// The dot jumps to 0.62, grows to 1.2, holds, dips to 0.9 and settles at 1, taking
			// 22.5/60 s after the delay.
			var dotTween = DOTween.Sequence().AppendInterval(delay).AppendCallback(() => {
				dot.transform.localScale = new Vector3(0.62f, 0.62f, 1f);
			}).Append(dot.transform.DOScale(1.2f, 5/60f).SetEase(Ease.Linear)).AppendInterval(5/60f).Append(dot.transform.DOScale(0.9f, 7.5f/60f).SetEase(Ease.Linear)).Append(dot.transform.DOScale(1, 5/60f).SetEase(Ease.Linear));
			
			// Both parts start together, so the whole lasts delay plus 22.5/60 s.
			return DOTween.Sequence().Append(ringTween).Join(dotTween);
		}
		
		/* --------------------------------
		 *  Effect when the road marker leaves the screen
		 * ------------------------------ */

		public Sequence Disappear() {
			// No reset runs first, so the dot shrinks from whatever scale it has; the ring takes
			// 20/60 s and the dot 25/60 s.
			var ringTween = DOTween.Sequence().AppendCallback(() => {
				ring.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
			}).Append(ring.transform.DOScale(1.5f, 7.5f/60f)).Append(ring.transform.DOScale(0.6f, 10/60f).SetEase(Ease.InQuad)).AppendInterval(2.5f/60f).AppendCallback(() => {
				ring.SetAlpha(0f);
			});

			// The scales stay at 0.6 and 0.25, and only the alpha hides each part.
			var dotTween = DOTween.Sequence().Append(dot.transform.DOScale(1.2f, 7.5f/60f).SetEase(Ease.Linear)).AppendInterval(5/60f).Append(dot.transform.DOScale(0.9f, 5/60f).SetEase(Ease.Linear)).Append(dot.transform.DOScale(0.25f, 5/60f).SetEase(Ease.Linear)).AppendInterval(2.5f/60f).AppendCallback(() => {
				dot.SetAlpha(0f);
			});
			
			return DOTween.Sequence().Append(ringTween).Join(dotTween);
		}
	}
}

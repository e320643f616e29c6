/*
 * Hooks for effect visuals and sounds, called from the ConnectBegin and Collapse handlers when a
 * card is placed or a collapse begins and ends.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UniRx.Async;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Mivitec{
	public partial class GameController {
		/// <summary>
		/// Runs only for an inserted card: it plays the card's effect particles, its sound event
		/// and the symbol animation.
		/// </summary>
		void HandleEffectsWillAnimateIntoPlace(CardView view, bool insert){
			if (!insert) {
				return;
			}
			view.PlayEffectVFX(data, view.transform);
			view.PostEffectEvent(data);
			view.AnimateEffectSymbol();
		}
		/// <summary>
		/// The effect argument only stops the work when it is None; the switch then reads the
		/// card's own effect. Chain and Duplicate also play particles. Choose, Inherit, Redraw and
		/// ViewHand only post the event and animate the symbol. Any other effect does nothing.
		/// </summary>
		void HandleEffectsDidAnimateIntoPlace(CardView view,EffectType effect){
			if(effect == EffectType.None){
				return;
			}
			switch(view.Card.effect){
				case EffectType.None:
					return;
				case EffectType.Chain:
					view.PlayEffectVFX(data, view.transform);
					view.PostEffectEvent(data);
					view.AnimateEffectSymbol();
					return;
				case EffectType.Choose:
					view.PostEffectEvent(data);
					view.AnimateEffectSymbol();
					return;
				case EffectType.Duplicate:
					view.PlayEffectVFX(data, view.transform);
					view.PostEffectEvent(data);
					view.AnimateEffectSymbol();
					return;
				case EffectType.Inherit:
					view.PostEffectEvent(data);
					view.AnimateEffectSymbol();
					return;
				case EffectType.Redraw:
					view.PostEffectEvent(data);
					view.AnimateEffectSymbol();
					return;
				case EffectType.ViewHand:
					view.PostEffectEvent(data);
					view.AnimateEffectSymbol();
					return;
			}
		}
		void HandleEffectsWillCollapse(CardView view){
			view.PostEffectEvent(data);
			view.AnimateEffectSymbol();
		}
		/// <summary>
		/// The source card's effect particles are spawned at the target card's right connector.
		/// </summary>
		void HandleEffectsDidCollapse(CardView from,CardView to){					
				from.PlayEffectVFX (data, to.rightConnector);
		}
	}
}

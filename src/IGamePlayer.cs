/*
 * Player decisions, made asynchronously: a card to play paired with an int, a deck card to take,
 * and an int pair for deck building. Only the first one takes a cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UniRx.Async;

namespace Mivitec
{
	public interface IGamePlayer
	{
		UniTask<ValueTuple<Card, int>> ChooseCardToPlayAsync(CancellationToken ct, List<Card> sequence, List<Card> hand, List<Card> revealedOpponentCards);

		UniTask<Card> ChooseCardFromDeckAsync(List<Card> deck, List<Card> sequence, List<Card> hand);

		UniTask<ValueTuple<int, int>> ChooseDeckBuildAsync(List<CardDef> choices, List<PlayerCardDef> deck);
	}
}

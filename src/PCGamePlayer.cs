using System;
using System.Collections.Generic;
using System.Threading;
using UniRx.Async;

namespace Mivitec
{
    /// <summary>
    /// The player's side: plays come from dragging a card in the hand view, and a pick from the
    /// deck goes through a ChooseCard command, which GameController completes.
    /// </summary>
    public class PCGamePlayer : IGamePlayer
    {
        private CommandMan commander;
        private PlayerHandView handView;

        public PCGamePlayer(CommandMan commander, PlayerHandView handView)
        {
            this.commander = commander;
            this.handView = handView;
        }

        public async UniTask<(Card, int)> ChooseCardToPlayAsync(CancellationToken ct, List<Card> sequence, List<Card> hand, List<Card> revealedOpponentCards)
        {
            return await handView.GetCardAsync(ct);
        }

        public UniTask<Card> ChooseCardFromDeckAsync(List<Card> deck, List<Card> sequence, List<Card> hand)
        {
            var tcs = new UniTaskCompletionSource<Card>();
            commander.Command<ChooseCard>().Init(deck, hand, PlayerType.PC, tcs).Enqueue();
            return tcs.Task;
        }

        /// <summary>
        /// GameController runs deck building itself, so nothing calls this.
        /// </summary>
        public UniTask<(int, int)> ChooseDeckBuildAsync(List<CardDef> choices, List<PlayerCardDef> deck)
        {
            throw new NotSupportedException();
        }
    }
}

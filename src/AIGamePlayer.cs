using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UniRx.Async;

namespace Mivitec
{
    /// <summary>
    /// The rival. Its async methods finish at once (nothing is awaited) and draw only from
    /// UnityEngine.Random, since the runner wraps its calls in the save's seeded brackets. It
    /// scores every legal play and picks among the best at random; n is the capacity of its
    /// candidate list.
    /// </summary>
    public class AIGamePlayer : IGamePlayer
    {
        private bool prefersDoubles;
        private List<(Card, int)> best;
        private int bestScore;

        public AIGamePlayer(bool prefersDoubles, int n)
        {
            this.prefersDoubles = prefersDoubles;
            best = new List<(Card, int)>(n);
        }

        public async UniTask<(Card, int)> ChooseCardToPlayAsync(CancellationToken ct, List<Card> sequence, List<Card> hand, List<Card> revealedOpponentCards)
        {
            best.Clear();
            foreach (var card in hand)
            {
                // The end is always open; an Insert card may also go in a gap it matches on both
                // sides.
                for (int i = 1; i <= sequence.Count; i++)
                {
                    if (i == sequence.Count || card.effect == EffectType.Insert && sequence[i - 1].MatchesNext(card) && card.MatchesNext(sequence[i]))
                    {
                        var prev = sequence[i - 1];
                        var placed = Game.GetPreview(card, prev);
                        int score = prev.MatchesNext(placed) ? 8 : 0;
                        // A mismatched Collapse card still saves the play if it can backtrack.
                        if (score == 0 && card.effect == EffectType.Collapse && sequence.Take(sequence.Count - 1).Any(c => c.MatchesNext(card))) score = 4;
                        // Doubles are what accords are made of.
                        if (prefersDoubles && (placed.Input & placed.Output) != ConnectorType.None) score += 2;
                        // Leads to a card the opponent is known to hold.
                        if (revealedOpponentCards.Any(r => placed.MatchesNext(r))) score += 1;
                        Consider(card, i, score);
                    }
                }
            }
            return best.RandomElement();
        }

        /// <summary>
        /// Prefers a card that follows the last card played.
        /// </summary>
        public async UniTask<Card> ChooseCardFromDeckAsync(List<Card> deck, List<Card> sequence, List<Card> hand)
        {
            var last = sequence[sequence.Count - 1];
            best.Clear();
            foreach (var card in deck)
            {
                int score = last.MatchesNext(card) ? 2 : 0;
                if (prefersDoubles && (card.Input & card.Output) != ConnectorType.None) score += 1;
                Consider(card, 0, score);
            }
            return best.RandomElement().Item1;
        }

        /// <summary>
        /// GameController runs deck building itself, so nothing calls this.
        /// </summary>
        public UniTask<(int, int)> ChooseDeckBuildAsync(List<CardDef> choices, List<PlayerCardDef> deck)
        {
            throw new NotSupportedException();
        }

        private void Consider(Card card, int index, int score)
        {
            if (best.Count > 0 && score < bestScore) return;
            if (best.Count == 0 || score > bestScore) best.Clear();
            bestScore = score;
            best.Add((card, index));
        }
    }
}

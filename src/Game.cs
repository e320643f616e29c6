using System.Collections.Generic;

namespace Mivitec
{
    /// <summary>
    /// The rules of one encounter. sequence[0] is the anchor and sequence[i] fills slot i - 1.
    /// Every change is queued as a Command for the views: each play starts with ConnectBegin, and
    /// GameOver comes last.
    /// </summary>
    public class Game
    {
        public Player player = new Player { playerType = PlayerType.PC };
        public Player npc = new Player { playerType = PlayerType.NPC };
        public List<Card> sequence = new List<Card>(6);
        public Card anchor;
        public int sequenceCount; // sequences completed
        public int strikes;
        public ConnectorType finalSymbol; // output of the last card played

        public GameState State { get; private set; }
        public bool Over => State != GameState.Playing;

        private ICommandQueue queue;
        private EventData eventData;
        private PlayerType lastPlayerType;
        private int chainCount;
        private ConnectResult result;
        private readonly List<(Card, int)> moved = new List<(Card, int)>(6);

        /// <summary>
        /// Queues nothing: the views are not ready yet. Shuffles with UnityEngine.Random, inside
        /// the caller's seeded bracket.
        /// </summary>
        public Game(ICommandQueue queue, EventData eventData, CardDef anchor, List<PlayerCardDef> playerDeck, List<CardDef> npcDeck, int handSize, bool shuffle)
        {
            this.queue = queue;
            this.eventData = eventData;
            int id = 1;
            // The starting anchor belongs to neither side.
            this.anchor = new Card(id++, anchor, PlayerType.None);
            sequence.Add(this.anchor);
            foreach (var pcd in playerDeck) player.deck.Add(new Card(id++, pcd));
            foreach (var def in npcDeck) npc.deck.Add(new Card(id++, def, PlayerType.NPC));
            player.handSize = handSize;
            npc.handSize = eventData.npc.handSize;

            if (shuffle)
            {
                player.deck.ShuffleInPlace();
                npc.deck.ShuffleInPlace();
            }
        }

        private Player Get(PlayerType playerType) => playerType == PlayerType.PC ? player : npc;
        private int SlotCount => eventData.sequence[sequenceCount];

        public void InitialDraw()
        {
            Draw(player, player.handSize);
            Draw(PlayerType.NPC, -1);
        }

        /// <summary>
        /// Draws n cards from the top of the deck; -1 fills the hand to its size.
        /// </summary>
        public void Draw(PlayerType playerType, int n)
        {
            var p = Get(playerType);
            Draw(p, n < 0 ? p.handSize - p.hand.Count : n);
            // With both hands empty no one can play again, and the game would never end.
            if (player.hand.Count == 0 && npc.hand.Count == 0 && !Over) End(GameState.Lose);
        }

        private void Draw(Player p, int n)
        {
            for (; n > 0 && p.deck.Count > 0; n--)
            {
                var card = p.deck[0];
                p.deck.RemoveAt(0);
                p.hand.Add(card);
                queue.Command<Draw>().Init(card, player.deck.Count).Enqueue();
            }
        }

        /// <summary>
        /// Plays card from its owner's hand at index: the end, or a gap an Insert card matches on
        /// both sides (any other index means the end).
        /// </summary>
        public ConnectResult Connect(Card card, int index)
        {
            var owner = Get(card.playerType);
            int h = owner.hand.FindIndex(c => c.id == card.id);
            card = owner.hand[h];
            owner.hand.RemoveAt(h);

            bool insert = card.effect == EffectType.Insert && index > 0 && index < sequence.Count
                && sequence[index - 1].MatchesNext(card) && card.MatchesNext(sequence[index]);
            if (!insert) index = sequence.Count;
            var prev = sequence[index - 1];
            var next = sequence.GetChecked(index);
            var placed = GetPreview(card, prev);
            bool wasPreview = placed.id != card.id;
            placed.id = card.id;
            placed.revealed = false;
            bool match = WillMatch(card, index);
            finalSymbol = placed.Output;

            chainCount = card.playerType == lastPlayerType ? chainCount + 1 : 1;
            lastPlayerType = card.playerType;

            // Decide everything before queueing, since ConnectBegin announces the outcome.
            bool backtrack = false;
            int collapseIndex = !match && card.effect == EffectType.Collapse ? GetCollapseIndex(placed, out backtrack) : -1;
            // A mismatch is blocked by the card's own single-use accord, else by the newest accord.
            int accord = sequence.FindLastIndex(c => c.shieldType == ShieldType.Normal);
            bool blocked = !match && !backtrack && (placed.Shield || accord >= 0);
            bool strike = !match && !backtrack && !blocked;
            int prevStrikes = strikes;
            if (strike) strikes++;
            bool complete = !strike && !backtrack && sequence.Count >= SlotCount;
            bool willEnd = strike ? strikes >= eventData.strikeCount : complete && sequenceCount + 1 >= eventData.sequenceCount;
            int shieldIndex = GetCreateShieldIndex(placed, index);

            sequence.Insert(index, placed);
            moved.Clear();
            for (int i = index; i < sequence.Count; i++) moved.Add((sequence[i], i));
            queue.Command<ConnectBegin>().Init(placed, prev, next, match, insert, wasPreview, moved, chainCount, prevStrikes, strike, willEnd).Enqueue();

            // A single-use accord goes with the play: it blocks a mismatch or simply breaks.
            if (placed.Shield)
            {
                if (blocked) queue.Command<Block>().Init(placed).Enqueue();
                else queue.Command<RemoveShield>().Init(placed, true).Enqueue();
                SetShield(index, ShieldType.None);
            }
            else if (blocked)
            {
                queue.Command<Block>().Init(sequence[accord]).Enqueue();
                SetShield(accord, ShieldType.None);
            }

            if (shieldIndex > 0)
            {
                var symbols = Accord(sequence[shieldIndex - 1], sequence[shieldIndex]);
                SetShield(shieldIndex, ShieldType.Normal);
                queue.Command<CreateShield>().Init(sequence[shieldIndex - 1], sequence[shieldIndex], symbols).Enqueue();
            }

            var opponent = Get(card.IsPC ? PlayerType.NPC : PlayerType.PC);
            if (placed.effect == EffectType.ViewHand)
            {
                for (int i = 0; i < opponent.hand.Count; i++)
                {
                    var c = opponent.hand[i];
                    c.revealed = true;
                    opponent.hand[i] = c;
                }
                queue.Command<ShowHand>().Init(opponent.hand, card.playerType).Enqueue();
            }
            else if (placed.effect == EffectType.Redraw)
            {
                // The rest of the hand goes to the bottom of the deck; the refill draws anew.
                foreach (var c in owner.hand)
                {
                    queue.Command<Discard>().Init(c).Enqueue();
                    var back = c;
                    back.revealed = false;
                    owner.deck.Add(back);
                }
                owner.hand.Clear();
            }

            var cards = new List<Card>(sequence.Count);
            if (backtrack)
            {
                // The Collapse card takes the place of the cards after the one it matches.
                var target = sequence[collapseIndex];
                for (int i = sequence.Count - 2; i >= collapseIndex; i--) cards.Add(sequence[i]);
                ReturnToDecks(collapseIndex, sequence.Count - 1 - collapseIndex);
                cards.Add(placed);
                queue.Command<Collapse>().Init(cards, target, player.deck.Count, sequence[collapseIndex - 1]).Enqueue();
            }

            var end = GameState.Playing;
            if (strike)
            {
                queue.Command<Strike>().Init(placed, strikes, sequenceCount, prev.Output, placed.Input).Enqueue();
                if (willEnd)
                {
                    end = GameState.Lose;
                }
                else
                {
                    // Everything after the anchor goes back, and the sequence starts again.
                    for (int i = sequence.Count - 1; i >= 0; i--) cards.Add(sequence[i]);
                    ReturnToDecks(1, sequence.Count - 1);
                    queue.Command<Collapse>().Init(cards, sequence[0], player.deck.Count, default).Enqueue();
                }
            }
            else if (complete)
            {
                // The last card becomes the anchor; the old anchor and the rest go back.
                anchor = sequence[sequence.Count - 1];
                cards.AddRange(sequence);
                ReturnToDecks(0, sequence.Count - 1);
                queue.Command<CompleteSequence>().Init(anchor, cards, sequenceCount, anchor.Input, anchor.Output, player.deck.Count).Enqueue();
                sequenceCount++;
                if (willEnd) end = GameState.Win;
                else queue.Command<BeginSequence>().Init(SlotCount).Enqueue();
            }

            queue.Command<ConnectEnd>().Init(sequence).Enqueue();
            if (end != GameState.Playing) End(end);

            result = new ConnectResult
            {
                chain = placed.effect == EffectType.Chain,
                listen = placed.effect == EffectType.Listen && !Over,
                // No choice is offered from an empty deck: nothing could be picked.
                choose = placed.effect == EffectType.Choose && !Over && owner.deck.Count > 0
            };
            return result;
        }

        /// <summary>
        /// Finishes a Choose play: the chosen card moves from its owner's deck to the hand.
        /// </summary>
        public ConnectResult Connect2(Card card)
        {
            var owner = Get(card.playerType);
            int i = owner.deck.FindIndex(c => c.id == card.id);
            card = owner.deck[i];
            owner.deck.RemoveAt(i);
            owner.hand.Add(card);
            queue.Command<Draw>().Init(card, player.deck.Count).Enqueue();
            result.choose = false;
            return result;
        }

        public bool WillMatch(Card card, int index)
        {
            var prev = sequence[index - 1];
            var placed = GetPreview(card, prev);
            return prev.MatchesNext(placed) && (index >= sequence.Count || placed.MatchesNext(sequence[index]));
        }

        /// <summary>
        /// The card as played after prev: Inherit takes prev's output as its input, Duplicate takes
        /// it on both sides. A changed card gets id -1; Connect gives it back its own.
        /// </summary>
        public static Card GetPreview(Card card, Card prev)
        {
            if (card.effect == EffectType.Inherit)
            {
                card.Input = prev.Output;
            }
            else if (card.effect == EffectType.Duplicate)
            {
                card.Input = card.Output = prev.Output;
            }
            else
            {
                return card;
            }
            card.id = -1;
            return card;
        }

        /// <summary>
        /// For a Collapse card that mismatches at the end: the index after the nearest earlier card
        /// it matches. The cards from there on would go back to the decks.
        /// </summary>
        public int GetCollapseIndex(Card card, out bool occurred)
        {
            for (int k = sequence.Count - 2; k >= 0; k--)
            {
                if (sequence[k].MatchesNext(card))
                {
                    occurred = true;
                    return k + 1;
                }
            }
            occurred = false;
            return -1;
        }

        /// <summary>
        /// Where an accord forms if card goes to index: index when it forms with the card on the
        /// left, index + 1 when with the card pushed right by an insert, else -1.
        /// </summary>
        public int GetCreateShieldIndex(Card card, int index)
        {
            if (Accord(sequence[index - 1], card) != ConnectorType.None) return index;
            if (index < sequence.Count && Accord(card, sequence[index]) != ConnectorType.None) return index + 1;
            return -1;
        }

        /// <summary>
        /// The symbols an accord would light: one card from each side, the right one not yet
        /// shielded, four of the same symbol in a row.
        /// </summary>
        private static ConnectorType Accord(Card left, Card right)
        {
            bool sides = left.IsPC && right.IsNPC || left.IsNPC && right.IsPC;
            return sides && right.shieldType != ShieldType.Normal ? left.Input & left.Output & right.Input & right.Output : ConnectorType.None;
        }

        private void SetShield(int index, ShieldType shieldType)
        {
            var c = sequence[index];
            c.shieldType = shieldType;
            sequence[index] = c;
        }

        /// <summary>
        /// Takes count cards out of the sequence at start and puts them at the bottom of their
        /// owners' decks as authored. The starting anchor belongs to no one and is dropped.
        /// </summary>
        private void ReturnToDecks(int start, int count)
        {
            for (int i = start; i < start + count; i++)
            {
                var c = sequence[i];
                if (c.playerType != PlayerType.None) Get(c.playerType).deck.Add(new Card(c.id, c.def, c.playerType));
            }
            sequence.RemoveRange(start, count);
        }

        private void End(GameState state)
        {
            State = state;
            queue.Command<GameOver>().Init(state, sequenceCount, strikes, finalSymbol).Enqueue();
        }
    }
}

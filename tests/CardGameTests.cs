/*
 * Checks the card game's rules by dealing fixed decks into Game, playing cards by id and comparing
 * the text that Recorder logs for each command against expected lists. Deal clears the opening
 * draws from that log, so each expected list starts with the first play. Play looks a card up in
 * either hand before connecting it. One test drives twenty seeded encounters through GameRunner
 * with two AIGamePlayer sides and checks only rules that must hold on every run. The others trace
 * hand-picked plays step by step, then check fatigue removal, deck building and the save string of
 * PlayerCardDef.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UniRx.Async;
using UnityEngine;
using Xunit;

namespace Mivitec.Tests
{
    public class CardGameTests
    {
        const ConnectorType C = ConnectorType.Circle, T = ConnectorType.Triangle, S = ConnectorType.Square,
            Di = ConnectorType.Diamond, Sp = ConnectorType.Spiral, N = ConnectorType.None;

        /// <summary>
        /// Logs each command as it runs; commands are pooled and cleared afterwards, so only text is
        /// kept.
        /// </summary>
        class Recorder : ICommander
        {
            /// <summary>
            /// Append-only; tests clear it between steps so that each expected list holds only the
            /// entries one play produced.
            /// </summary>
            public readonly List<string> log = new List<string>();
            UniTask Add(string s) { log.Add(s); return UniTask.CompletedTask; }
            static string Ids(IEnumerable<Card> cards) => string.Join(",", cards.Select(c => c.id));
            public UniTask Execute(Draw o) => Add($"Draw {o.card.id}");
            /// <summary>
            /// Builds entries such as "ConnectBegin 9 mismatch strike": the id, then a word for
            /// each flag set. After insert come the moved cards as id@order, e.g. "6@1,2@2" when
            /// card 6 goes in at 1 and pushes card 2 to 2.
            /// </summary>
            public UniTask Execute(ConnectBegin o) => Add($"ConnectBegin {o.card.id}{(o.match ? "" : " mismatch")}"
                + (o.insert ? " insert " + string.Join(",", o.moved.Select(m => $"{m.card.id}@{m.order}")) : "")
                + (o.willStrike ? " strike" : "") + (o.willEnd ? " end" : ""));
            public UniTask Execute(ConnectEnd o) => Add("ConnectEnd");
            public UniTask Execute(BeginSequence o) => Add($"BeginSequence {o.sequenceLength}");
            public UniTask Execute(CompleteSequence o) => Add($"CompleteSequence {o.remaining} {Ids(o.cards)}");
            public UniTask Execute(GameOver o) => Add($"GameOver {o.state}");
            public UniTask Execute(Collapse o) => Add($"Collapse {Ids(o.cards)} > {o.target.id} {o.effectTarget.id}");
            public UniTask Execute(Block o) => Add($"Block {o.card.id}");
            public UniTask Execute(Strike o) => Add($"Strike {o.strikes}");
            public UniTask Execute(UpdateAnchor o) => Add("UpdateAnchor");
            public UniTask Execute(Discard o) => Add($"Discard {o.card.id}");
            public UniTask Execute(ChooseCard o) => Add("ChooseCard");
            public UniTask Execute(CreateShield o) => Add($"CreateShield {o.left.id} {o.right.id} {o.symbols}");
            public UniTask Execute(RemoveShield o) => Add($"RemoveShield {o.card.id}");
            public UniTask Execute(ShowHand o) => Add($"ShowHand {o.player} {Ids(o.hand)}");
        }

        /// <summary>
        /// D(C, T) is a card with a Circle input and a Triangle output; the effect defaults to
        /// none.
        /// </summary>
        static CardDef D(ConnectorType input, ConnectorType output, EffectType effect = EffectType.None) =>
            new CardDef { input = input, output = output, effect = effect };

        /// <summary>
        /// With shield true the card carries its own single-use accord, which blocks its mismatch
        /// or breaks when it matches, as AccordsBlockAMismatch shows.
        /// </summary>
        static PlayerCardDef P(CardDef def, bool shield = false) => new PlayerCardDef { def = def, shield = shield };

        /// <summary>
        /// Slots count plays per sequence: Event(2, 1, 2, 1) needs two cards for the first sequence
        /// and one for the second. The game is lost once strikes reach strikeCount.
        /// </summary>
        static EventData Event(int sequenceCount, int strikeCount, params int[] slots) => new EventData
        {
            npc = ScriptableObject.CreateInstance<NPCData>(),
            sequenceCount = sequenceCount,
            strikeCount = strikeCount,
            sequence = slots
        };

        static StoryPlus story;

        /// <summary>
        /// The runner reads the cycle from the story; one story serves every save here.
        /// </summary>
        static SaveManager Save(params PlayerCardDef[] deck) => new SaveManager
        {
            playerDeck = deck.ToList(),
            story = story ??= new StoryPlus { story = new Ink.Compiler("VAR cycle = 1\n-> END").Compile() }
        };

        /// <summary>
        /// Deals in order, without shuffling: the anchor is id 1, the player's cards follow from
        /// id 2, then the rival's. The opening draws are left out of the log.
        /// </summary>
        static (Game, Recorder) Deal(EventData e, CardDef anchor, PlayerCardDef[] pc, params CardDef[] npc)
        {
            var rec = new Recorder();
            // Hands fill from the front of each list and the rest stays in the deck in order: with
            // six player cards, ids 2 to 6 are in hand and 7 is in the deck.
            var game = new Game(new CommandMan(rec, null, null), e, anchor, pc.ToList(), npc.ToList(), 5, false);
            game.InitialDraw();
            rec.log.Clear();
            return (game, rec);
        }

        static PlayerCardDef[] Pc(params CardDef[] defs) => defs.Select(d => P(d)).ToArray();

        static ConnectResult Play(Game game, int id, int index = 0)
        {
            var card = game.player.hand.Concat(game.npc.hand).First(c => c.id == id);
            // Index 0 stands for the end of the sequence, so the anchor's own position can't be
            // asked for; tests pass 1 for the place right after the anchor. First throws if the id
            // is in neither hand.
            return game.Connect(card, index == 0 ? game.sequence.Count : index);
        }

        static int[] Ids(List<Card> cards) => cards.Select(c => c.id).ToArray();

        [Fact]
        public async Task EncounterThroughTheRunnerEndsAsTheRulesSay()
        {
            var pc = new[] { P(D(C, T)), P(D(T, S)), P(D(S, C)), P(D(C, C)), P(D(T, T), true), P(D(S, S, EffectType.Insert)),
                P(D(T, C, EffectType.Choose)), P(D(N, N, EffectType.Duplicate)), P(D(S, T, EffectType.Redraw)), P(CardDef.Fatigue) };
            var npc = new List<CardDef> { D(C, Di), D(Di, Sp), D(Sp, S), D(C, T, EffectType.Chain), D(T, S, EffectType.Listen),
                D(S, C, EffectType.ViewHand), D(C, S, EffectType.Inherit), D(T, C, EffectType.Collapse) };
            var outcomes = new HashSet<GameState>();
            for (int seed = 0; seed < 20; seed++)
            {
                // Seeding UnityEngine.Random makes each of the twenty runs repeatable as far as
                // the game draws on it.
                Random.InitState(seed);
                var e = Event(2, 2, 4, 5);
                e.overrideDeck = true;
                // The id check below expects npc.Count rival cards, so the rival plays this list.
                e.deck = new DeckDef { anchor = D(C, C), cards = npc };
                var rec = new Recorder();
                var runner = new GameRunner(e, Save(pc), new AIGamePlayer(false, 20), new AIGamePlayer(true, 20), new CommandMan(rec, null, null), true);
                var game = runner.game;

                var state = await runner.PlayGame(CancellationToken.None);

                Assert.Equal(game.State, state);
                // A win comes exactly when both sequences were completed; any other end needs both
                // strikes used or both hands empty.
                Assert.Equal(state == GameState.Win, game.sequenceCount == 2);
                Assert.True(state == GameState.Win || game.strikes == 2 || game.player.hand.Count + game.npc.hand.Count == 0);
                Assert.Equal($"GameOver {state}", rec.log.Last());
                Assert.Single(rec.log, s => s.StartsWith("GameOver"));
                // Strike and CompleteSequence entries are counted against the game's totals, so
                // each strike and each completed sequence is logged once.
                Assert.Equal(game.strikes, rec.log.Count(s => s.StartsWith("Strike")));
                Assert.Equal(game.sequenceCount, rec.log.Count(s => s.StartsWith("CompleteSequence")));
                // Every play starts with ConnectBegin and ends with ConnectEnd; only draws come between.
                bool inPlay = false;
                // The last entry is the GameOver checked above; it is left out so the pairing
                // check sees only plays and draws.
                foreach (var s in rec.log.Take(rec.log.Count - 1))
                {
                    // Outside a play inPlay is false, so the entry must be a Draw or a
                    // ConnectBegin; inside a play, anything but a second ConnectBegin passes. Each
                    // ConnectBegin or ConnectEnd then flips the flag.
                    Assert.True(s.StartsWith("Draw") || inPlay != s.StartsWith("ConnectBegin"), s);
                    if (s.StartsWith("ConnectBegin") || s == "ConnectEnd") inPlay = !inPlay;
                }
                // Every dealt card is in exactly one place.
                var all = game.player.hand.Concat(game.player.deck).Concat(game.npc.hand).Concat(game.npc.deck)
                    .Concat(game.sequence.Where(c => c.playerType != PlayerType.None)).Select(c => c.id).OrderBy(i => i);
                // Sequence cards whose playerType is None are dropped, and that covers the anchor,
                // since id 1 is not expected. With 10 player and 8 rival cards the ids must be
                // exactly 2 to 19.
                Assert.Equal(Enumerable.Range(2, pc.Length + npc.Count), all);
                outcomes.Add(state);
            }
            // Two distinct end states must occur across the seeds, so the runs can't all end the
            // same way.
            Assert.Equal(2, outcomes.Count);
        }

        [Fact]
        public void MismatchesStrikeAndCollapseUntilTheLastOne()
        {
            var (game, rec) = Deal(Event(1, 2, 3), D(C, C), Pc(D(C, T), D(S, S), D(C, C), D(C, C), D(C, C), D(T, T)),
                D(T, S), D(S, S), D(C, C), D(C, C), D(C, C));
            // Card 2 (Circle to Triangle) follows the Circle anchor. Rival card 9 then puts a
            // Square input after that Triangle, which gives the first of two strikes and a
            // collapse back to the anchor.
            Play(game, 2);
            Play(game, 9);
            Assert.Equal(new[] { "ConnectBegin 2", "ConnectEnd", "ConnectBegin 9 mismatch strike", "Strike 1", "Collapse 9,2,1 > 1 0", "ConnectEnd" }, rec.log);
            Assert.Equal(new[] { 1 }, Ids(game.sequence));
            // Collapsed cards go to the end of their owners' decks: card 2 behind the undealt 7,
            // and card 9 last in the rival's deck.
            Assert.Equal(new[] { 7, 2 }, Ids(game.player.deck));
            Assert.Equal(9, game.npc.deck.Last().id);

            rec.log.Clear();
            Play(game, 3);
            // Square card 3 after the Circle anchor is the second strike. Its play is flagged end,
            // no Collapse follows, and GameOver comes after ConnectEnd.
            Assert.Equal(new[] { "ConnectBegin 3 mismatch strike end", "Strike 2", "ConnectEnd", "GameOver Lose" }, rec.log);
            Assert.Equal(GameState.Lose, game.State);

            // With no card left on either side the game could never end.
            (game, rec) = Deal(Event(1, 2, 3), D(C, C), Pc());
            Assert.Equal(GameState.Lose, game.State);
        }

        [Fact]
        public void FilledSlotsCompleteSequencesUntilTheWin()
        {
            // With slots 2 then 1, plays 2 and 4 fill the first sequence and card 3 alone fills
            // the second.
            var (game, rec) = Deal(Event(2, 1, 2, 1), D(C, C), Pc(D(C, C), D(C, S)), D(C, C));
            Play(game, 2);
            Play(game, 4);
            // Rival card 4 lands right of the player's card 2 on a matching Circle, which forms a
            // Circle accord before the sequence completes.
            Assert.Equal(new[] { "ConnectBegin 2", "ConnectEnd", "ConnectBegin 4", "CreateShield 2 4 Circle",
                "CompleteSequence 0 1,2,4", "BeginSequence 1", "ConnectEnd" }, rec.log);
            // The last card is the new anchor and keeps its accord; the starting anchor is dropped.
            Assert.Equal(4, game.anchor.id);
            Assert.Equal(ShieldType.Normal, game.anchor.shieldType);
            Assert.Equal(new[] { 4 }, Ids(game.sequence));
            // When the first sequence completes, card 2 returns to the player's deck and card 4
            // stays as anchor, so the rival's deck is empty.
            Assert.Equal(new[] { 2 }, Ids(game.player.deck));
            Assert.Empty(game.npc.deck);

            rec.log.Clear();
            Play(game, 3);
            Assert.Equal(new[] { "ConnectBegin 3 end", "CompleteSequence 1 4,3", "ConnectEnd", "GameOver Win" }, rec.log);
            Assert.Equal(GameState.Win, game.State);
            Assert.Equal(2, game.sequenceCount);
            // After the final sequence, the anchor card 4 goes back to the rival's deck.
            Assert.Equal(4, game.npc.deck.Single().id);
        }

        [Fact]
        public void AccordsBlockAMismatch()
        {
            var (game, rec) = Deal(Event(1, 1, 5), D(C, C), new[] { P(D(C, C)), P(D(S, S)), P(D(S, S), true), P(D(C, T), true) }, D(C, C));
            Play(game, 2);
            // With the player's card on its left, or pushed right of it by an insert.
            Assert.Equal(2, game.GetCreateShieldIndex(game.npc.hand[0], 2));
            Assert.Equal(2, game.GetCreateShieldIndex(game.npc.hand[0], 1));
            Play(game, 6);
            Play(game, 3);
            // Square card 3 mismatches card 6's Circle output. The accord on 6 blocks it, so no
            // strike is counted and card 3 stays in the sequence.
            Assert.Equal(new[] { "ConnectBegin 2", "ConnectEnd", "ConnectBegin 6", "CreateShield 2 6 Circle", "ConnectEnd",
                "ConnectBegin 3 mismatch", "Block 6", "ConnectEnd" }, rec.log);
            Assert.Equal(new[] { 1, 2, 6, 3 }, Ids(game.sequence));
            // Blocking uses the accord up: card 6 at index 2 has no shield left.
            Assert.Equal(ShieldType.None, game.sequence[2].shieldType);
            Assert.Equal(0, game.strikes);

            // A single-use accord breaks when its card matches, and blocks its card's mismatch,
            // which still fills its slot.
            rec.log.Clear();
            Play(game, 4);
            Play(game, 5);
            // Card 5 is the fifth play, so its blocked mismatch still fills the slot of 5 and
            // wins.
            Assert.Equal(new[] { "ConnectBegin 4", "RemoveShield 4", "ConnectEnd", "ConnectBegin 5 mismatch end", "Block 5",
                "CompleteSequence 0 1,2,6,3,4,5", "ConnectEnd", "GameOver Win" }, rec.log);
        }

        [Fact]
        public void FatigueNeverMatchesAndOnlyTheDogRemovesIt()
        {
            var (game, rec) = Deal(Event(1, 1, 5), D(C, C), new[] { P(CardDef.Fatigue, true), P(CardDef.Fatigue) });
            // Card 2 is Fatigue with its own accord, so its mismatch is blocked. Card 3 has no
            // accord, and its strike, the only one allowed, loses the game.
            Play(game, 2);
            Assert.Equal(new[] { "ConnectBegin 2 mismatch", "Block 2", "ConnectEnd" }, rec.log);
            Play(game, 3);
            Assert.Equal(GameState.Lose, game.State);

            var e = Event(1, 1, 5);
            e.overrideDeck = true;
            e.deck = new DeckDef { anchor = D(C, C), cards = new List<CardDef>() };
            var save = Save(P(CardDef.Fatigue, true), P(D(C, C)), P(CardDef.Fatigue));
            Assert.False(new GameRunner(e, save, null, null, null, false).RemoveFatigue());
            e.npc.id = "dog";
            var runner = new GameRunner(e, save, null, null, null, false);
            // Each call drops one Fatigue copy, the later unshielded one first. Once none remain,
            // the call returns false and the deck is left as is.
            Assert.True(runner.RemoveFatigue());
            Assert.Equal(new[] { P(CardDef.Fatigue, true), P(D(C, C)) }, save.playerDeck);
            Assert.True(runner.RemoveFatigue());
            Assert.False(runner.RemoveFatigue());
        }

        [Fact]
        public void ChainListenAndChooseSetTheRunnersFlags()
        {
            // Cards 2, 3, 4 and 5 are the four plays that fill the single slot, so the Listen card
            // ends the game.
            var (game, rec) = Deal(Event(1, 1, 4), D(C, C), Pc(D(C, C, EffectType.Chain), D(C, C, EffectType.Choose),
                D(C, C, EffectType.Choose), D(C, C, EffectType.Listen), D(C, C), D(T, T)));
            Assert.True(Play(game, 2).chain);
            Assert.True(Play(game, 3).choose);
            // The choice is answered with the only deck card, 7, which is drawn into the hand;
            // Single throws if the deck holds more or fewer cards.
            var result = game.Connect2(game.player.deck.Single());
            Assert.False(result.choose);
            Assert.Equal("Draw 7", rec.log.Last());
            Assert.Contains(game.player.hand, c => c.id == 7);
            // Nothing to choose from an empty deck, and no listen once the game is over.
            Assert.False(Play(game, 4).choose);
            Assert.False(Play(game, 5).listen);
            Assert.Equal(GameState.Win, game.State);
        }

        [Fact]
        public void InheritAndDuplicateTakeThePreviousOutput()
        {
            var (game, rec) = Deal(Event(1, 2, 5), D(C, C), Pc(D(S, T, EffectType.Inherit), D(S, S)), D(N, N, EffectType.Duplicate));
            var inherit = game.player.hand[0];
            // The preview is a copy with id -1 whose input becomes the anchor's Circle output, so
            // a card authored with a Square input still matches at index 1.
            var preview = Game.GetPreview(inherit, game.sequence[0]);
            Assert.Equal((-1, C, T), (preview.id, preview.Input, preview.Output));
            Assert.True(game.WillMatch(inherit, 1));
            Play(game, 2);
            Play(game, 4);
            Assert.Equal(new[] { "ConnectBegin 2", "ConnectEnd", "ConnectBegin 4", "ConnectEnd" }, rec.log);
            // Once played, card 2 reads Circle in while def keeps its Square. The Duplicate card 4
            // then copies card 2's Triangle output into both of its connectors.
            Assert.Equal((2, C, T, S), (game.sequence[1].id, game.sequence[1].Input, game.sequence[1].Output, game.sequence[1].def.input));
            Assert.Equal((T, T), (game.sequence[2].Input, game.sequence[2].Output));

            // Cards go back to the deck as authored.
            Play(game, 3);
            Assert.Equal(S, game.player.deck.Single(c => c.id == 2).Input);
        }

        [Fact]
        public void InsertFillsAMatchingGapAndCollapseBacktracks()
        {
            var (game, rec) = Deal(Event(1, 2, 5), D(C, C), Pc(D(C, S), D(S, S, EffectType.Insert), D(T, T, EffectType.Collapse), D(S, S, EffectType.Collapse)),
                D(C, C, EffectType.Insert), D(S, T));
            Play(game, 2);
            // Rival card 6 asks for index 1 and goes between the anchor and card 2, since Circle
            // fits on both sides; card 2 is pushed to index 2.
            Play(game, 6, 1);
            // At index 1, card 3's Square input would follow the anchor's Circle. The log shows no
            // insert, and the card ends up after card 2.
            Play(game, 3, 1);
            Play(game, 7);
            Assert.Equal(new[] { "ConnectBegin 2", "ConnectEnd", "ConnectBegin 6 insert 6@1,2@2", "ConnectEnd", "ConnectBegin 3", "ConnectEnd", "ConnectBegin 7", "ConnectEnd" }, rec.log);
            Assert.Equal(new[] { 1, 6, 2, 3, 7 }, Ids(game.sequence));

            // A mismatched Collapse card takes the place after the nearest card it matches.
            rec.log.Clear();
            // Card 5 mismatches card 7's Triangle. As a Collapse card it takes no strike and
            // replaces 7 after card 3, the nearest Square output.
            Play(game, 5);
            // No card left in the sequence outputs Triangle, so there is no place to collapse to
            // (-1), and the next play strikes and collapses to the anchor.
            Assert.Equal(-1, game.GetCollapseIndex(game.player.hand.Single(c => c.id == 4), out bool occurred));
            Assert.False(occurred);
            Play(game, 4);
            Assert.Equal(new[] { "ConnectBegin 5 mismatch", "Collapse 7,5 > 7 3", "ConnectEnd",
                "ConnectBegin 4 mismatch strike", "Strike 1", "Collapse 4,5,3,2,6,1 > 1 0", "ConnectEnd" }, rec.log);
        }

        [Fact]
        public void RedrawAndViewHandActOnHands()
        {
            // The hand holds ids 2 to 6 and the deck holds 7 and 8. Playing Redraw card 2 discards
            // the four cards left in hand to the end of the deck.
            var (game, rec) = Deal(Event(1, 2, 5), D(C, C), Pc(D(C, C, EffectType.Redraw), D(S, S), D(S, S), D(S, S), D(S, S), D(T, T), D(T, T)),
                D(C, C, EffectType.ViewHand));
            Play(game, 2);
            Assert.Equal(new[] { "ConnectBegin 2", "Discard 3", "Discard 4", "Discard 5", "Discard 6", "ConnectEnd" }, rec.log);
            Assert.Equal(new[] { 7, 8, 3, 4, 5, 6 }, Ids(game.player.deck));
            // Drawing with -1 here fills the hand with the first five deck cards, in deck order.
            game.Draw(PlayerType.PC, -1);
            Assert.Equal(new[] { 7, 8, 3, 4, 5 }, Ids(game.player.hand));

            rec.log.Clear();
            // Rival card 9 is ViewHand: the player's hand ids appear in a ShowHand entry and every
            // card in that hand is revealed.
            Play(game, 9);
            Assert.Contains("ShowHand NPC 7,8,3,4,5", rec.log);
            Assert.All(game.player.hand, c => Assert.True(c.revealed));
        }

        [Fact]
        public void DeckBuildingOffersOnePlayedCardPerRank()
        {
            // The deck holds one Fatigue card and two identical Circle cards, so fatigue handling
            // and the removal of a single copy both come up.
            var deck = new List<PlayerCardDef> { P(D(C, C)), P(D(C, T, EffectType.Chain)), P(CardDef.Fatigue), P(D(C, C)) };
            var played = new List<CardDef> { D(C, C, EffectType.Chain), D(T, T, EffectType.Listen), D(S, S), D(S, S), D(T, S, EffectType.Chain) };
            CardFilterData Rank(params FilterFlags[] flags) => new CardFilterData { flags = flags.ToList() };
            // Four ranks yield three cards, so at least one rank adds none, and the two identical
            // Square cards in played are offered once.
            var filters = new List<CardFilterData> { Rank(FilterFlags.LeastOwnedSymbol), Rank(FilterFlags.NoEffect),
                Rank(FilterFlags.AnyEffect, FilterFlags.NewSymbol), Rank(FilterFlags.NewEffect) };
            var result = new List<CardDef>();
            // Results are written into the list passed in.
            Lib.GetCardsToAdd(deck, played, filters, result);
            Assert.Equal(new[] { D(T, T, EffectType.Listen), D(S, S), D(T, S, EffectType.Chain) }, result);

            // Through the runner: fatigue is never offered for removal, and one copy of the removed card goes.
            var e = Event(1, 1, 5);
            e.overrideDeck = e.overrideDeckBuilding = true;
            e.deck = new DeckDef { anchor = D(C, C), cards = new List<CardDef>() };
            e.deckBuilding = filters;
            var save = Save(deck.ToArray());
            var runner = new GameRunner(e, save, null, null, null, false);
            runner.played.AddRange(played);
            Assert.True(runner.GetDeckBuildCards(out var add, out var remove, null));
            // add must equal the direct call's result, so the runner ranks with e.deckBuilding and
            // the played list added above.
            Assert.Equal(result, add);
            Assert.DoesNotContain(remove, p => p.def.IsFatigue);
            // Only the first D(C, C) copy is removed, and the chosen card is appended without
            // shield: [CC, CT Chain, Fatigue, CC] becomes [CT Chain, Fatigue, CC, TT Listen].
            runner.ChooseDeckBuildCards(add[0], P(D(C, C)));
            Assert.Equal(new[] { P(D(C, T, EffectType.Chain)), P(CardDef.Fatigue), P(D(C, C)), P(add[0]) }, save.playerDeck);
        }

        [Fact]
        public void PlayerCardDefsRoundTripThroughTheSaveString()
        {
            // C | S puts two connector flags in one input, and shield is true, so both must
            // survive the string.
            var pcd = P(D(C | S, T, EffectType.Listen), true);
            Assert.Equal(pcd, PlayerCardDef.FromString(pcd.GetString()));
            // The same definition without the shield compares unequal, so the string carries the
            // shield flag as well as the card definition.
            Assert.NotEqual(P(pcd.def), PlayerCardDef.FromString(pcd.GetString()));
        }
    }
}

/*
 * Plays one card game between a player-side and an npc-side controller, switching sides after each
 * turn until Game reports it is over, then edits the saved player deck. Each play asks the active
 * controller for a card, connects it through Game, may ask for a second card from the deck, and
 * draws; turnStock decides whether the same side plays again. Npc cards played are gathered in
 * played, which GetDeckBuildCards uses to offer deck changes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using UniRx.Async;

namespace Mivitec
{
    public class GameRunner
    {
        /// <summary>
        /// Pairs one side's game state with the controller that makes its choices.
        /// </summary>
        class RunnerPlayer
        {
            public Player state;
            public IGamePlayer controller;
        }

        private RunnerPlayer pc;
        private RunnerPlayer npc;
        private RunnerPlayer OtherPlayer { get { return activePlayer == pc ? npc : pc; } }
        private RunnerPlayer activePlayer;

        private SaveManager save;
        private EventData eventData;
        private List<Card> revealed = new List<Card>();

        public List<CardDef> played = new List<CardDef>();
        private HashSet<int> playedIds = new HashSet<int>();

        /// <summary>
        /// Plays left in the current turn, one value for both sides, so the count set when one turn
        /// ends is what the next side's turn starts with.
        /// </summary>
        private int turnStock = 1;

        public readonly Game game;

        public GameRunner(EventData eventData, SaveManager save, IGamePlayer pcPlayer, IGamePlayer npcPlayer, ICommandQueue commander, bool shuffle)
        {
            // init state
            this.eventData = eventData;
            this.save = save;
            int cycle = save.Cycle;
            var deck = eventData.GetDeck(cycle);
            this.game = new Game(commander, eventData, deck.anchor, save.playerDeck, deck.cards, 5, shuffle);

            // init players
            pc = new RunnerPlayer() { state = game.player, controller = pcPlayer };
            npc = new RunnerPlayer() { state = game.npc, controller = npcPlayer };

            // pc starts
            activePlayer = pc;
        }

        public async UniTask<GameState> PlayGame(CancellationToken ct)
        {
            game.InitialDraw();
            while (await DoTurn(ct))
            {
                // other player's turn
                activePlayer = OtherPlayer;
            }
            return game.State;
        }

        /// <summary>
        /// Starting at 1, a plain play drops turnStock to 0 and ends the turn; a chained play at 1
        /// keeps it at 1 so the same side plays again; a chained play at 2 drops it to 1; a listen
        /// sets 0, and the other side's next turn starts with 2.
        /// </summary>
        private async UniTask<bool> DoTurn(CancellationToken ct)
        {
            ConnectResult cr = new ConnectResult();

            bool isNpc = activePlayer == npc;
            do
            {
                revealed.Clear();
                // Rebuilt before each play so the controller sees which opposing cards are
                // revealed right now.
                foreach (var c in OtherPlayer.state.hand)
                {
                    if (c.revealed) revealed.Add(c);
                }

                // controller must quit
                if (activePlayer.state.hand.Count == 0)
                {
                    break;
                }

                // save rng start
                if (isNpc) save.ImportantRandomStart();

                // choose card
                var (card, index) = await activePlayer.controller.ChooseCardToPlayAsync(ct, game.sequence, activePlayer.state.hand, revealed);

                // save rng end
                if (isNpc) save.ImportantRandomEnd();

                // deactivate shield
                if (card.IsPC)
                {
                    // The deck position is found while the entry still has its shield set, since
                    // the lookup compares against that value; the cleared entry is then written
                    // back at that position.
                    var p = card.GetPlayerCardDef();
                    if (p.shield)
                    {
                        var index2 = save.playerDeck.IndexOf(p);
                        p.shield = false;
                        save.playerDeck[index2] = p;
                    }
                }

                // connect
                cr = game.Connect(card, index);

                // connect 2
                if (cr.choose)
                {
                    // save rng start
                    if (isNpc) save.ImportantRandomStart();

                    var card2 = await activePlayer.controller.ChooseCardFromDeckAsync(activePlayer.state.deck, game.sequence, activePlayer.state.hand);
                    
                    // save rng end
                    if (isNpc) save.ImportantRandomEnd();

                    // connect after second choice
                    cr = game.Connect2(card2);
                }

                // track cards played in order to provide upgrade options
                if (card.IsNPC && !playedIds.Contains(card.id))
                {
                    playedIds.Add(card.id);
                    played.Add(card.def);
                }

                // check game end after connect
                if (game.Over)
                {
                    return false;
                }

                // draw
                game.Draw(activePlayer.state.playerType, -1);

                if (cr.listen)
                {
                    turnStock = 0; // no extra for listen
                }
                else if (!cr.chain || turnStock == 2)
                {
                    turnStock--; // no extra for chaining
                }

                // loop
            } while (turnStock > 0);

            // set turn count for the next turn
            turnStock = cr.listen ? 2 : 1;

            // continue while the game is not over
            return !game.Over;
        }

        public (string dialogue, string continueText) EndGame()
        {
            // setup game for outro state
            var recovered = save.Story.EndEvent(eventData, game.State, game.finalSymbol);
            return recovered;
        }

        private static readonly bool[] shields = new bool[]{ false, true };

        /// <summary>
        /// Tries an unshielded fatigue entry first, then a shielded one, removing one entry at
        /// most; true only when one was removed.
        /// </summary>
        public bool RemoveFatigue()
        {
            // only dog can remove a deck even in early cycles
            if (eventData.npc.id == "dog")
            {
                // meh but not going to handle elegant forward comparison of enum and bools
                foreach (var shield in shields)
                {
                    var fatigue = new PlayerCardDef()
                    {
                        def = CardDef.Fatigue,
                        shield = shield
                    };

                    var index = save.playerDeck.IndexOf(fatigue);
                    if (index >= 0)
                    {
                        save.playerDeck.RemoveAt(index);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Both outputs stay null when no npc card was played; otherwise fatigue entries are left
        /// out of the removal candidates, and the event's own deck building data is used when it
        /// overrides, else the current cycle's. True only if something can be added.
        /// </summary>
        public bool GetDeckBuildCards(out List<CardDef> add, out List<PlayerCardDef> remove, List<CycleData> cycleData)
        {
            add = null;
            remove = null;

            if (played.Count > 0)
            {
                add = new List<CardDef>();
                remove = save.playerDeck.Where(cd => !cd.def.IsFatigue).ToList(); // fatigue can't be chosen for removal
                var deckBuilding = eventData.overrideDeckBuilding ? eventData.deckBuilding : cycleData[save.Cycle].deckBuildData;
                Lib.GetCardsToAdd(remove, played, deckBuilding, add);

                return add.Count > 0;
            }

            return false;
        }

        public void ChooseDeckBuildCards(CardDef add, PlayerCardDef remove)
        {
            // Removes the one deck entry chosen, not every copy of it.
            save.playerDeck.RemoveElementWhere(cd => cd == remove);
            save.playerDeck.Add(new PlayerCardDef(add));
        }
    }
}

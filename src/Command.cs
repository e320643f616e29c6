/*
 * Runs game commands one at a time against an ICommander and recycles command objects per concrete
 * type. A caller gets an instance from CommandMan.Command<T>(), fills it through its chained
 * setters or Init, and calls Enqueue. The manager queues it and, if idle, starts a pump that
 * awaits each command's Execute in arrival order. Execute hands the command to the commander
 * overload for its own type; afterward Return clears the fields and pushes the instance back onto
 * the stack it came from. The executing flag keeps a single pump running while commands keep
 * arriving.
 */
using System;
using System.Collections.Generic;
using UniRx.Async;

namespace Mivitec {
    public class CommandMan : ICommandQueue {
        /// <summary>
        /// Commands waiting to run, in the order Enqueue received them.
        /// </summary>
        private Queue<Command> queue = new Queue<Command>();
        /// <summary>
        /// One pool per concrete command type, created on first request. Each stack is also handed
        /// to the commands made for it, so Return refills the right pool.
        /// </summary>
        private Dictionary<Type, Stack<Command>> commandCache = new Dictionary<Type, Stack<Command>>(20);

        private ICommander commander;
        /// <summary>
        /// True from the first Enqueue on an idle manager until the pump empties the queue or stops
        /// on cancellation; while it is true, Enqueue only adds to the queue.
        /// </summary>
        private bool executing;
        /// <summary>
        /// Invoked when a pump starts and when it ends; ClearHandlers drops both.
        /// </summary>
        private Action onStartExecute;
        private Action onEndExecute;

        public CommandMan(
            ICommander commander, 
            Action onStartExecute, 
            Action onEndExecute)
        {
            this.commander = commander;
            this.onStartExecute = onStartExecute;
            this.onEndExecute = onEndExecute;
        }

        /// <summary>
        /// A command enqueued while the pump is awaiting is picked up by the same running loop. If
        /// every command completes synchronously, the pump drains the queue and resets executing
        /// before this call returns.
        /// </summary>
        public void Enqueue(Command command) {
            queue.Enqueue(command);
            if (!executing) {
                executing = true;
                PumpQueue();
            }
        }

        /// <summary>
        /// Lookup uses typeof(T), so each command class has its own stack, and the cast back to T
        /// holds for instances taken from it. A reused instance keeps the queue and pool bound when
        /// it was created, and Return has already reset its fields.
        /// </summary>
        public T Command<T>() where T : Command, new() {
            var type = typeof(T);
            if (!commandCache.TryGetValue(type, out var stack)) {
                commandCache[type] = stack = new Stack<Command>(10);
            }
            if (stack.Count > 0) {
                var command = stack.Pop();
                return command as T;
            } else {
                // Only newly made instances get their queue and pool bound here; one created with
                // plain new has neither.
                var command = new T();
                command.queue = this;
                command.pool = stack;
                return command;
            }
        }

        /// <summary>
        /// Runs as async void, so exceptions other than cancellation are not caught here. Start and
        /// end handlers fire once for each run of the pump, not once per command. A cancelled
        /// command ends the run; the commands after it wait for the next Enqueue.
        /// </summary>
        private async void PumpQueue() {
            onStartExecute?.Invoke();
            while (queue.Count > 0) {
                try {
                    // The command is dequeued before it is awaited, so a command enqueued during
                    // Execute lands behind it in the queue.
                    var command = queue.Dequeue();
                    await command.Execute(commander);
                    // Return runs only after Execute finishes, so the commander can read the
                    // command's fields for all of its work before they are cleared and the
                    // instance is reused.
                    command.Return();
                }
                catch (OperationCanceledException e) {
                    UnityEngine.Debug.LogError($"TODO: Handle {e}");
                    // The remaining commands stay in the queue; the next Enqueue restarts the pump
                    // and runs them first.
                    break;
                }
            }
            
            // Reset before onEndExecute, so a handler that enqueues a command starts a fresh pump;
            // otherwise that command would sit in a queue nothing drains.
            executing = false;
            onEndExecute?.Invoke();
        }

        /// <summary>
        /// After this, pumps still run commands but report no start or end.
        /// </summary>
        public void ClearHandlers() {
            onStartExecute = onEndExecute = null;
        }
    }

    public abstract class Command {
        /// <summary>
        /// Set by CommandMan.Command&lt;T&gt;() when the instance is created; Enqueue relies on it.
        /// </summary>
        public ICommandQueue queue;
        /// <summary>
        /// The per-type stack this instance returns to; it is null for instances not made by the
        /// manager, and then Return only resets fields.
        /// </summary>
        public Stack<Command> pool;

        /// <summary>
        /// Each subclass overrides this with commander.Execute(this), where the static type of this
        /// selects the ICommander overload for that exact command class.
        /// </summary>
        public abstract UniTask Execute(ICommander commander);

        public void Enqueue() { queue.Enqueue(this); }

        /// <summary>
        /// Subclasses reset their own fields first and call this last, so an instance is back in
        /// the pool only once it is clean.
        /// </summary>
        public virtual void Return() { pool?.Push(this); }

        /// <summary>
        /// Initial capacity for the commands' card lists. It is read as each instance is built, so
        /// a change affects only commands created afterward.
        /// </summary>
        public static int cardListCapacity = 20;
    }
    
    public class Draw : Command {
        public Card card;
        public int deckCount;

        public Draw Card(Card card) {
            this.card = card;
            return this;
        }

        public Draw DeckCount(int deckCount) {
            this.deckCount = deckCount;
            return this;
        }

        public override void Return() {
            card = default;
            deckCount = 0;
            base.Return();
        }

        /// <summary>
        /// Sets the same fields as the chained Card and DeckCount setters; either style works on a
        /// pooled instance.
        /// </summary>
        public Draw Init(Card card, int deckCount) {
            this.card = card;
            this.deckCount = deckCount;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class ConnectBegin : Command {
        public Card card;
        public Card prev;
        public Card next;
        /// <summary>
        /// The chained setter and Init copy into this owned list with AddRange, so the caller may
        /// reuse its own list. Using both on one instance appends the entries twice until Return
        /// clears them.
        /// </summary>
        public List<(Card card, int order)> moved = 
            new List<(Card card, int order)>(cardListCapacity);
        public bool match;
        public bool insert;
        public bool wasPreview;
        public int chainCount;
        public int prevStrikes;
        public bool willStrike;
        public bool willEnd;


        public ConnectBegin Card(Card card) {
            this.card = card;
            return this;
        }

        public ConnectBegin Prev(Card prev) {
            this.prev = prev;
            return this;
        }

        public ConnectBegin Next(Card next) {
            this.next = next;
            return this;
        }

        public ConnectBegin Match(bool match) {
            this.match = match;
            return this;
        }

        public ConnectBegin Insert(bool insert) {
            this.insert = insert;
            return this;
        }

        public ConnectBegin WasPreview(bool wasPreview) {
            this.wasPreview = wasPreview;
            return this;
        }

        public ConnectBegin Moved(List<(Card, int)> moved) {
            this.moved.AddRange(moved);
            return this;
        }

        public ConnectBegin ChainCount(int chainCount) {
            this.chainCount = chainCount;
            return this;
        }

        public ConnectBegin PrevStrikes(int prevStrikes) {
            this.prevStrikes = prevStrikes;
            return this;
        }

        public ConnectBegin WillStrike(bool willStrike) {
            this.willStrike = willStrike;
            return this;
        }

        public ConnectBegin WillEnd(bool willEnd) {
            this.willEnd = willEnd;
            return this;
        }

        /// <summary>
        /// Every field returns to its default so the next user of this pooled instance sees nothing
        /// from the last one; the list is cleared rather than replaced, which keeps its capacity.
        /// </summary>
        public override void Return() {
            card = default;
            prev = default;
            next = default;
            match = false;
            insert = false;
            wasPreview = false;
            moved.Clear();
            chainCount = 0;
            prevStrikes = 0;
            willStrike = false;
            willEnd = false;
            base.Return();
        }

        /// <summary>
        /// Sets every field in one call; moved is appended to, so this expects an instance fresh
        /// from the pool.
        /// </summary>
        public ConnectBegin Init(
            Card card, 
            Card prev,
            Card next,
            bool match,
            bool insert,
            bool wasPreview,
            List<(Card, int)> moved,
            int chainCount,
            int prevStrikes,
            bool willStrike,
            bool willEnd) {
            this.card = card;
            this.prev = prev;
            this.next = next;
            this.match = match;
            this.insert = insert;
            this.wasPreview = wasPreview;
            this.moved.AddRange(moved);
            this.chainCount = chainCount;
            this.prevStrikes = prevStrikes;
            this.willStrike = willStrike;
            this.willEnd = willEnd;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class ConnectEnd : Command {
        /// <summary>
        /// Owned copy of the caller's sequence, filled by AddRange and cleared on Return.
        /// </summary>
        public List<Card> sequence = new List<Card>(cardListCapacity);

        public ConnectEnd Sequence(List<Card> sequence) {
            this.sequence.AddRange(sequence);
            return this;
        }

        public override void Return() {
            sequence.Clear();
            base.Return();
        }

        public ConnectEnd Init(List<Card> sequence) {
            this.sequence.AddRange(sequence);
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class BeginSequence : Command {
        public int sequenceLength;

        public BeginSequence SequenceLength(int sequenceLength) {
            this.sequenceLength = sequenceLength;
            return this;
        }

        public override void Return() {
            sequenceLength = 0;
            base.Return();
        }

        public BeginSequence Init(int sequenceLength) {
            this.sequenceLength = sequenceLength;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class CompleteSequence : Command {
        /// <summary>
        /// Owned copy, like every card list in these commands, so later changes to the caller's
        /// list don't reach a queued command.
        /// </summary>
        public List<Card> cards = new List<Card>(cardListCapacity);
        public Card newAnchor;
        public int remaining;
        public ConnectorType symbol;
        public ConnectorType previewSymbol;
        public int deckCount;
        
        public CompleteSequence NewAnchor(Card newAnchor) {
            this.newAnchor = newAnchor;
            return this;
        }

        public CompleteSequence Cards(List<Card> cards) {
            this.cards.AddRange(cards);
            return this;
        }

        public CompleteSequence Remaining(int remaining) {
            this.remaining = remaining;
            return this;
        }

        public CompleteSequence Symbol(ConnectorType symbol) {
            this.symbol = symbol;
            return this;
        }

        public CompleteSequence PreviewSymbol(ConnectorType previewSymbol) {
            this.previewSymbol = previewSymbol;
            return this;
        }

        public CompleteSequence DeckCount(int deckCount) {
            this.deckCount = deckCount;
            return this;
        }

        public override void Return() {
            newAnchor = default;
            cards.Clear();
            remaining = 0;
            // Both connector fields go back to ConnectorType.None, not to whatever the last use
            // set.
            symbol = ConnectorType.None;
            previewSymbol = ConnectorType.None;
            deckCount = 0;
            base.Return();
        }

        public CompleteSequence Init(
            Card newAnchor,
            List<Card> cards,
            int remaining,
            ConnectorType symbol,
            ConnectorType previewSymbol,
            int deckCount) {
            this.newAnchor = newAnchor;
            this.cards.AddRange(cards);
            this.remaining = remaining;
            this.symbol = symbol;
            this.previewSymbol = previewSymbol;
            this.deckCount = deckCount;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class GameOver : Command {
        public GameState state;
        public int checks;
        public int strikes;
        public ConnectorType symbol;

        public GameOver State(GameState state) {
            this.state = state;
            return this;
        }

        public GameOver Checks(int checks) {
            this.checks = checks;
            return this;
        }

        public GameOver Strikes(int strikes) {
            this.strikes = strikes;
            return this;
        }

        public GameOver Symbol(ConnectorType symbol) {
            this.symbol = symbol;
            return this;
        }

        public override void Return() {
            // Resets to GameState.Playing, so a pooled GameOver holds that state until State or
            // Init sets another.
            state = GameState.Playing;
            checks = 0;
            strikes = 0;
            symbol = ConnectorType.None;
            base.Return();
        }

        public GameOver Init(
            GameState state,
            int checks,
            int strikes,
            ConnectorType symbol) {
            this.state = state;
            this.checks = checks;
            this.strikes = strikes;
            this.symbol = symbol;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class Collapse : Command {
        /// <summary>
        /// Appended to by Cards and Init and emptied by Return, like the other card lists.
        /// </summary>
        public List<Card> cards = new List<Card>(cardListCapacity);
        public Card target;
        public int deckCount;
        public Card effectTarget;

        public Collapse Cards(List<Card> cards) {
            this.cards.AddRange(cards);
            return this;
        }

        public Collapse Target(Card target) {
            this.target = target;
            return this;
        }

        public Collapse DeckCount(int deckCount) {
            this.deckCount = deckCount;
            return this;
        }

        public Collapse EffectTarget(Card effectTarget) {
            this.effectTarget = effectTarget;
            return this;
        }

        public override void Return() {
            cards.Clear();
            target = default;
            deckCount = 0;
            effectTarget = default;
            base.Return();
        }

        public Collapse Init(
            List<Card> cards,
            Card target,
            int deckCount,
            Card effectTarget) {
            this.cards.AddRange(cards);
            this.target = target;
            this.deckCount = deckCount;
            this.effectTarget = effectTarget;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class Block : Command {
        public Card card;

        public Block Card(Card card) {
            this.card = card;
            return this;
        }

        public override void Return() {
            card = default;
            base.Return();
        }

        public Block Init(Card card) {
            this.card = card;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class Strike : Command {
        public Card card;
        public int strikes;
        public int sequenceIndex;
        public ConnectorType symbol;
        public ConnectorType previewSymbol;

        public Strike Card(Card card) {
            this.card = card;
            return this;
        }

        public Strike Strikes(int strikes) {
            this.strikes = strikes;
            return this;
        }

        public Strike SequenceIndex(int sequenceIndex) {
            this.sequenceIndex = sequenceIndex;
            return this;
        }

        public Strike Symbol(ConnectorType symbol) {
            this.symbol = symbol;
            return this;
        }

        public Strike PreviewSymbol(ConnectorType previewSymbol) {
            this.previewSymbol = previewSymbol;
            return this;
        }

        public override void Return() {
            card = default;
            strikes = 0;
            sequenceIndex = 0;
            symbol = ConnectorType.None;
            previewSymbol = ConnectorType.None;
            base.Return();
        }

        public Strike Init(
            Card card, 
            int strikes,
            int sequenceIndex,
            ConnectorType symbol,
            ConnectorType previewSymbol) {
            this.card = card;
            this.strikes = strikes;
            this.sequenceIndex = sequenceIndex;
            this.symbol = symbol;
            this.previewSymbol = previewSymbol;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class UpdateAnchor : Command {
        public Card card;

        public UpdateAnchor Card(Card card) {
            this.card = card;
            return this;
        }

        public override void Return() {
            card = default;
            base.Return();
        }

        public UpdateAnchor Init(Card card) {
            this.card = card;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class Discard : Command {
        public Card card;

        public Discard Card(Card card) {
            this.card = card;
            return this;
        }

        public override void Return() {
            card = default;
            base.Return();
        }

        public Discard Init(Card card) {
            this.card = card;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class ChooseCard : Command {
        public List<Card> choices = new List<Card>(cardListCapacity);
        public List<Card> hand = new List<Card>(cardListCapacity);
        public PlayerType playerType;
        /// <summary>
        /// Completion source paired with this choice; Return clears it so a pooled instance holds
        /// no reference to one from an earlier choice.
        /// </summary>
        public UniTaskCompletionSource<Card> tcs;

        public ChooseCard Choices(List<Card> choices) {
            this.choices.AddRange(choices);
            return this;
        }

        public ChooseCard Hand(List<Card> hand) {
            this.hand.AddRange(hand);
            return this;
        }

        public ChooseCard PlayerType(PlayerType playerType) {
            this.playerType = playerType;
            return this;
        }

        public ChooseCard Tcs(UniTaskCompletionSource<Card> tcs) {
            this.tcs = tcs;
            return this;
        }

        public override void Return() {
            choices.Clear();
            hand.Clear();
            // Fully qualified because inside this class the bare name PlayerType refers to the
            // PlayerType method, not the enum.
            playerType = Mivitec.PlayerType.None;
            tcs = null;
            base.Return();
        }

        public ChooseCard Init(
            List<Card> choices,
            List<Card> hand,
            PlayerType playerType,
            UniTaskCompletionSource<Card> tcs) {
            this.choices.AddRange(choices);
            this.hand.AddRange(hand);
            this.playerType = playerType;
            this.tcs = tcs;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class CreateShield : Command {
        public Card left;
        public Card right;
        /// <summary>
        /// Holds a ConnectorType value; Return resets it to None.
        /// </summary>
        public ConnectorType symbols;

        public CreateShield Left(Card left) {
            this.left = left;
            return this;
        }

        public CreateShield Right(Card right) {
            this.right = right;
            return this;
        }

        public CreateShield Symbols(ConnectorType symbols) {
            this.symbols = symbols;
            return this;
        }

        public override void Return() {
            left = default;
            right = default;
            symbols = ConnectorType.None;
            base.Return();
        }

        public CreateShield Init(
            Card left,
            Card right,
            ConnectorType symbols) {
            this.left = left;
            this.right = right;
            this.symbols = symbols;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class RemoveShield : Command {
        public Card card;
        public bool oneTime;

        public RemoveShield Card(Card card) {
            this.card = card;
            return this;
        }

        public RemoveShield OneTime(bool oneTime) {
            this.oneTime = oneTime;
            return this;
        }

        public override void Return() {
            card = default;
            oneTime = false;
            base.Return();
        }

        public RemoveShield Init(Card card, bool oneTime) {
            this.card = card;
            this.oneTime = oneTime;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }

    public class ShowHand : Command {
        public List<Card> hand = new List<Card>(cardListCapacity);
        public PlayerType player;

        public ShowHand Hand(List<Card> hand) {
            this.hand.AddRange(hand);
            return this;
        }

        public ShowHand Player(PlayerType player) {
            this.player = player;
            return this;
        }

        public override void Return() {
            hand.Clear();
            // Here PlayerType.None needs no qualification, since ShowHand's setter is named
            // Player.
            player = PlayerType.None;
            base.Return();
        }

        public ShowHand Init(List<Card> hand, PlayerType player) {
            this.hand.AddRange(hand);
            this.player = player;
            return this;
        }

        public override UniTask Execute(ICommander commander) {
            return commander.Execute(this);
        }
    }
}

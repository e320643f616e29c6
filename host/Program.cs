// The host: the stand-in for Unity's player. It installs the frame loop, calls the
// [RuntimeInitializeOnLoadMethod] methods, loads scene 0 and runs frames in engine time. When the game
// waits on the player it prints the text on screen and what can be clicked, hovered or dragged, and reads
// one command from the console, or from a file given as the argument (a replay); at its end it exits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using DG.Tweening;
using TMPro;
using UniRx.Async;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Mivitec.Host
{
    public static class Program
    {
        public static bool Quitting;
        static bool hooked;
        static TooltipTrigger hovered;

        public static int Main(string[] args)
        {
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            Boot();
            while (RunUntilIdle()) {
                Console.Write(Screen() + "> ");
                var line = input.ReadLine();
                if (line == null) break;
                if (args.Length > 0) Console.WriteLine(line);
                try {
                    var error = Command(line);
                    if (error != null) Console.WriteLine(error);
                } catch (Exception e) {
                    // As Unity's event system does, a handler's exception is logged and the game goes on.
                    Debug.LogException(e);
                }
            }
            return 0;
        }

        public static void Boot()
        {
            EngineLoop.Install();
            Scenes.Register();
            if (!hooked) {
                hooked = true;
                Application.quitting += () => {
                    Quitting = true;
                    foreach (var b in Live<MonoBehaviour>())
                        b.GetType().GetMethod("OnApplicationQuit", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
                };
            }
            RuntimeInitialize(false);
            SceneManager.LoadSceneAsync(0).completed += _ => RuntimeInitialize(true);
        }

        static void RuntimeInitialize(bool afterSceneLoad)
        {
            foreach (var m in typeof(Bootstrap).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))) {
                var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                if (a != null && (a.loadType == RuntimeInitializeLoadType.AfterSceneLoad) == afterSceneLoad) m.Invoke(null, null);
            }
        }

        /// <summary>Runs frames until the game waits on the player: no scene load, delay or finite tween
        /// pending for three frames in a row. False once the application quits.</summary>
        public static bool RunUntilIdle(int maxFrames = 60 * 600)
        {
            for (int i = 0, idle = 0; i < maxFrames && idle < 3 && !Quitting; i++) {
                bool busy = SceneManager.IsLoading || UniTask.PendingDelays > 0 || DOTween.PlayingTweens().Any(t => t.Loops() >= 0);
                idle = busy ? 0 : idle + 1;
                try {
                    EngineLoop.RunFrame();
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
            return !Quitting;
        }

        static IEnumerable<T> Live<T>() => GameObject.AllRoots.SelectMany(g => g.GetComponentsInChildren<T>());

        /// <summary>A name for each object: on a card, the card's; on a character's frame, the character's id;
        /// else its own name, or its parent's for a generic field name. Repeats get #2, #3...</summary>
        static Dictionary<string, T> Named<T>(IEnumerable<T> items) where T : Component
        {
            var d = new Dictionary<string, T>();
            foreach (var c in items) {
                var name = ((c.name == "button" || c.name == "tooltip") && c.transform.parent != null ? c.transform.parent.name : c.name).Replace("(Clone)", "");
                for (var t = c.transform; t != null; t = t.parent)
                    if (t.GetComponent<CardView>() is CardView v) {
                        // A card face down is not told apart.
                        name = v.back.gameObject.activeSelf ? null : CardName(v.Card);
                        break;
                    } else if (t.GetComponent<CharacterSelectButton>() is CharacterSelectButton f && f.data != null) {
                        name = f.data.id;
                        break;
                    }
                if (name == null) continue;
                var key = name;
                for (int n = 2; d.ContainsKey(key); n++) key = name + "#" + n;
                d[key] = c;
            }
            return d;
        }

        /// <summary>Buttons that would do something: listened to (beyond a ButtonPlus's own click animation), not
        /// faded out and not behind an open popup, or the open menu (whose panel takes the pointer).</summary>
        public static Dictionary<string, Button> Clickables()
        {
            var menuButton = MenuButton.Instance != null && MenuButton.Instance.IsMenuShowing ? MenuButton.Instance : null;
            var frontButtons = Live<MonoBehaviour>().LastOrDefault(b => b.GetType().Name.EndsWith("Popup") && b.isActiveAndEnabled)?.GetComponentsInChildren<Button>()
                ?? menuButton?.menu.GetComponentsInChildren<Button>().Append(menuButton.button).ToArray();
            return Named(Live<Button>().Where(b => b.IsInteractable() && b.enabled && b.transform.parent?.GetComponent<SpriteSlider>() == null
                && (frontButtons == null || frontButtons.Contains(b))
                && b.onClick.GetListenerCount() > (b is ButtonPlus ? 1 : 0) && !(b is ButtonPlus p && p.alphaGroup != null && p.alphaGroup.Alpha == 0)));
        }
        public static Dictionary<string, TooltipTrigger> Hoverables() => Named(Live<TooltipTrigger>().Where(t => t.active && !string.IsNullOrEmpty(t.text)));
        public static Dictionary<string, SpriteSlider> Draggables() => Named(Live<SpriteSlider>());

        /// <summary>The player's hand while it waits for a card to be played.</summary>
        public static PlayerHandView Hand() => Live<PlayerHandView>().FirstOrDefault(h => h.Active && h.cards.Count > 0
            && h.tcs != null && !h.tcs.Task.GetAwaiter().IsCompleted);

        /// <summary>A card by its symbols, e.g. circle+square>triangle:chain; * marks an accord.</summary>
        public static string CardName(Card c) => c.def.IsFatigue ? "fatigue" : Symbols(c.Input) + ">" + Symbols(c.Output)
            + (c.effect == EffectType.None ? "" : ":" + c.effect.GetID()) + (c.Shield ? "*" : "");

        static string Symbols(ConnectorType t) => string.Join("+", t.GetIterator().Select(s => s.GetID()));

        static Vector2 ScreenPoint(Camera cam, Vector3 world)
        {
            var v = cam.WorldToViewportPoint(world);
            return new Vector2(v.x * cam.pixelWidth, v.y * cam.pixelHeight);
        }

        /// <summary>Plays a card as the mouse would: rests on the card's wedge of the fanned hand (where
        /// HandView.Update looks), presses, drags it onto the slot (1 is the first right of the anchor) and lets go.</summary>
        static string Drag(PlayerHandView hand, CardView card, int slot)
        {
            var e = new PointerEventData(EventSystem.current);
            int n = hand.cards.Count, wedge = n - 1 - hand.cards.IndexOf(card);
            var a = (hand.angle * (wedge + 0.5f) - (hand.angle * n / 2 - 90)) * Mathf.Deg2Rad;
            var nucleus = hand.transform.position + Vector3.down * hand.radius;
            Input.mousePosition = ScreenPoint(hand.cam, nucleus + new Vector3(Mathf.Cos(a), Mathf.Sin(a)) * hand.radius);
            hand.OnPointerEnter(e);
            hand.OnPointerDown(e);
            if (hand.selection != card) return "? the pointer did not find the card";
            e.dragging = true;
            hand.OnBeginDrag(e);
            var from = ScreenPoint(e.pressEventCamera, card.transform.position);
            e.position = ScreenPoint(e.pressEventCamera, hand.gameController.GetSlot(slot - 1).position);
            e.delta = e.position - from;
            hand.OnDrag(e);
            hand.OnPointerUp(e);
            hand.OnEndDrag(e);
            hand.OnPointerExit(e);
            return null;
        }

        /// <summary>False once every character has been faded out (as Writer unwrites).</summary>
        static bool Shown(TMP_Text t)
        {
            var colors = t.textInfo.meshInfo[0].colors32;
            return colors == null || colors.Length == 0 || colors.Any(c => c.a > 0);
        }

        /// <summary>The visible texts, then what can be clicked, hovered and dragged.</summary>
        public static string Screen()
        {
            var s = new StringBuilder();
            foreach (var t in Live<TMP_Text>())
                if (t.alpha > 0 && t.maxVisibleCharacters > 0 && t.text.Trim() != "" && Shown(t))
                    s.AppendLine("  | " + Regex.Replace(Regex.Replace(t.text.Trim(), "<sprite name=\"?([^\">]*)\"?>", "[$1]"), "<[^>]*>", "").Replace("\n", "\n  | "));
            s.Append(Scenes.Status());
            s.AppendLine("click: " + string.Join(", ", Clickables().Select(p =>
                p.Key + (p.Value.transform.parent?.GetComponent<TogglePlus>() is TogglePlus t ? (t.IsOn ? " (on)" : " (off)") : ""))));
            var hover = Hoverables();
            if (hover.Count > 0) s.AppendLine("hover: " + string.Join(", ", hover.Keys));
            var drag = Draggables();
            if (drag.Count > 0) s.AppendLine("drag: " + string.Join(", ", drag.Select(p => p.Key + " " + p.Value.Value.ToString("0.00", CultureInfo.InvariantCulture))));
            if (Hand() is PlayerHandView hand) {
                var game = hand.gameController.runner.game;
                var rival = hand.npcHandView.cards;
                s.AppendLine("table: " + string.Join(" | ", game.sequence.Select(CardName)));
                s.AppendLine("rival: " + rival.Count + " cards" + string.Concat(rival.Where(v => v.Card.revealed).Select(v => ", " + CardName(v.Card))));
                s.AppendLine("drag: " + string.Join(", ", Named(hand.cards).Keys) + " to slot " + game.sequence.Count);
            }
            return s.ToString();
        }

        /// <summary>click NAME | hover NAME | drag SLIDER VALUE (0..1) | drag CARD SLOT | quit. Null when done, else why not.</summary>
        public static string Command(string line)
        {
            var w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var e = new PointerEventData(EventSystem.current);
            // The pointer leaves what it last hovered, as a moving mouse would.
            if (hovered != null) hovered.OnPointerExit(e);
            hovered = null;
            if (w.Length == 1 && w[0] == "quit")
                Application.Quit();
            else if (w.Length == 2 && w[0] == "click" && Clickables().TryGetValue(w[1], out var button)) {
                button.OnPointerEnter(e);
                button.OnPointerDown(e);
                button.OnPointerUp(e);
                button.OnPointerClick(e);
                button.OnPointerExit(e);
            } else if (w.Length == 2 && w[0] == "hover" && Hoverables().TryGetValue(w[1], out var trigger)) {
                (hovered = trigger).OnPointerEnter(e);
            } else if (w.Length == 3 && w[0] == "drag" && Draggables().TryGetValue(w[1], out var slider)
                       && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var value)) {
                // A press on the track at that fraction moves the handle there.
                e.pointerCurrentRaycast = new RaycastResult { worldPosition = slider.fill.transform.position + Vector3.right * slider.width * value };
                slider.button.OnPointerDown(e);
                slider.button.OnPointerUp(e);
            } else if (w.Length == 3 && w[0] == "drag" && Hand() is PlayerHandView hand && Named(hand.cards).TryGetValue(w[1], out var card)
                       && int.TryParse(w[2], out var slot) && slot >= 1 && slot <= 5)
                return Drag(hand, card, slot);
            else
                return "? " + line.Trim() + " (commands: click NAME, hover NAME, drag SLIDER 0..1, drag CARD SLOT, quit)";
            return null;
        }

        /// <summary>For tests: quits the running game and destroys every object, DontDestroyOnLoad ones too,
        /// so that the next Boot starts clean.</summary>
        public static void Reset()
        {
            if (!Quitting) Application.Quit();
            if (Bootstrap.Instance != null && Bootstrap.Instance.cts != null)
                try { Bootstrap.Instance.cts.Cancel(); } catch (ObjectDisposedException) { }
            foreach (var g in GameObject.AllRoots) UnityEngine.Object.DestroyImmediate(g);
            DOTween.KillAll();
            // Continuations still waiting on a delay run out here, not in the next test's frames.
            for (int i = 0; i < 3 || (i < 6000 && UniTask.PendingDelays > 0); i++)
                try { EngineLoop.RunFrame(); } catch (Exception ex) { Debug.LogException(ex); }
            SceneMan.onWillLoadScene.RemoveAllListeners();
            Bootstrap.quitting = Quitting = false;
            PlayerPrefs.Reload();
        }
    }
}

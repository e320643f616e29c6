// The scene table's "Game" scene (see Scenes.cs): the location with its character select, card encounter
// and special event popup. The prefabs the code instantiates are built as prefab objects.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Mivitec.Host
{
    public static partial class Scenes
    {
        static void Game()
        {
            var l = Root("Game").AddComponent<LocationController>();
            // The title is animated onto its underline; both sit in a group the select screen hides.
            var titleGroup = Add<Transform>(l, "titleGroup");
            Move(l.locationTitleText, titleGroup);
            Move(l.underlineText, titleGroup).gameObject.SetActive(false);
            // Prefabs are assets: built once, then instantiated by each visit.
            l.characterSelectPrefab = Replace(l.characterSelectPrefab, characterSelectPrefab ?? (characterSelectPrefab = MakeCharacterSelect()));
            l.gameControllerPrefab = Replace(l.gameControllerPrefab, gameControllerPrefab ?? (gameControllerPrefab = MakeGameController()));
            MakeSpecialEventPopup(l.specialEventPopup);
            // Shown for a secret ending (LocationController.Init).
            l.endingPopup.gameObject.SetActive(false);
            l.gameObject.SetActive(true);
        }

        /// <summary>value, after destroying the placeholder it replaces.</summary>
        static T Replace<T>(T placeholder, T value) where T : Component
        {
            Object.DestroyImmediate(placeholder.gameObject);
            return value;
        }

        static T Prefab<T>(string name) where T : Component => new GameObject(name) { isPrefab = true }.AddComponent<T>();

        /// <summary>Every highlight and squiggle has the renderer its Awake looks for; highlights start hidden.</summary>
        static T Renderers<T>(T root) where T : Component
        {
            foreach (var h in root.GetComponentsInChildren<OutlineAnimation>(true)) {
                if (h.GetComponent<SpriteRenderer>() == null) h.gameObject.AddComponent<SpriteRenderer>();
                h.gameObject.SetActive(false);
            }
            foreach (var s in root.GetComponentsInChildren<Squiggler>(true))
                if (s.GetComponent<SpriteRenderer>() == null) s.gameObject.AddComponent<SpriteRenderer>();
            return root;
        }

        /// <summary>One portrait prefab per character, loaded through its asset references.</summary>
        static void Portraits()
        {
            foreach (var npc in Resources.Load<MasterNPCData>("MasterNPCData").data)
                foreach (var r in new[] { npc.prefab, npc.prefab2 })
                    if (r != null && !(r.Asset is GameObject g && g.GetComponent<NPCView>() != null))
                        r.Asset = Prefab<NPCView>(npc.id).gameObject;
        }

        static CardView cardPrefab;
        static CharacterSelectController characterSelectPrefab;
        static GameController gameControllerPrefab;

        /// <summary>The card prefab of both players, the grids and the deck page.</summary>
        static CardView CardPrefab
        {
            get
            {
                if (cardPrefab != null) return cardPrefab;
                var c = cardPrefab = Renderers(Prefab<CardView>("card"));
                c.back.gameObject.SetActive(false);
                // Only a card in a grid is clicked (CardView.Togglize).
                Link(c.toggle.button, c.toggle.Toggle).enabled = false;
                return c;
            }
        }

        static void Cards(CardViewGrid grid)
        {
            grid.playerCardPrefab = grid.npcCardPrefab = CardPrefab;
            grid.fatigueCounts = new[] { Badge(grid, "fatigueCount"), Badge(grid, "fatigueShieldCount") };
        }

        static CharacterSelectController MakeCharacterSelect()
        {
            var c = Renderers(Prefab<CharacterSelectController>("characterSelect"));
            // The top row is laid out from the buttons' sprites (LayoutTop).
            foreach (var b in new[] { c.moveOnButton, c.endCycleButton }) b.animationTarget.gameObject.AddComponent<SpriteRenderer>();
            c.endCycleButton.gameObject.SetActive(false);
            c.moveOnButton.gameObject.AddComponent<TooltipTrigger>();
            // Continue comes in with a character who has an event (Init turns it on); a place with nobody keeps it off.
            c.continueButton.interactable = false;
            return c;
        }

        static GameController MakeGameController()
        {
            var g = Renderers(Prefab<GameController>("gameController"));
            g.playerCardPrefab = g.npcCardPrefab = CardPrefab;
            var h = g.handView;
            h.gameController = g;
            h.leftLaser = Replace(h.leftLaser, g.leftLaser);
            h.rightLaser = Replace(h.rightLaser, g.rightLaser);
            h.npcHandView = Replace(h.npcHandView, g.npcHandView);
            // The hands fan their cards on an arc; the hitbox reaches above them.
            foreach (var hand in new HandView[] { h, g.npcHandView }) {
                hand.radius = 20;
                hand.angle = 5;
                hand.hitbox.offset = Vector2.up;
            }
            // Shown while a card is dragged (Laser.Show).
            g.leftLaser.gameObject.SetActive(false);
            g.rightLaser.gameObject.SetActive(false);
            foreach (var grid in new[] { g.chooseGrid, g.deckBuildView.add, g.deckBuildView.remove }) Cards(grid);
            var check = Renderers(Prefab<BarkBox>("check"));
            var strike = Renderers(Prefab<BarkBox>("strike"));
            foreach (var t in new[] { g.boxTimeline, g.gameOutroPanel.boxTimeline }) {
                t.checkboxPrefab = check;
                t.strikeboxPrefab = strike;
                // Up to four boxes of each; Init and LayoutOutro remove those the event does not use.
                for (int i = 0; i < 4; i++) {
                    t.checkboxes.Add(Add<BoxIcon>(t.iconsParent, "check" + (i + 1)));
                    t.strikeboxes.Add(Add<BoxIcon>(t.iconsParent, "strike" + (i + 1)));
                }
            }
            g.anchorView = Replace(g.anchorView, Object.Instantiate(CardPrefab, g.anchorParent));
            // Shown once a card is chosen (Execute(ChooseCard)).
            g.chooseCardContinue.gameObject.SetActive(false);
            // The listen prompt: its text goes with its group, whose sprite and text materials dissolve.
            Move(g.promptText, g.promptGroup);
            g.promptGroup.mats = new[] { new Material((Shader)null), new Material((Shader)null) };
            return g;
        }

        /// <summary>A fatigue count text in a badge that the grid moves onto the stacked card.</summary>
        static TextMeshPro Badge(Component grid, string name)
        {
            var badge = Add<Transform>(grid, name + "Badge", false);
            return Add<TextMeshPro>(badge, name);
        }

        /// <summary>Wires a special event popup in place (the location's, or a prefab placeholder); Init shows it.</summary>
        static SpecialEventPopup MakeSpecialEventPopup(SpecialEventPopup p)
        {
            p.gameObject.SetActive(false);
            Cards(p.grid);
            // Shown once the player has picked a card (Preview).
            p.chooseCardContinue.gameObject.SetActive(false);
            // Init and Go hide the groups of the prompt, the location icon and the accept button.
            foreach (var c in new Component[] { p.prompt, p.locationIcon, p.ok, p.cancel }) Move(c, Add<Transform>(p, c.name + "Group"));
            return p;
        }
    }
}

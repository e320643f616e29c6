/*
 * Draws one Card on a card prefab. Init stores the card and SetAll fills the input and output
 * symbol rings, the effect icon and outline, and the frame sprite from CardViewData, then rebuilds
 * the rich-text tooltip. Preview draws another card at half alpha without replacing Card, and
 * Unpreview redraws the stored one. UpdateShield and UpdateVisibility change one field of the
 * stored struct and refresh the tooltip. That text reaches the TooltipTrigger only after
 * EnableAutoTooltips has run. All tooltip builders share one static StringBuilder, so each
 * BeginTooltip must be paired with an EndTooltip, which returns the text and clears the builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

namespace Mivitec
{

    public class CardView : MonoBehaviour
    {
        #region Fields
        /// This data cannot (and should not) change.
        public CardViewData data;
        /// <summary>
        /// Card is a struct, so a field can't be set through this property: the code copies it,
        /// edits the copy and assigns it back, as UpdateShield does.
        /// </summary>
        public Card Card { get; private set; }
        /// <summary>
        /// DefaultPosition and DefaultRotation are set only by SetDefaultTransform; nothing in this
        /// class moves the view to them.
        /// </summary>
        public Vector3 DefaultPosition { get; private set; }
        public Vector3 DefaultRotation { get; private set; }
        /// <summary>
        /// The sorting order Deselect returns the view to; CardViewGrid.Add sets it to the view's
        /// index in the grid.
        /// </summary>
        public int defaultSortingOrder;
        public SortingGroup sortingGroup;
        public SortingGroup shieldSortingGroup;
        public SpriteRenderer mainRenderer;
        public SpriteRenderer back;
        public Transform symbolGroup;
        public SymbolGroup inputRadialGroup;
        public SpriteAlphaGroup inputAlphaGroup;
        public SymbolGroup outputRadialGroup;
        public SpriteAlphaGroup outputAlphaGroup;
        public SpriteRenderer effect;
        public SpriteRenderer effectClone;
        public SpriteRenderer effectOutline;
        public OutlineAnimation highlight;
        public Transform leftConnector;
        public Transform rightConnector;
        public SpriteColorGroup colorGroup;
        public SpriteRenderer wedgeOutlineLeft;
        public SpriteRenderer wedgeOutlineRight;
        public BoxCollider2D hitbox;
        public TooltipTrigger tooltipTrigger;
        public ShieldView shieldView;
        public MasterSymbolData symbolData;
        public SpriteRenderer observeIcon;
        public SpriteRenderer swirl;
        public Transform wedgeLeft;
        public Transform wedgeRight;

        /// <summary>
        /// Used for clicks only after Togglize has enabled its button and hitbox and turned off the
        /// plain hitbox.
        /// </summary>
        public TogglePlus toggle;
        /// This must be a sibling of this <see cref="Mivitec.CardView.mainRenderer"/>
        public BoxCollider2D toggleHitbox;
        public SortingGroup toggleSortingGroup;

        [NonSerialized]
        public bool isSpecialEventMode;
        
        /// <summary>
        /// Holds the last text built by UpdateTooltip; ShowTooltip reads it and EnableAutoTooltips
        /// copies it to the trigger.
        /// </summary>
        [NonSerialized]
        public string tooltipText;
        /// <summary>
        /// Once true, every later UpdateTooltip also writes its text to tooltipTrigger.
        /// </summary>
        private bool autoTooltips;
        private Sprite normalSprite;

        #endregion
        #region Core

        /// <summary>
        /// SetAll puts this captured sprite back for each non-fatigue card, so it has to be read
        /// before SetAll can swap in the fatigue frame.
        /// </summary>
        private void Awake()
        {
            // The frame the prefab shows for every card that is not fatigue.
            normalSprite = mainRenderer.sprite;
        }

        /// <summary>
        /// Card is assigned before SetAll because SetAll ends in UpdateTooltip, which reads the
        /// stored Card rather than the argument. Returns this so the call can follow Instantiate
        /// directly.
        /// </summary>
        public CardView Init(Card card, bool autoTooltip = true)
        {
            Card = card;
            SetAll(card);

            // With autoTooltip false the tooltip text is still built into tooltipText but never
            // copied to the trigger.
            if (autoTooltip)
            {
                EnableAutoTooltips();
            }

            // Any shieldType other than None, Normal included, shows the one-time shield state
            // here.
            if (card.Shield)
            {
                shieldView.OneTime();
            }
            else
            {
                shieldView.SetDefaultState();
            }

            
            return this;
        }
        
        public void EnableAutoTooltips()
        {
            autoTooltips = true;
            // The hitbox and trigger are switched on together only when the hitbox is off; if the
            // hitbox is already on, the trigger is left as it is.
            if (!hitbox.enabled)
            {
                hitbox.enabled = tooltipTrigger.enabled = true;
            }
            tooltipTrigger.text = tooltipText;
        }

        /// <summary>
        /// The symbols, icon and frame come from the card argument, but the closing UpdateTooltip
        /// describes the stored Card, so while Preview is shown the tooltip still describes the
        /// stored card.
        /// </summary>
        public void SetAll(Card card)
        {
            inputRadialGroup.SetSymbols(card.Input);
            // Each alpha group is rebuilt from its children right after its SetSymbols call, so
            // the alpha that Preview later sets acts on the group as it now stands.
            inputAlphaGroup.SetFromChildren();
            outputRadialGroup.SetSymbols(card.Output);
            outputAlphaGroup.SetFromChildren();

            // Runs even for None, so the effect data list needs an entry at that index too.
            var effectData = data.GetEffectData(card.effect);
            
            effect.sprite = effectData.sprite;
            effect.color = effectData.color;
            // The normal frame is restored first so a view redrawn from a fatigue card to another
            // card loses the fatigue frame.
            mainRenderer.sprite = normalSprite;

            if (card.effect != EffectType.None)
            {
                effectOutline.color = effect.color;
                effectOutline.gameObject.SetActive(true);

                // The fatigue frame replaces the normal one set above.
                if (card.effect == EffectType.Fatigue)
                {
                    mainRenderer.sprite = data.fatigueSprite;
                }
            }
            else
            {
                effectOutline.gameObject.SetActive(false);
            }

            UpdateTooltip();
        }

        /// <summary>
        /// Only the face renderer, effect icon and symbols are hidden; shield, outlines and
        /// highlight keep their state.
        /// </summary>
        public void ShowBack(bool show)
        {
            mainRenderer.enabled = !show;
            effect.gameObject.SetActive(!show);
            symbolGroup.gameObject.SetActive(!show);
            back.gameObject.SetActive(show);
        }

        /// <summary>
        /// Changes click handling from the plain hitbox to the toggle. The toggle's sorting group
        /// takes the current layer and order and then replaces sortingGroup, so later sortingOrder
        /// changes, such as CardViewGrid's Select and Deselect, act on it. Nothing here turns it
        /// back.
        /// </summary>
        public TogglePlus Togglize()
        {
            hitbox.enabled = false;
            toggle.button.enabled = true;
            toggleHitbox.enabled = true;
            toggleSortingGroup.enabled = true;
            toggleSortingGroup.sortingLayerID = sortingGroup.sortingLayerID;
            toggleSortingGroup.sortingOrder = sortingGroup.sortingOrder;
            sortingGroup = toggleSortingGroup;
            return toggle;
        }

        /// <summary>
        /// Card is not changed, so Unpreview can redraw it. Symbols and effect icon drop to alpha
        /// 0.5; the frame keeps full alpha.
        /// </summary>
        public void Preview(Card previewCard)
        {
            SetAll(previewCard);
            inputAlphaGroup.Alpha = outputAlphaGroup.Alpha = .5f;
            effect.SetAlpha(.5f);
        }

        public void Unpreview()
        {
            SetAll(Card);
            inputAlphaGroup.Alpha = outputAlphaGroup.Alpha = 1;
            effect.SetAlpha(1);
        }

        
        public void SetDefaultTransform(Vector3 position, Vector3 rotation)
        {
            DefaultPosition = position;
            DefaultRotation = rotation;
        }

        #endregion

        #region Wedge Outlines

        /// <summary>
        /// DOKill stops any show or hide tween still running on this renderer so the two don't both
        /// drive its sprite. The tween runs the frames down to index 0 and deactivates the object
        /// only when it completes.
        /// </summary>
        private void HideWedgeOutline(SpriteRenderer wedgeOutline, List<Sprite> frames)
        {
            wedgeOutline.DOKill();
            wedgeOutline.DOSprites(frames, 0, 10f)
                .SetEase(Ease.Linear)
                .SetSpeedBased(true)
                .OnComplete(() => wedgeOutline.gameObject.SetActive(false));
        }

        public void HideRightWedgeOutline()
        {
            HideWedgeOutline(wedgeOutlineRight, data.wedgeLaserFramesRight);
        }

        /// <summary>
        /// Only outlines that are active start a hide, so an outline that is already hidden isn't
        /// reactivated or replayed.
        /// </summary>
        public void HideWedgeOutlines()
        {
            if (wedgeOutlineLeft.gameObject.activeSelf)
            {
                HideWedgeOutline(wedgeOutlineLeft, data.wedgeLaserFramesLeft);
            }

            if (wedgeOutlineRight.gameObject.activeSelf)
            {
                HideWedgeOutline(wedgeOutlineRight, data.wedgeLaserFramesRight);
            }
        }

        /// <summary>
        /// Color and activation are set before the tween, which runs toward the last frame; with
        /// five frames it ends at index 4.
        /// </summary>
        private void ShowWedgeOutline(SpriteRenderer wedgeOutline, List<Sprite> frames, Color color)
        {
            wedgeOutline.color = color;
            wedgeOutline.gameObject.SetActive(true);
            wedgeOutline.DOKill();
            wedgeOutline.DOSprites(frames, frames.Count - 1, 10f)
                .SetEase(Ease.Linear)
                .SetSpeedBased(true);
        }

        public void ShowLeftWedgeOutline(Color color)
        {
            ShowWedgeOutline(wedgeOutlineLeft, data.wedgeLaserFramesLeft, color);
        }

        public void ShowRightWedgeOuline(Color color)
        {
            ShowWedgeOutline(wedgeOutlineRight, data.wedgeLaserFramesRight, color);
        }

        #endregion


        /// <summary>
        /// Copies the current effect sprite to the clone and shows it; this method starts no tween
        /// of its own.
        /// </summary>
        public void AnimateEffectSymbol()
        {
            effectClone.sprite = effect.sprite;
            effectClone.gameObject.SetActive(true);
        }

        /// <summary>
        /// Alpha is zeroed so only red, green and blue are added. A renderer from either ring is
        /// tinted when its sprite equals the input group's sprite for any symbol in the mask.
        /// Example: (0.5, 0.5, 0.5, 1) plus (0.2, 0.1, 0, 0.7) gives (0.7, 0.6, 0.5, 1).
        /// </summary>
        public void AddLightColor(Color color, ConnectorType symbols)
        {
            color.a = 0;

            foreach (var symbol in inputRadialGroup.spriteRenderers.Concat(outputRadialGroup.spriteRenderers))
            {
                var sprite = symbol.sprite;
                
                if (symbols.GetIterator().Any(s => inputRadialGroup.GetConnectorSprite(s) == sprite))
                {
                    symbol.color += color;
                }
            }
        }

        /// <summary>
        /// Uses the same matching as AddLightColor, so subtracting the same color for the same
        /// symbols undoes an add, provided no sprite changed in between.
        /// </summary>
        public void SubtractLightColor(Color color, ConnectorType symbols)
        {
            color.a = 0;

            foreach (var symbol in inputRadialGroup.spriteRenderers.Concat(outputRadialGroup.spriteRenderers))
            {
                var sprite = symbol.sprite;

                if (symbols.GetIterator().Any(s => inputRadialGroup.GetConnectorSprite(s) == sprite))
                {
                    symbol.color -= color;
                }
            }
        }

        /// <summary>
        /// The default mask holds all six symbols. Unlike Add and Subtract, the whole color
        /// replaces the tint, alpha included.
        /// </summary>
        public void SetLightColor(Color color, ConnectorType symbols = ConnectorType.Circle | ConnectorType.Triangle | ConnectorType.Square | ConnectorType.Diamond | ConnectorType.Spiral | ConnectorType.Dog)
        {
            foreach (var symbol in inputRadialGroup.spriteRenderers.Concat(outputRadialGroup.spriteRenderers))
            {
                var sprite = symbol.sprite;

                if (symbols.GetIterator().Any(s => inputRadialGroup.GetConnectorSprite(s) == sprite))
                {
                    symbol.color = color;
                }
            }
        }

        public void ShowTooltip()
        {

            // A null or empty tooltip hides any tooltip shown for this view instead of showing a
            // blank one.
            if (!string.IsNullOrEmpty(tooltipText))
            {
                Tooltip.Show(tooltipText, this, 0f, false);
            }
            else
            {
                HideTooltip();
            }
        }

        public void HideTooltip()
        {
            Tooltip.Hide(this);
        }
        
        /// <summary>
        /// Static, so one name is shared by every view; it begins the revealed-card line.
        /// </summary>
        public static string npcName = "The other person";

        /// <summary>
        /// Looks up the stored card's effect in the CardGameData argument, not in this view's
        /// CardViewData, and posts a sound only when one is set.
        /// </summary>
        public void PostEffectEvent(CardGameData data)
        {
            var d = data.GetEffectData(Card.effect);

            if (d.sfx != null)
            {
                d.sfx.Post(gameObject);
            }
        }

        /// <summary>
        /// Passing false keeps the prefab's local position and rotation relative to parent.
        /// </summary>
        public void PlayEffectVFX(CardGameData data, Transform parent)
        {
            var d = data.GetEffectData(Card.effect);

            if (d.vfx != null)
            {
                Instantiate(d.vfx, parent, false);
            }
        }

        #region Text

        /// <summary>
        /// Shared by the static builders and UpdateTooltip.
        /// </summary>
        private static StringBuilder tb = new StringBuilder();

        /// <summary>
        /// Each tooltip line is a sprite tag at 150% size, nudged down, followed by indented text
        /// that ends in a newline.
        /// </summary>
        private const string kStartSprite =
            "<size=150%><voffset=-0.1em><sprite name=\"";

        private const string kEndSprite = "\"></voffset></size>";

        private const string kStartIndent = "<indent=10>";

        private const string kEndIndent = "</indent>\n";

        private static void BeginTooltip()
        {
            tb.Append("<line-height=100%>");
        }

        /// <summary>
        /// BeginTooltip has always appended its tag, so the builder isn't empty here. The last
        /// line's newline is dropped before the closing tag, and the builder is cleared for the
        /// next caller.
        /// </summary>
        private static string EndTooltip()
        {
            if (tb[tb.Length-1] == '\n')
            {
                --tb.Length;
            }
            tb.Append("</line-height>");
            string str = tb.ToString();
            tb.Clear();
            return str;
        }

        /// <summary>
        /// Writes one line per symbol set in connectorType, in the iterator's order: the sprite
        /// named by the symbol's ID, then its tooltip from symbolData.
        /// </summary>
        private static void DoSymbols(ConnectorType connectorType, MasterSymbolData symbolData)
        {
            var iterator = connectorType.GetIterator();

            foreach (ConnectorType ct in iterator)
            {
                tb.Append(kStartSprite)
                    .Append(ct.GetID())
                    .Append(kEndSprite)
                    .Append(kStartIndent)
                    .Append(symbolData.Get(ct).tooltip)
                    .Append(kEndIndent);
            }
        }

        public static string GetSymbolTooltip(ConnectorType ct)
        {
            BeginTooltip();
            DoSymbols(ct, Bootstrap.Instance.symbolData);
            return EndTooltip();
        }

        public static string GetSymbolTooltip(CardDef def)
        {
            var symbolData = Bootstrap.Instance.symbolData;
            BeginTooltip();
            DoSymbols(def.input, symbolData);
            // (output ^ input) & output keeps only output symbols that aren't inputs. Example:
            // input Circle|Square and output Square|Spiral give Circle|Spiral after the XOR and
            // Spiral after the AND, so Square is listed once.
            DoSymbols((def.output ^ def.input) & def.output, symbolData);
            return EndTooltip();
        }

        /// <summary>
        /// Lines are written in a fixed order: input symbols, output-only symbols, effect, accord,
        /// then the revealed note. Symbol text comes from this view's symbolData field, not from
        /// Bootstrap.
        /// </summary>
        public void UpdateTooltip()
        {
            BeginTooltip();
            DoSymbols(Card.Input, symbolData);
            DoSymbols((Card.Output ^ Card.Input) & Card.Output, symbolData);

            if (this.Card.effect != EffectType.None)
            {
                // The effect line shows its label in the effect's color, followed by its tooltip.
                var d = this.data.GetEffectData(Card.effect);

                tb.Append(kStartSprite)
                    .Append(Card.effect.GetID())
                    .Append(kEndSprite)
                    .Append(kStartIndent)
                    .Append("<color=#")
                    .Append(d.color.GetHex())
                    .Append(">")
                    .Append(d.label)
                    .Append("</color> ")
                    .Append(d.tooltip)
                    .Append(kEndIndent);
            }

            // Any shieldType greater than None adds an accord line; Normal gets the ACCORD text
            // and every other such value gets the single-use text.
            if (Card.shieldType > ShieldType.None)
            {
                tb.Append(kStartSprite)
                    .Append("accord")
                    .Append(kEndSprite)
                    .Append(kStartIndent);

                if (this.Card.shieldType == ShieldType.Normal)
                {
                    tb.Append("<color=#4d6683>ACCORD</color> ")
                        .Append(
                            "Created when you and the other person each play one card, together connecting four of the same symbol in a row. The next mismatch that occurs will not count against you.");
                }
                else
                {
                    tb.Append("<color=#bfb05a>SINGLE-USE ACCORD</color> ")
                        .Append(
                            "Accord will protect your progress if a mismatch is made. This accord will go away after being played.");
                }

                tb.Append(kEndIndent);
            }

            if (this.Card.revealed)
            {
                // The revealed line is written only for the player's own cards; a revealed NPC
                // card adds nothing.
                if (this.Card.IsPC)
                {
                    tb.Append(kStartSprite)
                        .Append("revealed")
                        .Append(kEndSprite)
                        .Append(kStartIndent)
                        .Append(npcName)
                        .Append(" can see that you have this card.")
                        .Append(kEndIndent);
                }
            }

            tooltipText = EndTooltip();

            if (autoTooltips)
            {
                tooltipTrigger.text = tooltipText;
            }
        }

        #endregion

        /// <summary>
        /// The struct is copied, changed and written back because Card is a property of a struct
        /// type. Only the tooltip is refreshed; shieldView is not changed here.
        /// </summary>
        public void UpdateShield(ShieldType type)
        {
            var o = Card;
            o.shieldType = type;
            Card = o;
            UpdateTooltip();
        }

        public void UpdateVisibility(bool revealed)
        {
            var o = Card;
            o.revealed = revealed;
            Card = o;
            UpdateTooltip();
        }

        /// <summary>
        /// Adding white with zero alpha raises every symbol's red, green and blue by one. The color
        /// group is rebuilt from children before each of its renderers is given the shared
        /// material.
        /// </summary>
        public void SetSpecialEventMode(Material sharedMaterial)
        {
            AddLightColor(Color.white, ConnectorType.Circle | ConnectorType.Triangle | ConnectorType.Square | ConnectorType.Diamond | ConnectorType.Spiral | ConnectorType.Dog);
            shieldView.mainRenderer.color = Color.white;
            colorGroup.SetFromChildren();
            foreach (var r in colorGroup.renderers)
            {
                r.sharedMaterial = sharedMaterial;
            }

            isSpecialEventMode = true;
        }
    }
}

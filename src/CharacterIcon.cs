/*
 * Fills a character badge's name, portrait, location icon, left and right symbols, and concordance
 * and discordance counters, each counter shown as x followed by the number. SetUnseen hides the
 * parent objects of both counters.
 */
using TMPro;
using UnityEngine;

namespace Mivitec
{
    public class CharacterIcon : MonoBehaviour
    {
        public TextMeshPro characterName;
        public SpriteRenderer portrait, locationIcon;
        public TextMeshPro concordanceCount, discordanceCount;
        public TooltipTrigger characterTooltip, locationTooltip;
        public SpriteRenderer symbolLeft, symbolRight;

        public CharacterIcon Init(string characterName, Sprite portrait, string description, Sprite locationIcon, string locationTooltip, int concordanceCount,
            int discordanceCount, Sprite symbolLeft, Sprite symbolRight)
        {
            this.characterName.text = characterName;
            this.portrait.sprite = portrait;
            characterTooltip.text = description;
            this.locationIcon.sprite = locationIcon;
            this.concordanceCount.text = $"x{concordanceCount}";
            this.discordanceCount.text = $"x{discordanceCount}";
            this.symbolLeft.sprite = symbolLeft;
            this.symbolRight.sprite = symbolRight;
            
            // This checks the Sprite parameter, which shadows the field; with no icon the location
            // tooltip is turned off and given no text.
            if (locationIcon == null)
            {
                this.locationTooltip.active = false;
            }
            else
            {
                this.locationTooltip.text = locationTooltip;
            }

            return this;
        }

        public void SetUnseen()
        {
            concordanceCount.transform.parent.gameObject.SetActive(false);
            discordanceCount.transform.parent.gameObject.SetActive(false);
        }
    }
}

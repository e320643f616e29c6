/*
 * Holds one character select button's renderers, NPC data and new flag. Init must run before
 * SetMaterials, because only Init stores the NPC view's sprite renderer that SetMaterials also
 * changes.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Mivitec
{
    public class CharacterSelectButton : MonoBehaviour
    {
        public SpriteRenderer frame;
        public SpriteRenderer background;
        public Transform characterParent;
        public ButtonPlus button;
        public SortingGroup sortingGroup;
        public NPCData data;
        public bool isNew;
        public NPCView npcView;
        SpriteRenderer character;

        public void Init(NPCData data, NPCView npcView, Sprite backgroundSprite, bool isNew)
        {
            this.data = data;
            this.isNew = isNew;
            npcView.WithParentLayer();
            // Puts the character one sorting order above the background so it draws in front of
            // it.
            npcView.sortingGroup.sortingOrder = background.sortingOrder + 1;
            character = npcView.sprite;
            background.sprite = backgroundSprite;
            this.npcView = npcView;
        }
        
        public void SetMaterials(Material mat)
        {
            frame.material = mat;
            background.material = mat;
            character.material = mat;
        }
    }
}

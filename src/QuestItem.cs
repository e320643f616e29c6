/*
 * Quest item asset holding an id, a sprite, multi-line tooltip text and a sound event; Id exposes
 * the id through IIdentifier.
 */
using UnityEngine;

namespace Mivitec {
    [CreateAssetMenu(fileName = "quest_item", menuName = "Project Thunder/Quest Item")]
    public class QuestItem : ScriptableObject, IIdentifier {
        public string id;
        public Sprite sprite;
        [Multiline(3)]
        public string tooltip;
        public AK.Wwise.Event sfx;

        public string Id => id;
    }
}

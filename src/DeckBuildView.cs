using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// The deck building screen after an encounter: the rival's cards to add and the player's
    /// cards to remove.
    /// </summary>
    public class DeckBuildView : MonoBehaviour
    {
        public CardViewGrid add;
        public CardViewGrid remove;
    }
}

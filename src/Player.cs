using System.Collections.Generic;

namespace Mivitec
{
    /// <summary>
    /// One side of an encounter. The runner and the views hold these lists, so Game changes them
    /// in place.
    /// </summary>
    public class Player
    {
        public PlayerType playerType;
        public int handSize;
        public List<Card> hand = new List<Card>(20);
        public List<Card> deck = new List<Card>(20);
    }
}

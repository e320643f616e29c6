/*
 * Serializable deck: an anchor card, a preview card and a card list.
 */
using System;
using System.Collections.Generic;

namespace Mivitec
{
    [Serializable]
    public class DeckDef
    {
        public CardDef anchor;
        public CardDef preview;
        public List<CardDef> cards;
    }
}

/*
 * Scriptable singleton asset holding the tutorial and regular card definition lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mivitec
{
    public class PlayerData : ScriptableSingleton<PlayerData>
    {
        public List<CardDef> tutorialCards;
        public List<CardDef> cards;
    }
}

/*
 * Asset holding an ordered list of layers, each pairing a function name string with an array of
 * candidate sprites.
 */
using UnityEngine;

namespace Mivitec
{
    [CreateAssetMenu(menuName = "Project Thunder/Illustration Data")]
    public class IllustrationData : ScriptableObject
    {
        [System.Serializable]
        public struct LayerData
        {
            public string functionName;
            public Sprite[] choices;
        }

        public LayerData[] layers;
    }
}

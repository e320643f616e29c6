/*
 * Maps connector types to UI symbol data by bit position and maps symbol names to connector types.
 */
using UnityEngine;

namespace Mivitec
{
    [System.Serializable]
    public class SymbolData
    {
        public Sprite sprite; // typially single-color symbols for the UI
        public string tooltip;
    }

    [CreateAssetMenu(fileName = "master_symbol_data", menuName = "Project Thunder/Symbol Data")]
    public class MasterSymbolData : ScriptableObject
    {
        public SymbolData[] data;

        public SymbolData Get(ConnectorType ct)
        {
            // The index is the base-2 log of the flag value, so a value of 8 gives log2 8 = 3 and
            // returns data[3]; each connector type therefore needs to be a single power of two.
            int index = Mathf.RoundToInt(Mathf.Log((int)ct, 2));
            return data[index];
        }

        public SymbolData Get(string symbolName)
        {
            switch (symbolName)
            {
                case "circle": return Get(ConnectorType.Circle);
                case "square": return Get(ConnectorType.Square);
                case "triangle": return Get(ConnectorType.Triangle);
                case "diamond": return Get(ConnectorType.Diamond);
                case "spiral": return Get(ConnectorType.Spiral);
                case "dog": return Get(ConnectorType.Dog);
            }
            // Any other name returns null, including a known name in a different case, since the
            // switch is case-sensitive.
            return null;
        }
    }
}

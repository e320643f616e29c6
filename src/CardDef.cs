using System;

namespace Mivitec
{
    /// <summary>
    /// A card as authored: its left (input) and right (output) symbols and its effect.
    /// </summary>
    [Serializable]
    public struct CardDef : IEquatable<CardDef>
    {
        public ConnectorType input;
        public ConnectorType output;
        public EffectType effect;

        /// <summary>
        /// Fatigue has no symbols, so it never matches.
        /// </summary>
        public static readonly CardDef Fatigue = new CardDef { effect = EffectType.Fatigue };

        public bool IsNone => input == ConnectorType.None && output == ConnectorType.None && effect == EffectType.None;
        public bool IsFatigue => effect == EffectType.Fatigue;

        /// <summary>
        /// The input symbols, then the output symbols the input lacks, as in
        /// CardView.GetSymbolTooltip.
        /// </summary>
        public string GetSymbolString() => input.GetSymbolString() + ((output ^ input) & output).GetSymbolString();

        public bool Equals(CardDef other) => input == other.input && output == other.output && effect == other.effect;
        public override bool Equals(object obj) => obj is CardDef other && Equals(other);
        public override int GetHashCode() => (int)input | (int)output << 8 | (int)effect << 16;
        public static bool operator ==(CardDef a, CardDef b) => a.Equals(b);
        public static bool operator !=(CardDef a, CardDef b) => !a.Equals(b);

        public override string ToString() => $"{input}>{output}:{effect}";
    }
}

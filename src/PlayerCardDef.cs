using System;

namespace Mivitec
{
    /// <summary>
    /// One entry of the player's deck: the card, and whether it carries a single-use accord.
    /// </summary>
    public struct PlayerCardDef : IEquatable<PlayerCardDef>
    {
        public CardDef def;
        public bool shield;

        public PlayerCardDef(CardDef def)
        {
            this.def = def;
            shield = false;
        }

        public bool IsNone => def.IsNone;

        /// <summary>
        /// The save file's form: input, output, effect and shield as numbers, e.g. "1,4,0,1".
        /// </summary>
        public string GetString() => $"{(int)def.input},{(int)def.output},{(int)def.effect},{shield.Int()}";

        public static PlayerCardDef FromString(string s)
        {
            var p = s.Split(',');
            return new PlayerCardDef
            {
                def = new CardDef
                {
                    input = (ConnectorType)int.Parse(p[0]),
                    output = (ConnectorType)int.Parse(p[1]),
                    effect = (EffectType)int.Parse(p[2])
                },
                shield = p[3] == "1"
            };
        }

        public bool Equals(PlayerCardDef other) => def == other.def && shield == other.shield;
        public override bool Equals(object obj) => obj is PlayerCardDef other && Equals(other);
        public override int GetHashCode() => def.GetHashCode() * 2 + shield.Int();
        public static bool operator ==(PlayerCardDef a, PlayerCardDef b) => a.Equals(b);
        public static bool operator !=(PlayerCardDef a, PlayerCardDef b) => !a.Equals(b);
    }
}

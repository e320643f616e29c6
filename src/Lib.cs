using System.Collections.Generic;
using System.Linq;
using Mivitec;

/// <summary>
/// Deck building and map helpers, in the global namespace where the aliases L = Lib and
/// Path = Lib.Path look for them.
/// </summary>
public static partial class Lib
{
    /// <summary>
    /// Adds one card to result for each rank of filters: the first card in played, in play order
    /// and not offered yet, that passes every flag of the rank. A rank no card passes offers
    /// nothing. The flags compare with the symbols and effects already in deck.
    /// </summary>
    public static void GetCardsToAdd(List<PlayerCardDef> deck, List<CardDef> played, List<CardFilterData> filters, List<CardDef> result)
    {
        var symbols = deck.SelectMany(pcd => Symbols(pcd.def)).ToList();
        var effects = deck.Select(pcd => pcd.def.effect).ToList();
        // The symbols the deck holds the fewest times; null when it holds none.
        var leastOwned = symbols.GroupBy(s => s).GroupBy(g => g.Count(), g => g.Key).OrderBy(g => g.Key).FirstOrDefault();

        foreach (var rank in filters)
        {
            var cards = played.Distinct().Where(def => !result.Contains(def));
            foreach (var flag in rank.flags)
            {
                switch (flag)
                {
                    case FilterFlags.NoEffect:
                        cards = cards.Where(def => def.effect == EffectType.None);
                        break;
                    case FilterFlags.AnyEffect:
                        cards = cards.Where(def => def.effect != EffectType.None);
                        break;
                    case FilterFlags.NewEffect:
                        cards = cards.Where(def => !effects.Contains(def.effect));
                        break;
                    case FilterFlags.NewSymbol:
                        cards = cards.Where(def => Symbols(def).Except(symbols).Any());
                        break;
                    case FilterFlags.LeastOwnedSymbol:
                        if (leastOwned != null) cards = cards.Where(def => Symbols(def).Any(s => leastOwned.Contains(s)));
                        break;
                }
            }

            foreach (var def in cards)
            {
                result.Add(def);
                break;
            }
        }
    }

    private static IEnumerable<ConnectorType> Symbols(CardDef def) => def.input.GetIterator().Concat(def.output.GetIterator());
}

/*
 * Location asset list that looks up the intro, store and start locations through Get using fixed
 * ids. It also keeps a static set of four location ids that are treated as end locations.
 */
using System.Collections.Generic;

namespace Mivitec
{
    public class MasterLocationData : DataAssetList<MasterLocationData, LocationData>
    {
        public const string kIntroLocationId = "home_past";
        public const string kStoreLocationId = "store";
        public const string kStartLocationId = "home";

        public LocationData IntroLocation => Get(kIntroLocationId);
        public LocationData StoreLocation => Get(kStoreLocationId);
        public LocationData StartLocation => Get(kStartLocationId);

        public static readonly HashSet<string> endLocations = new HashSet<string>()
        {
            "hara", "long_gate", "persarrey", "wave_dancer"
        };
    }
}

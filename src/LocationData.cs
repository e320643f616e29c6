/*
 * Holds per-location settings as an asset, and picks one random region flag out of a Region mask
 * using a shared static list shuffled in place.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Mivitec
{
	public static class RegionExtensions
	{
		private static readonly System.Collections.Generic.List<int> regions = new System.Collections.Generic.List<int>()
		{
			0, 1, 2, 3
		};

		public const Region kAll = Region.Home | Region.North | Region.Delta | Region.East;

		public static Region Random(this Region region)
		{
			// Indices 0 to 3 are shuffled, and the first whose bit is set in region is returned as
			// a single flag; with bits 1 and 3 set, the shuffle decides between them, and an empty
			// mask gives Region.None.
			regions.ShuffleInPlace();

			var ret = 1;

			foreach (var r in regions)
			{
				if ((ret = 1 << r & (int)region) != 0)
				{
					return (Region)ret;
				}
			}

			return Region.None;
		}
	}

	[CreateAssetMenu(fileName = "location_data", menuName = "Project Thunder/Location Data")]
	public class LocationData : ScriptableObject, IIdentifier
	{
		public string id;
		public string locationName;
		public ConnectorType majorSymbols;
		public string Id => id;

		public string MajorSymbolsString => majorSymbols.GetSymbolString();
		public Region region;

		public AssetReferenceGameObject prefabReference;
		public AssetReferenceGameObject prefabReference2;

		public AssetReferenceGameObject GetPrefabReference(int cycle)
		{
			// Cycles below 4 use prefabReference and cycles 4 and 5 use prefabReference2; above 5,
			// only bukam_boro and store keep the second prefab.
			if (cycle > 5)
				return (id == "bukam_boro" || id == "store") ? prefabReference2 : prefabReference;

			return cycle < 4 ? prefabReference : prefabReference2;
		}

		public bool special;
		public Color nameColor = Color.white;
		public Color frameColor = Color.white;
		public Color slotColor = Color.white;

		public Sprite infoCard;
		public Sprite infoBacking;
		public Sprite descriptionBacking;

		public Sprite icon;
		public Sprite sticker;
        public Sprite portraitBacking;
    }
}

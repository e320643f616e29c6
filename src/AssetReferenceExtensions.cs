/*
 * Adds Addressables helpers that treat a reference as loaded whenever its Asset is non-null.
 * Loading is skipped when an asset is already present, and releasing happens only when one is.
 */
using System;
using UnityEngine.AddressableAssets;
using UniRx.Async;


namespace Mivitec
{
    [Serializable]
    public class AssetReferenceIllustrationData : AssetReferenceT<IllustrationData>
    {
        public AssetReferenceIllustrationData(string guid) : base(guid)
        {
        }
    }

    public static class AssetReferenceExtensions
    {
        public static async UniTask<T> LoadAssetIfUnloadedAsync<T>(this AssetReferenceT<T> assetReference)
            where T : UnityEngine.Object
        {
            // An asset that is already loaded is returned directly, without starting a second
            // load; otherwise the load operation's Task is awaited.
            return IsLoaded(assetReference) ? assetReference.Asset as T : await assetReference.LoadAssetAsync().Task;
        }

        public static void ReleaseAssetIfLoaded(this AssetReference assetReference)
        {
            if (IsLoaded(assetReference))
                assetReference.ReleaseAsset();
        }

        public static bool IsLoaded(this AssetReference assetReference)
        {
            return assetReference.Asset != null;
        }

        public static T GetAsset<T>(this AssetReferenceT<T> assetReference) where T : UnityEngine.Object
        {
            return assetReference.Asset as T;
        }
    }
}

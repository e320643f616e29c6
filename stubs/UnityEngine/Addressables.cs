// Stand-in for UnityEngine.AddressableAssets: a reference names an asset (its GUID is the asset's name in
// Resources/); loading gives the asset the host assigned, else the Resources asset of that name, else a
// blank one. Loads complete at once.
using System;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<TObject>
    {
        internal AsyncOperationHandle(TObject result) { Result = result; }
        public TObject Result { get; }
        /// <summary>
        /// Always Succeeded here; an Addressables handle reports None while loading and Failed when
        /// the load fails.
        /// </summary>
        public AsyncOperationStatus Status => AsyncOperationStatus.Succeeded;
        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(Result);
    }
}

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";
        [NonSerialized] Object assigned, loaded;

        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }

        public string AssetGUID => m_AssetGUID ?? "";

        /// <summary>The loaded asset (null until loaded). Setting it makes it the referenced asset.</summary>
        public Object Asset { get => loaded; set => assigned = loaded = value; }

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() where TObject : Object
        {
            // An unknown key yields a blank object here, where Addressables fails the operation.
            if (loaded == null) loaded = assigned ?? Resources.Load(AssetGUID, typeof(TObject)) ?? Blank(typeof(TObject));
            return new AsyncOperationHandle<TObject>(loaded as TObject);
        }

        public AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false)
        {
            var prefab = LoadAssetAsync<GameObject>().Result;
            var go = parent == null ? Object.Instantiate(prefab) : Object.Instantiate(prefab, parent, instantiateInWorldSpace);
            return new AsyncOperationHandle<GameObject>(go);
        }

        /// <summary>
        /// Only forgets the loaded asset; Addressables also releases the load's handle.
        /// </summary>
        public void ReleaseAsset() => loaded = null;

        Object Blank(Type t)
        {
            if (t == typeof(GameObject) || t == typeof(Object)) return new GameObject(AssetGUID) { isPrefab = true };
            var o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)SerializationRules.New(t);
            o.name = AssetGUID;
            return o;
        }
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
        public AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid) { }
    }
}

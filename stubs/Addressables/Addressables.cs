// Stand-in for Unity Addressables (com.unity.addressables): loads by address or label from the stand-in's asset database;
// every operation completes at once, as WaitForCompletion would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        readonly Box m_Box;

        internal sealed class Box
        {
            public TObject Result;
            public AsyncOperationStatus Status;
            public Exception Exception;
            public bool Released;
        }

        internal AsyncOperationHandle(TObject result, bool ok)
        {
            m_Box = new Box { Result = result, Status = ok ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed };
            if (!ok) m_Box.Exception = new Exception("The asset was not found.");
        }

        public TObject Result => m_Box != null ? m_Box.Result : default;
        public AsyncOperationStatus Status => m_Box?.Status ?? AsyncOperationStatus.None;
        public bool IsDone => m_Box != null;
        public float PercentComplete => 1f;
        public Exception OperationException => m_Box?.Exception;
        public System.Threading.Tasks.Task<TObject> Task => System.Threading.Tasks.Task.FromResult(Result);
        public bool IsValid() => m_Box != null && !m_Box.Released;
        public TObject WaitForCompletion() => Result;
        public void Release() { if (m_Box != null) m_Box.Released = true; }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => value(this);
            // Removing a handler does nothing in this stub, while Addressables unsubscribes it;
            // handlers here run once, when they are added.
            remove { }
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) => new AsyncOperationHandle(h.Result, h.Status);

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => false;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        readonly object m_Result;
        readonly AsyncOperationStatus m_Status;
        internal AsyncOperationHandle(object result, AsyncOperationStatus status) { m_Result = result; m_Status = status; }
        public object Result => m_Result;
        public AsyncOperationStatus Status => m_Status;
        public bool IsDone => true;
        /// <summary>
        /// Always true in this stub, even for a default handle, which Addressables reports as not
        /// valid.
        /// </summary>
        public bool IsValid() => true;
        public object WaitForCompletion() => m_Result;
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => false;
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public enum MergeMode { None = 0, UseFirst = 0, Union = 1, Intersection = 2 }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var o = StandIn.Assets.LoadAddress(key, typeof(TObject) == typeof(object) ? typeof(Object) : typeof(TObject));
            if (o == null) Debug.LogError($"Addressables: no asset for key '{key}' ({typeof(TObject).Name})");
            return new AsyncOperationHandle<TObject>(o is TObject t ? t : default, o != null);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            var list = StandIn.Assets.LoadLabel(key, typeof(TObject)).Cast<TObject>().ToList();
            if (callback != null) foreach (var item in list) callback(item);
            return new AsyncOperationHandle<IList<TObject>>(list, true);
        }

        /// <summary>
        /// The merge mode is ignored in this stub; Addressables uses it to combine the results of
        /// several keys.
        /// </summary>
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback, MergeMode mode) => LoadAssetsAsync(key, callback);
        /// <summary>
        /// The key collection is passed on as one key here, instead of each key being looked up and
        /// merged as Addressables does.
        /// </summary>
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IEnumerable keys, Action<TObject> callback, MergeMode mode) => LoadAssetsAsync((object)keys, callback);

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            var prefab = LoadAssetAsync<GameObject>(key).Result;
            return new AsyncOperationHandle<GameObject>(prefab != null ? Object.Instantiate(prefab, parent, instantiateInWorldSpace) : null, prefab != null);
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var prefab = LoadAssetAsync<GameObject>(key).Result;
            return new AsyncOperationHandle<GameObject>(prefab != null ? Object.Instantiate(prefab, position, rotation, parent) : null, prefab != null);
        }

        /// <summary>
        /// Does nothing in this stub; Addressables releases the reference held on the loaded asset.
        /// </summary>
        public static void Release<TObject>(TObject obj) { }
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.Release();
        public static void Release(AsyncOperationHandle handle) { }
        public static bool ReleaseInstance(GameObject instance) { Object.Destroy(instance); return true; }
    }

    [Serializable]
    public class AssetReference : IKeyEvaluator
    {
        [SerializeField] string m_AssetGUID = "";
        Object m_Asset;

        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid ?? ""; }

        public virtual object RuntimeKey => m_AssetGUID;
        public string AssetGUID => m_AssetGUID;
        public Object Asset => m_Asset;
        public Object editorAsset => m_Asset;
        public bool IsDone => true;
        public bool IsValid() => m_Asset != null;
        /// <summary>
        /// Checks only for a non-empty GUID in this stub, while Addressables also requires the
        /// string to parse as a GUID.
        /// </summary>
        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            var h = Addressables.LoadAssetAsync<TObject>(m_AssetGUID);
            m_Asset = h.Result as Object;
            return h;
        }

        public AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false) => Addressables.InstantiateAsync(m_AssetGUID, parent, instantiateInWorldSpace);
        public AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null) => Addressables.InstantiateAsync(m_AssetGUID, position, rotation, parent);
        public void ReleaseAsset() => m_Asset = null;
        public void ReleaseInstance(GameObject obj) => Object.Destroy(obj);
        public override string ToString() => $"[{m_AssetGUID}]";
    }

    public interface IKeyEvaluator
    {
        object RuntimeKey { get; }
        bool RuntimeKeyIsValid();
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT() { }
        public AssetReferenceT(string guid) : base(guid) { }
        public AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
        public virtual bool ValidateAsset(Object obj) => obj is TObject;
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject() { }
        public AssetReferenceGameObject(string guid) : base(guid) { }
    }

    [Serializable]
    public class AssetReferenceSprite : AssetReferenceT<Sprite>
    {
        public AssetReferenceSprite() { }
        public AssetReferenceSprite(string guid) : base(guid) { }
    }

    [Serializable]
    public class AssetReferenceTexture2D : AssetReferenceT<Texture2D>
    {
        public AssetReferenceTexture2D() { }
        public AssetReferenceTexture2D(string guid) : base(guid) { }
    }
}

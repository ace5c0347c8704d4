// Stand-in for the Unity engine: scenes, Resources and Addressables (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int _handle;
        internal Scene(int handle) { _handle = handle; }
        public string name => SceneManager._names.TryGetValue(_handle, out var n) ? n : (_handle == Runtime.DontDestroyScene ? "DontDestroyOnLoad" : null);
        public GameObject[] GetRootGameObjects()
        {
            int h = _handle;
            return Runtime.Objects.Where(g => g._scene == h && g._transform._parent == null).ToArray();
        }
    }

    public class SceneManager
    {
        internal static Dictionary<int, string> _names;
        internal static List<int> _order;
        internal static int _active;
        static SceneManager() => Reset();

        internal static void Reset()
        {
            _names = new Dictionary<int, string> { [1] = "SampleScene" };
            _order = new List<int> { 1 };
            _active = 1;
        }

        public static int sceneCount => _order.Count;
        public static Scene GetActiveScene() => new Scene(_active);
        public static Scene GetSceneAt(int index) => new Scene(_order[index]);
        public static Scene CreateScene(string sceneName)
        {
            // This stub accepts a name already in use, or an empty or null one. Unity's
            // CreateScene rejects such names with an ArgumentException.
            int h = _order.Max() + 1;
            _names[h] = sceneName;
            _order.Add(h);
            return new Scene(h);
        }
        public static bool SetActiveScene(Scene scene)
        {
            if (!_order.Contains(scene._handle)) return false;
            _active = scene._handle;
            return true;
        }
    }
}

namespace UnityEngine
{
    public sealed class Resources
    {
        internal static Dictionary<string, List<Object>> _assets = new Dictionary<string, List<Object>>();

        internal static T As<T>(Object o) where T : class
        {
            if (o is T t) return t;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
            return null;
        }

        public static T Load<T>(string path) where T : Object =>
            _assets.TryGetValue(path, out var list) ? list.Select(As<T>).FirstOrDefault(x => x != null) : null;

        public static T[] LoadAll<T>(string path) where T : Object =>
            _assets.Where(p => path == "" || p.Key == path || p.Key.StartsWith(path + "/"))
                .SelectMany(p => p.Value).Select(As<T>).Where(x => x != null).ToArray();
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        internal static Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        static Object Find(object key)
        {
            if (key != null && _assets.TryGetValue(key.ToString(), out var o)) return o;
            Debug.LogError($"InvalidKeyException: No Location found for Key={key}");
            return null;
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var o = Find(key);
            return new AsyncOperationHandle<TObject>(o is TObject t ? t : ConvertAsset<TObject>(o));
        }

        static T ConvertAsset<T>(Object o) => o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : default;

        /// <summary>
        /// trackHandle is ignored here. In Addressables it decides whether the instance's handle is
        /// tracked so it can be released through the instance.
        /// </summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            var go = Find(key) as GameObject;
            return new AsyncOperationHandle<GameObject>(go == null ? null : Object.Instantiate(go, parent, instantiateInWorldSpace));
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>Already complete: the stand-in loads at once.</summary>
    public struct AsyncOperationHandle<TObject>
    {
        readonly TObject _result;
        internal AsyncOperationHandle(TObject result) { _result = result; }
        public TObject WaitForCompletion() => _result;
        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(_result);
    }
}

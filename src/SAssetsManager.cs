/*
 * Singleton wrapper over Unity Addressables that loads and instantiates assets by key; LoadAsset
 * returns the operation handle for callers to wait on, and the instantiate calls either block or
 * return a Task.
 */
namespace SYDENOR
{
    using System;
    using System.Threading.Tasks;
    using UnityEngine;
    using UnityEngine.AddressableAssets;
    using UnityEngine.ResourceManagement.AsyncOperations;

    public class SAssetsManager : PureSingleton<SAssetsManager>
    {
        public AsyncOperationHandle<T> LoadAsset<T>( string path )
        {
            // Only exceptions thrown while starting the load are caught; they are logged and a
            // default handle is returned, while failures reported later through the handle are not
            // handled here.
            try
            {
                return Addressables.LoadAssetAsync<T>( path );
            }
            catch ( Exception e )
            {
                Debug.LogException( e );
                return default(AsyncOperationHandle<T>);
            }
        }

        public GameObject Instantiate( string path , Transform parent = null )
        {
            // Blocks until the instance exists; false keeps local placement under parent, and true
            // lets Addressables track the handle for release.
            return Addressables.InstantiateAsync( path , parent , false , true ).WaitForCompletion();
        }
        public Task<GameObject> InstantiateAsync( string path , Transform parent = null )
        {
            return Addressables.InstantiateAsync( path , parent , false , true ).Task;
        }
    }
}

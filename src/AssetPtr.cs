/*
 * Lazily loaded reference to one addressable asset: it stores only the path, and the first read of
 * asset loads through SAssetsManager, blocking until done, then caches the result.
 */
namespace SYDENOR
{
    using System;
    using UnityEngine;
    using UnityEngine.AddressableAssets;
    using UnityEngine.ResourceManagement.AsyncOperations;

    public class AssetPtr<T> where T : UnityEngine.Object
    {
        private string _assetPath;
        private T _asset;

        public static AssetPtr<E> Create<E>( string path ) where E : UnityEngine.Object 
        {
            return new AssetPtr<E>( path );
        }

        public AssetPtr( string path )
        {
            _assetPath = path;
        }

        public T asset
        {
            get 
            {
                // Unity's null check is also true for a destroyed object, so a destroyed cached
                // asset is loaded again on the next read.
                if ( _asset == null )
                {
                    _asset = PureSingleton<SAssetsManager>.Instance.LoadAsset<T>( _assetPath ).WaitForCompletion();
                }
                return _asset;
            }
        }
    }
}

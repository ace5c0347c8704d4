/*
 * Path-keyed cache of assets loaded synchronously through SAssetsManager; Load returns the cached
 * object when one is present and stores only successful loads, so a failing path is retried on
 * every call.
 */
namespace SYDENOR
{
    using System;
    using System.Collections.Generic;
    using Object = UnityEngine.Object;

    public class AssetPtrs
    {
        private Dictionary<string, Object> _tempPtrs = new Dictionary<string, Object>();

        public void ClearPtrs()
        {
            _tempPtrs.Clear();
        }

        public T Load<T>( string path ) where T : UnityEngine.Object
        {
            _tempPtrs.TryGetValue( path , out Object ptr );
            if ( ptr == null )
            {
                ptr = PureSingleton<SAssetsManager>.Instance.LoadAsset<T>( path ).WaitForCompletion();
                if ( ptr == null ) 
                {
                    UnityEngine.Debug.LogError( "load asset fail > " + path );
                    return null;
                }
                _tempPtrs[ path ] = ptr;
            }
            // The cache is keyed by path alone, so requesting a cached path with an unrelated T
            // yields null from the as cast.
            return ptr as T;
        }
    }
}

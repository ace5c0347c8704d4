/*
 * Pool component that hands out SMicroAction subclasses. Instance looks it up in
 * SPools.ObjectPools by PoolId, and ObtainAction registers a type with _option the first time that
 * type is requested.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SMicroActionPool : SObjectPool
    {
        static public SMicroActionPool Instance {
            get {
                return (SMicroActionPool)SPools.ObjectPools[PoolId];
            }
        }
        public const string PoolId = "MicroActionPool";

        public SPoolOption _option;

        public override void Awake()
        {
            _poolName = PoolId;
            base.Awake();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /**
         * 返回一个T类型的动作, 如果Pool中没有, 那么会自动创建一个
         */
        public T ObtainAction<T>() where T : SMicroAction
        {
            if(ContainsType<T>() == false)
            {
                Register<T>(_option);
            }
            return Obtain<T>();
        }
    }
}

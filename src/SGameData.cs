/*
 * Builds id-keyed lookups of game data assets. SGameData gives each asset an id, by default its
 * asset name. createGeneralData reads every ScriptableObject from an SDataList into a
 * _GeneralData, whose indexer looks entries up by id and logs an error on a miss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    public class SGameData : ScriptableObject
    {
        public virtual string GetId()
        {
            return name;
        }
    }

    public class SGameDataManager<E> : PureSingleton<E> where E : PureSingletonBase
    {
        /// <summary>
        /// This is a static field of a generic class, so each SGameDataManager&lt;E&gt; type has
        /// its own flag.
        /// </summary>
        public static bool DebugFlag = false;

        protected _GeneralData<T> createGeneralData<T>(SDataList dataList, Action<T> handleFunc = null) where T : SGameData
        {
            _GeneralData<T> result = new _GeneralData<T>();

            // Dictionary.Add throws on a repeated id, so ids must be unique within the list.
            // handleFunc sees each entry before it is stored.
            for ( int i = 0; i < dataList.Count; i++ )
            {
                T val = dataList.Get<T>(i);
                var id = val.GetId();

                if ( DebugFlag )
                {
                    SLog.Print("add WeaponData > " + id);
                }

                if ( null != handleFunc )
                {
                    handleFunc(val);
                }

                result._dict.Add(id, val);
            }

            result._list = dataList;

            return result;
        }
    }

    //辅助类。
    public class _GeneralData<T>
    {
        internal SDataList _list;

        public SDataList data_src => _list;

        internal Dictionary<string, T> _dict = new Dictionary<string, T>();

        public T this[string id]
        {
            get
            {
                // A missing id logs an error and returns default(T), which is null for class
                // types.
                T val = default(T);
                if ( !_dict.TryGetValue(id, out val) )
                {
                    SLog.Error("gamedata not found > " + id);
                }

                return val;
            }
        }

        public Dictionary<string, T> Dict => _dict;
    }
}

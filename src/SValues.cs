/*
 * Process-wide key-value store held by a PureSingleton, with separate maps for floats, objects and
 * flags. The same key in two maps refers to two unrelated values. ClearValues empties all three
 * maps at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    public class SValues : PureSingleton<SValues>
    {
        Dictionary<string, float> _floatMap = new Dictionary<string, float>();
        Dictionary<string, object> _objectMap = new Dictionary<string, object>();
        Dictionary<string, bool> _flagMap = new Dictionary<string, bool>();

        public bool ObjContains(string key)
        {
            return _objectMap.ContainsKey(key);
        }
        public bool FlagContains(string key)
        {
            return _flagMap.ContainsKey(key);
        }
        public bool FloatContains(string key)
        {
            return _floatMap.ContainsKey(key);
        }

        public void ClearValues()
        {
            _floatMap.Clear();
            _objectMap.Clear();
            _flagMap.Clear();
        }
        public void SetFloat(string key, float value)
        {
            _floatMap[key] = value;
        }
        public float GetFlost(string key)
        {
            // A missing key throws KeyNotFoundException; use FloatContains first.
            return _floatMap[key];
        }
        public void SetObject(string key, System.Object value)
        {
            _objectMap[key] = value;
        }
        public T GetObject<T>(string key)
        {
            _objectMap.TryGetValue(key, out System.Object obj);
            // A missing key yields null, which casts to null for reference types but throws when T
            // is a value type.
            return (T)obj;
        }
        public bool GetFlag(string flag)
        {
            _flagMap.TryGetValue(flag, out var flagValue);
            // A missing flag reads as false.
            return flagValue;
        }
        public void SetFlag(string flag, bool flagValue)
        {
            _flagMap[flag] = flagValue;
        }
    }
}

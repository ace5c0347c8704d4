/*
 * Serializable pair holders for a float pair, a string key with a generic value, and a string with
 * a float. CopyFrom copies the fields one by one, so a reference-type value ends up shared by both
 * objects.
 */
using System;
using UnityEngine;
 
namespace SYDENOR
{
    [Serializable]
    public class PairFF
    {
        public float _v1, _v2;

        public void CopyFrom(PairFF other)
        {
            _v1 = other._v1;
            _v2 = other._v2;
        }
    }

    [Serializable]
    public class PairKV<T>
    {
        public string _key;
        public T _value;

        public void CopyFrom(PairKV<T> other)
        {
            _key = other._key;
            _value = other._value;
        }
    }

    [Serializable]
    public class PairSF
    {
        public string _v1;
        public float _v2;

        public void CopyFrom(PairSF other)
        {
            _v1 = other._v1;
            _v2 = other._v2;
        }
    }
}

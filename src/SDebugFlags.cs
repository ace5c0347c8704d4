/*
 * A singleton store of named boolean flags. Keys that were never set read as the caller's default.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    public class SDebugFlags : PureSingleton<SDebugFlags>
    {
        private Dictionary<string, bool> _flags = new Dictionary<string, bool>();
        public void ClearAllFlags()
        {
            _flags.Clear();
        }
        public void SetFlag(string flagKey,bool flagValue)
        {
            _flags[flagKey] = flagValue;
        }
        public void ToggleFlag(string flagKey,bool defaultValue = false)
        {
            // A missing key is treated as holding defaultValue. ToggleFlag("x") on a new key
            // stores true, so pass the same default given to GetFlag.
            if (!_flags.ContainsKey(flagKey))
            {
                _flags[flagKey] = !defaultValue;
                return;
            }
            _flags[flagKey] = !_flags[flagKey];
        }

        public bool GetFlag(string flagKey, bool defaultValue = false)
        {
            if (_flags.ContainsKey(flagKey))
            {
                return _flags[flagKey];
            }
            return defaultValue;
        }

    }
}

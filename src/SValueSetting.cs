/*
 * Base for ScriptableObject settings that are loaded lazily as a per-type static instance. The
 * location comes from a ValueSettingPathMark attribute on T, the first one found, which also
 * chooses Resources or the asset manager. If the attribute is missing or its path is empty, an
 * error is logged and null returned. A failed load also leaves the cache empty, so both cases
 * retry on the next access.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SValueSetting<T> : ScriptableObject where T: ScriptableObject
    {
        private static T _instance;
        public static T instance
        {
            get
            {
                if(_instance == null)
                {
                    object[] attributeArray = typeof(T).GetCustomAttributes(true);
                    string path = null;
                    bool loadFromRes = false;
                    for (int i = 0; i < attributeArray.Length; i++)
                    {
                        ValueSettingPathMark mark = attributeArray[i] as ValueSettingPathMark;
                        if (mark != null)
                        {
                            path = mark.path;
                            loadFromRes = mark.loadFromRes;
                            break;
                        }
                    }
                    if(string.IsNullOrEmpty(path))
                    {
                        SLog.Error("Path is Null, not found ValueSettingPathMark ? ");
                        return null;
                    }

                    if (loadFromRes)
                    {
                        _instance = Resources.Load<T>(path);
                    }
                    else
                    {
                        _instance = SAssetsManager.Instance.LoadAsset<T>(path).WaitForCompletion();
                    }

                }
                return _instance;
            }
        }
    }
}

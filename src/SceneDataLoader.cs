/*
 * Loads per-scene ScriptableObject data from a folder named after the current scene. Static
 * settings, replaceable through SetupSceneDataLoader, choose the base path, the source
 * (addressable assets or Resources) and an optional scene-name prefix. Without a prefix, the
 * active scene names the folder. With one, the first loaded scene whose lower-cased name starts
 * with the prefix is used.
 */
using System;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace SYDENOR
{
    public class SceneDataLoader
    {
        public enum SceneDataType
        {
            GameAssets,
            Resources
        }
        static string _scenePrefix;
        static string _sceneDataPath = "scene_data/";
        static SceneDataType _sceneDataType = SceneDataType.GameAssets;
        public static string sceneDataPath { get { return _sceneDataPath; } }
        public static SceneDataType sceneDataType { get { return _sceneDataType; } }
        public static string scenePrefix { get { return _scenePrefix; } }

        public static void SetupSceneDataLoader(string sceneDataPath, SceneDataType sceneDataType, string prefix)
        {
            _sceneDataPath = sceneDataPath;
            _sceneDataType = sceneDataType;
            _scenePrefix = prefix;
        }

        public static T GetSceneData<T>(string dataName) where T: ScriptableObject
        {
            // Uses whatever settings are current, so SetupSceneDataLoader must run first when the
            // defaults do not fit.
            return GetSceneData<T>(dataName, _sceneDataPath, _sceneDataType);
        }

        static bool filter_by_prefix(string name)
        {
            if(name.StartsWith(_scenePrefix))
            {
                return true;
            }
            return false;
        }

        public static T GetSceneData<T>(string dataName, string dataPath, SceneDataType type) where T : ScriptableObject
        {
            string sceneName = null;
            if(string.IsNullOrEmpty(_scenePrefix))
            {
                sceneName = SUtils.GetCurrentScene().name;
            }
            else
            {
                // If no loaded scene matches the prefix, reading Value on the null result throws
                // InvalidOperationException.
                sceneName = SUtils.GetCurrentSceneByCond(filter_by_prefix).Value.name;
            }

            switch (type)
            {
                case SceneDataType.GameAssets:
                    {
                        // For example, "scene_data/" + "Level1" + "/" + "Enemies" gives
                        // "scene_data/Level1/Enemies". dataPath must end with a slash because none
                        // is inserted before the scene name.
                        string path = dataPath + sceneName + "/" + dataName;
                        AsyncOperationHandle<T> ah = SAssetsManager.Instance.LoadAsset<T>(path);
                        T sd = ah.WaitForCompletion();
                        if (sd == null)
                        {
                            SLog.Error("SceneDataLoader", "load assetBundle data fail : " + path);
                        }
                        // A failed load is logged and returns null to the caller.
                        return sd;
                    }
                case SceneDataType.Resources:
                    {
                        string path = dataPath + sceneName + "/" + dataName;
                        T sd = Resources.Load<T>(path);
                        if (sd == null) 
                        {
                            SLog.Error("SceneDataLoader", "load resources data fail : " + path);
                        }
                        return sd;
                    }
                default:
                    return null;
            }
            
        }
    }
}

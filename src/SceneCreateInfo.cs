/*
 * Holds a scene id and string key-value data on a component, exposed through a static Instance
 * that the most recent Awake sets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    public class SceneCreateInfo : MonoBehaviour
    {
        public const string SceneCreateInfoName = "SF_SceneCreateInfo";

        public Dictionary<string, string> _stringInfos = new Dictionary<string, string>();
        public string _sceneId;

        public static SceneCreateInfo Instance;
        void Awake()
        {
            Instance = this;
        }
    }
}

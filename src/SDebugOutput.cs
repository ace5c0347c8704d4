/*
 * Shows live debug text on a UI Text. Callers register string-returning delegates under tags, and
 * every frame Update calls each enabled one and joins the results with line breaks. One instance
 * is tracked in a static field, which Awake sets, OnDestroy clears and Instance can fill on
 * demand. A list keeps registration order for drawing, while a tag-to-index dictionary lets tags
 * be enabled or removed, so the two must stay in step. The static registration methods only act
 * once an instance exists, and calls made before that are dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SYDENOR
{
    [RequireComponent(typeof(Text))]
    public class SDebugOutput : MonoBehaviour
    {
        public class SDebugSourceStruct
        {
            public DebugSource _source;
            public string _tag;
            public bool _enable;
        }

        /// <summary>
        /// Shared by all instances; when false, Update blanks the text instead of building it.
        /// </summary>
        private static bool _enableDebugOutput = true;
        static private SDebugOutput _instance;
        public Text _text;
        List<SDebugSourceStruct> _debugSources = new List<SDebugSourceStruct>();
        Dictionary<string, int> _tagMap = new Dictionary<string, int>();

        /// <summary>
        /// First looks for a root object named SDebugOutput and activates it, and otherwise
        /// instantiates the Prefab/SDebugOutput resource. Either way the result is cached until
        /// OnDestroy clears it.
        /// </summary>
        public static SDebugOutput Instance
        {
            get
            {
                if ( _instance == null )
                {
                    var gameObject = SUtils.FindInSceneRootNode("SDebugOutput");
                    if ( gameObject != null )
                    {
                        SLog.Print("搜索到DebugConsole");

                        gameObject.SetActive(true);
                        _instance = gameObject.GetComponent<SDebugOutput>();
                    }
                    else
                    {
                        SLog.Print("SDebugOutput");
                        var availableInstance = SUtils.InstantiateResourcePrefab("Prefab/SDebugOutput", null, true);
                        _instance = availableInstance.GetComponent<SDebugOutput>();
                    }
                }

                return _instance;
            }
        }

        public static void SetDebugOutputActive(bool active)
        {
            Instance.gameObject.SetActive(active);
        }

        public static void SetDebugOutputFlag(bool enable)
        {
            _enableDebugOutput = enable;
        }

        void Awake()
        {
            _instance = this;
        }

        void OnDestroy()
        {
            _instance = null;
        }

        void Update()
        {
            if ( !_enableDebugOutput )
            {
                _text.text = "";
                return;
            }

            var sb = new System.Text.StringBuilder();
            // Enabled sources are joined with a newline between them, and disabled ones leave no
            // blank line. Example: sources A (off), B and C give "B\nC".
            int last = _debugSources.Count - 1;
            for ( int i = 0; i <= last; i++ )
            {
                if ( !_debugSources[i]._enable )
                {
                    continue;
                }

                if ( sb.Length > 0 )
                {
                    sb.Append('\n');
                }

                sb.Append(_debugSources[i]._source());
            }

            _text.text = sb.ToString();
        }

        public static void SetDebugSourceEnable(GameObject obj, bool enable)
        {
            SetDebugSourceEnable(obj.name, enable);
        }

        public static void SetDebugSourceEnable(string tag, bool enable)
        {
            // Reads _instance rather than Instance, so it never creates the console. An unknown
            // tag is ignored.
            if ( _instance != null )
            {
                if ( !_instance._tagMap.ContainsKey(tag) )
                {
                    return;
                }

                int value = _instance._tagMap[tag];
                _instance._debugSources[value]._enable = enable;
            }
        }

        public static void AddDebugSource(GameObject obj, DebugSource source)
        {
            AddDebugSource(obj.name, source);
        }

        public static void AddDebugSource(string tag, DebugSource source)
        {
            AddDebugSource(tag, source, true);
        }

        public static void AddDebugSource(string tag, DebugSource source, bool enable)
        {
            if ( _instance != null )
            {
                // A tag that is already registered keeps its first delegate, and the new one is
                // ignored.
                if ( _instance._tagMap.ContainsKey(tag) )
                {
                    return;
                }

                // The new entry's index is the list length before the add, which keeps each
                // dictionary value equal to that entry's list position.
                int index = _instance._debugSources.Count;
                SDebugSourceStruct temp = new SDebugSourceStruct();
                temp._source = source;
                temp._tag = tag;
                temp._enable = enable;

                _instance._debugSources.Add(temp);
                _instance._tagMap.Add(tag, index);
            }
        }

        public static void RemoveDebugSource(string tag)
        {
            if ( _instance != null )
            {
                if ( !_instance._tagMap.ContainsKey(tag) )
                {
                    return;
                }

                int index = _instance._tagMap[tag];
                _instance._debugSources.RemoveAt(index);
                _instance._tagMap.Remove(tag);

                // Removing from the list shifts every later entry down by one, so each index above
                // the removed one is decremented. Example: a=0, b=1, c=2; removing b leaves a=0,
                // c=1. The keys are copied first because the dictionary cannot be changed while it
                // is being enumerated.
                var keys = new List<string>(_instance._tagMap.Keys);
                foreach ( var key in keys )
                {
                    if ( _instance._tagMap[key] > index )
                    {
                        _instance._tagMap[key]--;
                    }
                }
            }
        }

        public delegate string DebugSource();
    }

}

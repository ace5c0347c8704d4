/*
 * Singleton front for four BaseUI layers (root, top, dialog and HUD), with each Push, Pop and Find
 * call forwarding to the matching layer. createUI loads a prefab by path and instantiates it under
 * a parent. Instances marked _single are cached by that path so later requests reuse them, and
 * destroyUI drops a cache entry. Each frame a registered button handler is polled and its int
 * result is sent to the root, top and HUD layers. It also keeps a list of registered UIBlock
 * components and tests screen points against them.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
namespace SYDENOR
{
    public class SGameUI : SSingleton<SGameUI>
    {
        private const bool DEBUG_BLOCK = false;
        private const string TAG = "SGameUI";
        public string UIRootPath = "ui+"; 

        public delegate int ButtonInputHandler();

        [Header("Transform")]
        [SerializeField]
        BaseUI _root = null;//Canvas下的第一层只有一个节点
        [SerializeField]
        BaseUI _topRoot = null;
        [SerializeField]
        BaseUI _dialogUI;
        [SerializeField]
        BaseUI _hudUI;

        public BaseUI DialogUI { get { return _dialogUI; } }
        public BaseUI HudUI { get { return _hudUI; } }

        protected override void SingletonDestroy()
        {
        }
        public  Dictionary<string, BaseUI> _gameUICaches = new Dictionary<string, BaseUI>();
        ButtonInputHandler _buttonHandler = null;



        public BaseUI GetUI(string uiid)
        {
            // Only UIs flagged _single are cached, so any other uiid makes the indexer throw
            // KeyNotFoundException.
            return _gameUICaches[uiid];
        }

        /// <summary>
        /// The layer fields are set in the Inspector and must be assigned before these forwarding
        /// calls are used.
        /// </summary>
        public BaseUI PushTop(string prefabName)
        {
            return _topRoot.Push(prefabName);
        }
        public void PopTop(string uiid)
        {
            _topRoot.Pop(uiid);
        }

        public BaseUI FindTopUI(string uiid)
        {
            return _topRoot.FindUI(uiid);
        }

        public BaseUI Push(string prefabName)
        {
            return _root.Push(prefabName);
        }
        public void Pop(string uiid)
        {
            _root.Pop(uiid);
        }
       

        public BaseUI FindUI(string uiid)
        {
            return _root.FindUI(uiid);
        }

        public BaseUI PushDialog(string prefabName)
        {
            return _dialogUI.Push(prefabName);
        }

        public void PopDialog(string uiId)
        {
            _dialogUI.Pop(uiId);
        }


        public BaseUI FindDialogUI(string uiId)
        {
            return _dialogUI.FindUI(uiId);
        }

        public BaseUI PushHUD(string prefabName)
        {
            return HudUI.Push(prefabName);
        }
        public void PopHUD(string uiid)
        {
            HudUI.Pop(uiid);
        }

        //使用ui的路径作为key
        internal BaseUI createUI(Transform parent, string path)
        {
            return GetUIByKey(parent, path);
        }

        BaseUI GetUIByKey(Transform parent, string key)
        {
            BaseUI ui = null;
            // A cache hit returns the existing instance without reparenting it, so the parent
            // argument only matters on first creation.
            if (_gameUICaches.TryGetValue(key, out ui))
            {
                return ui;
            }

            // The key is a path without extension: key Bag loads Bag.prefab.
            string url = key + ".prefab";
            GameObject gameObject = SAssetsManager.Instance.LoadAsset<GameObject>(url).WaitForCompletion();
            ui = gameObject.GetComponent<BaseUI>();
            // A missing BaseUI on the loaded prefab is only logged; the check on the instance
            // below is the one that returns null.
            if (ui == null || ui.ToString() == "null")
            {
                SLog.Error("Error", "预制体上没有BaseUI组件,路径:" + key);
            }
            GameObject newgo = GameObject.Instantiate(gameObject);
            BaseUI newui = newgo.GetComponent<BaseUI>();
            if (newui == null)
            {
                SLog.Error(TAG, "not found : BaseUI");
                return null;
            }
            // Non-single UIs get a fresh instance on every call. Single ones are named after their
            // key and cached, and the cache hit above keeps Add from meeting a duplicate key.
            if (newui._single)
            {
                newui.name = key;
                _gameUICaches.Add(key, newui);
            }
            // worldPositionStays false keeps the prefab's local position, rotation and scale
            // relative to the new parent.
            newgo.transform.SetParent(parent, false);
            return newui;
        }

        internal void destroyUI(string uiid)
        {
           
            // uiid must be a cached key; the indexer throws for any other.
            if (_gameUICaches[uiid] != null)
            {
                _gameUICaches.Remove(uiid);
            }

            SLog.Print(GetCacheInfo());
        }

        String GetCacheInfo()
        {
            StringBuilder strb = new StringBuilder();
            foreach (var cache in _gameUICaches)
            {
                // The bool cast uses Unity's object truth test, so a destroyed UI still in the
                // cache prints False.
                strb.Append("k = ")
                    .Append(cache.Key)
                    .Append(" v = ")
                    .Append((bool) cache.Value)
                    .Append(", ");
            }

            return strb.ToString();
        }
        public void SetButtonInputHandler(ButtonInputHandler handler)
        {
            _buttonHandler = handler;
        }
        void Update()
        {
            if (_buttonHandler != null)
            {
                // The handler's int is published every frame, whatever its value, for as long as a
                // handler is set.
                publish_input_event(_buttonHandler());
            }
        }

        void publish_input_event(int ev)
        {
            // The dialog layer is not sent input; root, top and HUD receive it in that order.
            _root.HandleInput(ev, true);
            _topRoot.HandleInput(ev, true);
            _hudUI.HandleInput(ev, true);
        }

        #region Blocks
        /// <summary>
        /// Kept in registration order, so the newest block sits at the end.
        /// </summary>
        private List<UIBlock> _blockStack = new List<UIBlock>();

        public void AddBlock(UIBlock block)
        {
            _blockStack.Add(block);
        }
        public void RemoveBlock(UIBlock block)
        {
            _blockStack.Remove(block);
        }

        public bool RaycastBlocks(Vector3 touchPos)
        {
            // The z component of the touch position is dropped.
            Vector2 screenPoint = new Vector2(touchPos.x, touchPos.y);

            bool raycast = false;
            // Scans newest first and stops at the first block containing the point; only the true
            // or false result leaves the method.
            for (int i = _blockStack.Count - 1; i >= 0; i--)
            {
                var block = _blockStack[i];
                if (block.Raycast(screenPoint))
                {
                    raycast = true;
                    break;
                }
            }

            return raycast;
        }
        #endregion
    }
}

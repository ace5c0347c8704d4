/*
 * Keeps UI nodes in a stack-like tree. Push and PushAt attach a UI as a child of the current node,
 * take activity from the parent and give it to the child. Pop, PopSelf and DestroySelf undo this:
 * they hide descendants depth first and give activity back to the parent once its last child is
 * gone. A node counts as shown exactly when it has a parent, so the root is never "shown" and
 * input routing must start at it with isRoot. Each node also keeps a list of data handlers fed by
 * SendData, and one input callback fed by HandleInput as events travel down the shown tree.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SYDENOR
{
    public class BaseUI : MonoBehaviour
    {
        const string TAG = "BaseUI";

        [UnityEngine.SerializeField]
        string _uiId;

        bool        _uiActive = false; //ui是否可用
        BaseUI      _parent = null;
        /// <summary>
        /// Created lazily on the first push, so null and empty both mean "no children"; childrenLen
        /// and _findUI treat them the same.
        /// </summary>
        List<BaseUI>       _children; // 若此children不为空，表示是UIGroup

        public string UIId
        {
            get
            {
                // With no serialized id, the GameObject's name passed through
                // SUtils.RemoveCloneString serves as the id that Pop and FindUI match on.
                if (string.IsNullOrEmpty(_uiId))
                {
                    return SUtils.RemoveCloneString(gameObject.name);
                }

                return _uiId;
            }
        }
        public bool IsUIActive      { get { return _uiActive; } }
        public bool IsShow          { get { return _parent != null; } }
        /// <summary>
        /// Returns a copy, so callers can iterate it while pops change the real list; null if no
        /// child was ever pushed.
        /// </summary>
        public List<BaseUI> Children     { get { if (_children == null) return null; return new List<BaseUI>(_children); } }

        /// <summary>
        /// Only when set does DestroySelf remove this UI from SGameUI's cache.
        /// </summary>
        public bool _single = true;

        public bool ShowOnAwake = true;

        private void removeChild(BaseUI target)
        {
            // Scans from the end and removes only the first match it meets.
            for (int i = childrenLen() - 1; i >= 0; i--)
            {
                if (_children[i] == target)
                {
                    _children.RemoveAt(i);
                    return;
                }
            }
        }

        private void createChildren()
        {
            if (_children == null)
            {
                _children = new List<BaseUI>();
            }
        }

        private int childrenLen()
        {
            if (_children == null) return 0;
            return _children.Count;
        }

        private BaseUI _findUI(string uiid)
        {
            if (_children != null)
            {
                for (int i = 0; i < _children.Count; i++)
                {
                    if (_children[i].UIId == uiid)
                    {
                        return _children[i];
                    }
                }
            }

            return null;
        }

        BaseUI findChild(string childName)
        {
            var child = transform.Find(childName);
            return child == null ? null : child.GetComponent<BaseUI>();
        }

        internal void SetUIActive(bool value)
        {
            // OnActive/OnLost fire only on an actual change; repeating the current value is
            // silent.
            if (_uiActive != value)
            {
                if (value)
                {
                    OnActive();
                }
                else
                {
                    OnLost();
                }
            }

            _uiActive = value;
        }

        public BaseUI Push(string prefabName, params object[] args)
        {
            // SGameUI creates the UI under this transform; it is then pushed at local position
            // zero.
            var curr = SGameUI.Instance.createUI(transform, prefabName);
            return PushAt(curr, new Vector3(), args: args);
        }

        public BaseUI PushAt(BaseUI curr, Vector3 pos, params object[] args)
        {
            // An already parented UI is returned untouched, so pushing it twice neither duplicates
            // the child entry nor reruns OnShow.
            if (curr.IsShow)
                return curr;

            // Only the top of a stack stays active: the parent loses it, the pushed UI gets it.
            SetUIActive(false);
            curr.SetUIActive(true);
            curr._parent = this;
            curr.transform.localPosition = pos;
            curr.OnShow(args);

            // The first push is where the children list is created.
            createChildren();
            _children.Add(curr);

            return curr;
        }

        public void PopByPath(string path = null)
        {
            if (string.IsNullOrEmpty(path))
            {
                Pop();
                return;
            }
            // The prefab is loaded only to read its UIId; the popped UI is the existing child with
            // that id, not the asset.
            var node = Resources.Load<GameObject>(path);
            var ui = node.GetComponent<BaseUI>();
            Pop(ui.UIId);
        }

        public void Pop(string uiid = null) //关闭自己(为空时)或者child
        {
            // Closing "self" means closing every child depth first (each child first pops its own
            // children), then making this node active again.
            if (string.IsNullOrEmpty(uiid))  // 关闭自己
            {
                if (_children != null)
                {
                    for (int i = 0; i < _children.Count; i++)
                    {
                        var ui = _children[i];
                        ui.Pop(null);
                        ui.SetUIActive(false);
                        ui.OnHide();
                        ui._parent = null;
                    }

                    _children.Clear();
                }

                SetUIActive(true);
                return;
            }

            // Only direct children are searched; an id deeper in the tree is not found here.
            var child = _findUI(uiid);

            if (child != null)
            {
                // Trace for parent P, child C, grandchild G: G gets OnLost and OnHide, then C is
                // reactivated (OnActive) by its own empty pop, and next gets OnLost and OnHide; P,
                // now childless, gets OnActive.
                child.Pop(null);

                child.SetUIActive(false);
                child.OnHide();

                var p = child._parent;
                if (p != null)
                {
                    p._children.Remove(child);
                    child._parent = null;
                }
            }

            // The parent regains activity only when no children remain; popping one of two
            // children leaves it inactive, while an unknown id on a childless node still
            // reactivates it.
            if (_children == null || _children.Count == 0)
            {
                SetUIActive(true);
            }
        }

        public void PopSelf()
        {
            if (_parent != null)
            {
                // The parent pops by id, so if a sibling shares this UIId, the first matching
                // sibling is the one popped.
                _parent.Pop(UIId);
            }
        }

        public void PushChild(string childName)
        {
            // Only a direct transform child with this name that carries a BaseUI is pushed, in
            // place at its current local position; otherwise nothing happens.
            var child = findChild(childName);
            if (child != null)
            {
                PushAt(child, child.transform.localPosition);
            }
        }
        public void PopChild(string childName = null)
        {
            if (string.IsNullOrEmpty(childName))
            {
                Pop();
                return;
            }
            var child = findChild(childName);
            if (child != null)
            {
                Pop(child.UIId);
            }
        }

        /// <summary>
        /// Destroys children, last first since each one detaches itself, before detaching from the
        /// parent and hiding; the GameObject is destroyed at the end of the frame. Only a _single
        /// UI is in the cache, under its path, which is also its name.
        /// </summary>
        public void DestroySelf()
        {
            if (_single)
                SGameUI.Instance.destroyUI(name);
            if (_children != null)
            {
                for (int i = _children.Count - 1; i >= 0; i--)
                {
                    _children[i].DestroySelf();
                }
                _children.Clear();
            }
            if (_parent != null)
                _parent.removeChild(this);
            OnHide();
            GameObject.Destroy(gameObject);
        }

        /// <summary>
        /// Checks direct children first, then recurses into each child in order, returning the
        /// first hit or null.
        /// </summary>
        public BaseUI FindUI(string uiid)
        {
            BaseUI result = _findUI(uiid);

            if (result == null)
            {
                for (int i = 0; i < childrenLen(); i++)
                {
                    result = _children[i].FindUI(uiid);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return result;
        }

        // ui被显示时的回调，子类需要重写
        public virtual void OnShow(object[] args)
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Called after SetUIActive(false) by Pop and DestroySelf; overrides that skip the base
        /// call leave the GameObject active.
        /// </summary>
        public virtual void OnHide()
        {
            gameObject.SetActive(false);
        }

        public virtual void OnFlush(object[] args)
        {

        }

        public virtual void OnActive()
        {

        }
        public virtual void OnLost()
        {

        }

        public void OnDestroy()
        {
            // Unity calls this when the GameObject is destroyed; all data handlers are dropped.
            ClearReciveDataHandler();
        }

        #region view data
        public delegate void OnReciveData(object[] args);
        /// <summary>
        /// Allocated on first add, with capacity 2, through _reciveDataHandlers; the count,
        /// dispatch and clear paths read this field directly so they never allocate.
        /// </summary>
        List<OnReciveData> __reciveDataHandlers = null;
        List<OnReciveData> _reciveDataHandlers
        {
            get
            {
                if (__reciveDataHandlers == null)
                    __reciveDataHandlers = new List<OnReciveData>(2);

                return __reciveDataHandlers;
            }
        }

        int reciveDataHandlersCount
        {
            get
            {
                if (__reciveDataHandlers != null)
                    return __reciveDataHandlers.Count;

                return 0;
            }
        }

        public void SendData(params object[] args)
        {
            // Handlers run in the order they were added; the count is reread each pass, so a
            // handler added during dispatch also runs in the same call.
            for (int i = 0; i < reciveDataHandlersCount; i++)
            {
                __reciveDataHandlers[i](args);
            }
        }

        public void AddReciveDataHandler(OnReciveData dataHandler)
        {
            _reciveDataHandlers.Add(dataHandler);
        }

        public void RemoveReciveDataHandler(OnReciveData dataHandler)
        {
            // List.Remove drops only the first occurrence of a delegate added more than once.
            _reciveDataHandlers.Remove(dataHandler);
        }

        public void ClearReciveDataHandler()
        {
            if (__reciveDataHandlers == null)
                return;
            __reciveDataHandlers.Clear();
        }
        #endregion

        #region 输入管理
        public delegate void OnInputHandle(int inputEV);

        OnInputHandle _inputHandle;
        /// <summary>
        /// Snapshot of the children for HandleInput, so handlers that push or pop children don't
        /// alter the loop in progress.
        /// </summary>
        List<BaseUI>  _tempChildren = new List<BaseUI>();


        public void AddInputHandle(OnInputHandle handle)
        {
            // Replaces any earlier handler; each node holds at most one.
            _inputHandle = handle;
        }

        public void RemoveInputHandle(OnInputHandle handle = null)
        {
            // Clears the handler whatever argument is passed.
            _inputHandle = null;
        }

        public void HandleInput(int ev, bool isRoot = false, int tempIndex = -1)
        {
            // Unparented nodes ignore input unless called as root; children are called without
            // isRoot, so only shown ones receive it, after this node's own handler.
            if (!IsShow && !isRoot) return;

            if (_inputHandle != null)
            {
                _inputHandle(ev);
            }

            var total = (_children == null) ? 0 : _children.Count;

            _tempChildren.Clear();
            for (int i = 0; i < total; i++)
            {
                if (_children != null)
                    _tempChildren.Add(_children[i]);
            }

            foreach (var child in _tempChildren)
            {
                child.HandleInput(ev);
            }
        }
        #endregion
    }
}

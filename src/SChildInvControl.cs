/*
 * A base component for child controls. AddToParent attaches it under a transform, renames it and
 * runs OnControlStart. Update then runs OnControlUpdate every frame while a parent is set.
 * RemoveFromParent runs OnControlStop and destroys the object. Subclasses override the three
 * hooks.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SChildInvControl : MonoBehaviour
    {
        protected Transform _parent;
        public virtual void OnControlStart()
        {

        }
        public virtual void OnControlUpdate()
        {

        }
        public virtual void OnControlStop()
        {

        }

        /// <summary>
        /// OnControlStop runs while _parent is still set, so an override can read it. Destroy takes
        /// effect later in the frame.
        /// </summary>
        public void RemoveFromParent()
        {
            if (_parent != null)
            {
                OnControlStop();
                _parent = null;
                GameObject.Destroy(gameObject);
            }
        }

        public void AddToParent(Transform argParent,string name)
        {
            _parent = argParent;
            // SetParent with the default keeps the world position, not the local one.
            this.transform.SetParent(_parent);
            this.name = name;
            OnControlStart();
        }

        private void Update()
        {
            if(_parent != null)
            {
                OnControlUpdate();
            }
            else
            {
                // With _parent null, RemoveFromParent's own check makes it do nothing, so an
                // unattached component just sits idle.
                RemoveFromParent();
            }
        }
    }
}

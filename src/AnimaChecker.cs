/*
 * On Awake, plays the named state on the first Animator found on this object or its children, but
 * only when play-on-awake is on and a name is set.
 */
using UnityEngine;

namespace SYDENOR
{
    public class AnimaChecker : MonoBehaviour
    {
        public bool _playOnAwake = true;
        public string _playAnimName = "";
        public AnimaGroup _animaGroup;
        private void Awake()
        {
            if( _playOnAwake && !string.IsNullOrEmpty( _playAnimName ) )
            {
                var a = GetComponentInChildren<Animator>();
                if( a != null )
                {
                    a.Play( _playAnimName );
                }
            }
        }
    }
}

/*
 * Stores a list of animation entries as an asset and answers whether a state name is among them.
 * CheckAnimationExists builds a name set on first use, taking each entry's state name or, when
 * that is empty, the clip object's name. It then looks names up in that set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    [CreateAssetMenu( menuName = "Tools/AnimaGroup" )]
    public class AnimaGroup : ScriptableObject
    {
        [Serializable]
        public class AnimationCell
        {
            public string _stateName;
            public GameObject _animaClip;
            public AnimationClip _srcAnimaClip;
            public bool _inv;
            public bool _selected;
            public int _layer;
            /// <summary>
            /// Caches the fallback: an empty state name is overwritten with the clip object's name,
            /// so later calls return that name even if the clip changes. _animaClip must be set
            /// whenever the state name is empty.
            /// </summary>
            public string GetStateName()
            {
                if( string.IsNullOrEmpty( _stateName ) )
                {
                    _stateName = _animaClip.name;
                }
                return _stateName;
            }
        }

        const string TAG = nameof( AnimaGroup );
        public List<AnimationCell> _animations = new List<AnimationCell>();
        /// <summary>
        /// Lookup set, null until init_animation_names first runs.
        /// </summary>
        HashSet<string> _animSet;
        /// <summary>
        /// Built once from each cell's GetStateName, so an empty state name is taken from the clip;
        /// later list edits are not seen.
        /// </summary>
        public void init_animation_names()
        {
            if( _animSet == null )
            {
                _animSet = new HashSet<string>();
                for( int i = 0; i < _animations.Count; i++ )
                {
                    AnimationCell cell = _animations[i];
                    _animSet.Add( cell.GetStateName() );
                }
            }
        }

        public bool CheckAnimationExists( string anim )
        {
            init_animation_names();
            return _animSet.Contains( anim );
        }

    }
}

/*
 * Resolves an animation id to a name that exists in an AnimaGroup by building role-prefixed names
 * and trying each fallback role in order. The first name the group reports as existing is
 * returned; otherwise an error naming the last attempt is logged and null is returned.
 */
namespace SYDENOR
{
    using System.Text;
    using UnityEngine;

    [CreateAssetMenu( menuName = "Tools/AnimNameGen" )]
    public class AnimNameGen : ScriptableObject
    {
        /// <summary>
        /// State substituted when the requested state has no animation for a role.
        /// </summary>
        [SerializeField] string _defaultState = "normal";
        [SerializeField] string[] _fallbackRole;
        [SerializeField] AnimaGroup _animGroup;

        /// <summary>
        /// One builder shared by both overloads; each call clears it and returns a fresh string, so
        /// earlier results are not affected.
        /// </summary>
        private static StringBuilder sb = new StringBuilder();

        /// <summary>
        /// Tries role_animationId for each role in turn; with an empty role list nothing is tried
        /// and the logged name is empty.
        /// </summary>
        public string GetAnimtionName( string animationId )
        {
            string name = null;
            for (int i = 0; i < _fallbackRole.Length; i++)
            {
                string role = _fallbackRole[i];
                name = get_anim_string( role, animationId );
                if ( _animGroup.CheckAnimationExists( name ) )
                {
                    return name;
                }
            }
            SLog.Error( "AnimNameGen" , "没有找到动画名称 : " + name );

            return null;
        }

        /// <summary>
        /// For each role it tries the requested state and then _defaultState before moving to the
        /// next role. Example: roles [a, b], st run and id idle try a_run_idle, a_normal_idle,
        /// b_run_idle, b_normal_idle.
        /// </summary>
        public string GetAnimtionName( string st , string animationId )
        {
            string name = null;
            for ( int i = 0; i < _fallbackRole.Length; i++ )
            {
                string role = _fallbackRole[ i ];
                name = get_anim_string( role , st , animationId );
                if ( _animGroup.CheckAnimationExists( name ) )
                {
                    return name;
                }
                if ( st != _defaultState )
                {
                    name = get_anim_string( role , _defaultState , animationId );
                    if ( _animGroup.CheckAnimationExists( name ) )
                    {
                        return name;
                    }
                }
            }
            SLog.Error( "AnimNameGen" , "没有找到动画名称 : [" + name + "]" );

            return null;
        }

        private static string get_anim_string( string role , string st , string animationId )
        {
            sb.Clear();
            sb.Append( role ).Append( '_' ).Append( st ).Append( '_' ).Append( animationId );
            return sb.ToString();
        }

        private static string get_anim_string( string role , string animationId )
        {
            sb.Clear();
            sb.Append( role ).Append( '_' ).Append( animationId );
            return sb.ToString();
        }
    }
}

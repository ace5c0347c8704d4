/*
 * Static helpers for AI targeting: layer masks built from configurable layer names, sphere-overlap
 * searches with an optional line-of-sight raycast, and nearest, farthest or most-in-front picks
 * from candidate lists. FindTargetCondition and its wrappers fill the shared _temp list, and
 * GetResults hands that list back, so a caller searches, reads GetResults and can then pass it to
 * a GetClosest variant. All methods share static scratch buffers (_temp, _tempV3, _tempCollider,
 * _tempRaycast, _tempPos), so each call overwrites what an earlier one left. Layer names must be
 * changed through InitByAIConf, or followed by FlushLayerMasks, for the masks to match them.
 */
namespace SYDENOR
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class AIHelper
    {
        /// <summary>
        /// Layer names from which the masks below are built; assigning a new name alone leaves the
        /// masks unchanged.
        /// </summary>
        public static string LayerEnemy = "Enemy";
        public static string LayerPlayer = "Player";
        public static string LayerSearchTarget = "SearchTarget";
        public static string LayerInteraction = "Interact";

        /// <summary>
        /// Computed once, when the class is first used, from the default names above; InitByAIConf
        /// and FlushLayerMasks recompute them.
        /// </summary>
        public static int PLAYER_LAYER_MASK = LayerMask.GetMask(LayerPlayer);
        public static int ENEMY_LAYER_MASK = LayerMask.GetMask(LayerEnemy);
        public static int SEARCH_TARGET_LAYER_MASK = LayerMask.GetMask(LayerSearchTarget);
        public static int INTERACTION_LAYER_MASK = LayerMask.GetMask(LayerInteraction);

        /// <summary>
        /// Shared result list that FindTargetCondition fills and GetResults returns; the same
        /// instance is reused and cleared on each search, so a caller holding it sees it change.
        /// </summary>
        private static List<Transform> _temp = new List<Transform>();
        private static List<Vector3> _tempV3 = new List<Vector3>();
        /// <summary>
        /// Fixed 48-slot buffers for the non-allocating physics queries; an overlap or raycast
        /// reports at most 48 results, and any beyond that are not seen.
        /// </summary>
        public static Collider[] _tempCollider = new Collider[48];
        public static RaycastHit[] _tempRaycast = new RaycastHit[48];

        /// <summary>
        /// Copies the four layer names from conf and rebuilds every mask, so searches after this
        /// call use the configured layers.
        /// </summary>
        public static void InitByAIConf( AIConf conf )
        {
            LayerEnemy = conf.LayerEnemy;
            LayerPlayer = conf.LayerPlayer;
            LayerSearchTarget = conf.LayerSearchTarget;
            LayerInteraction = conf.LayerInteraction;
            FlushLayerMasks();
        }

        /// <summary>
        /// Must run after any Layer* name changes, because the masks are plain ints and do not
        /// follow the names.
        /// </summary>
        public static void FlushLayerMasks()
        {
            PLAYER_LAYER_MASK = LayerMask.GetMask( LayerPlayer );
            ENEMY_LAYER_MASK = LayerMask.GetMask( LayerEnemy );
            SEARCH_TARGET_LAYER_MASK = LayerMask.GetMask( LayerSearchTarget );
            INTERACTION_LAYER_MASK = LayerMask.GetMask( LayerInteraction );
        }

        /// <summary>
        /// Returns the shared list itself, not a copy, holding the hits of the most recent
        /// FindTargetCondition call.
        /// </summary>
        public static List<Transform> GetResults()
        {
            return _temp;
        }

        /// <summary>
        /// Linear scan that keeps the entry with the smallest SUtils.GetDistance2_XZ value from
        /// user; the strict test keeps the earlier entry on a tie, and an empty list returns null.
        /// </summary>
        public static Transform GetClosest( Transform user , List<Transform> list )
        {
            float dis = float.MaxValue;
            Transform target = null;
            for ( int i = 0; i < list.Count; ++i )
            {
                Transform t = list[ i ];
                float d = SUtils.GetDistance2_XZ( user , t );
                if ( d < dis )
                {
                    dis = d;
                    target = t;
                }
            }
            return target;
        }

        /// <summary>
        /// Same scan as the Transform overload, measured from a fixed position instead of a
        /// transform.
        /// </summary>
        public static Transform GetClosest( Vector3 userPos , List<Transform> list )
        {
            float dis = float.MaxValue;
            Transform target = null;
            for ( int i = 0; i < list.Count; ++i )
            {
                Transform t = list[ i ];
                float d = SUtils.GetDistance2_XZ( userPos , t.position );
                if ( d < dis )
                {
                    dis = d;
                    target = t;
                }
            }
            return target;
        }

        /// <summary>
        /// Mirror of GetClosest: it starts from float.MinValue and keeps the largest
        /// GetDistance2_XZ value, so any non-empty list yields an entry and an empty one yields
        /// null.
        /// </summary>
        public static Transform GetFarthest( Transform user , List<Transform> list )
        {
            float dis = float.MinValue;
            Transform target = null;
            for ( int i = 0; i < list.Count; ++i )
            {
                Transform t = list[ i ];
                float d = SUtils.GetDistance2_XZ( user , t );
                if ( d > dis )
                {
                    dis = d;
                    target = t;
                }
            }
            return target;
        }

        /// <summary>
        /// Ranks with SUtils.GetDistance_XZ rather than GetDistance2_XZ and reports the winning
        /// value through minDis; an empty list gives null with minDis left at float.MaxValue, so
        /// check the return before using the distance.
        /// </summary>
        public static Transform GetClosest( Transform user , List<Transform> list , out float minDis )
        {
            float dis = float.MaxValue;
            Transform target = null;
            for ( int i = 0; i < list.Count; ++i )
            {
                Transform t = list[ i ];
                float d = SUtils.GetDistance_XZ( user , t );
                if ( d < dis )
                {
                    dis = d;
                    target = t;
                }
            }
            minDis = dis;
            return target;
        }

        /// <summary>
        /// Position-based twin of the overload above, with the same float.MaxValue result for an
        /// empty list.
        /// </summary>
        public static Transform GetClosest( Vector3 userPos , List<Transform> list , out float minDis )
        {
            float dis = float.MaxValue;
            Transform target = null;
            for ( int i = 0; i < list.Count; ++i )
            {
                Transform t = list[ i ];
                float d = SUtils.GetDistance_XZ( userPos , t.position );
                if ( d < dis )
                {
                    dis = d;
                    target = t;
                }
            }
            minDis = dis;
            return target;
        }

        /// <summary>
        /// Player search with no extra filter; the matches land in GetResults.
        /// </summary>
        public static bool FindPlayer( GameObject user , float radius , bool rayCast = false , int rayCastLayer = 0 )
        {
            return FindPlayerCondition( user , radius , null , rayCast , rayCastLayer );
        }

        public static bool FindPlayerCondition( GameObject user , float radius , Func<Collider,bool> cond , bool rayCast = false , int rayCastLayer = 0 )
        {
            return FindTargetCondition( user , radius , cond , PLAYER_LAYER_MASK , rayCast , rayCastLayer );
        }

        /// <summary>
        /// Enemy search over ENEMY_LAYER_MASK with no extra filter.
        /// </summary>
        public static bool FindEnemy( GameObject user , float radius , bool rayCast = false , int rayCastLayer = 0 )
        {
            return FindEnemyCondition( user , radius , null , rayCast , rayCastLayer );
        }

        public static bool FindeRabbitOrRaven( GameObject user , float radius , Func<Collider, bool> cond , bool rayCast = false , int rayCastLayer = 0 )
        {
            return FindTargetCondition( user , radius , cond , rayCastLayer , false , 0 );
        }

        public static bool FindEnemyCondition( GameObject user , float radius , Func<Collider, bool> cond , bool rayCast = false , int rayCastLayer = 0 )
        {
            return FindTargetCondition( user , radius , cond , ENEMY_LAYER_MASK , rayCast , rayCastLayer );
        }

        /// <summary>
        /// Overlaps against the fixed mask 134219776 instead of one of the configured masks, so
        /// this search does not follow InitByAIConf.
        /// </summary>
        public static bool FindAllTargetCondition( GameObject user , float radius , Func<Collider, bool> cond , bool rayCast = false , int rayCastLayer = 0 )
        {
            return FindTargetCondition( user , radius , cond , 134219776 , rayCast , rayCastLayer );
        }

        /// <summary>
        /// Collects the transforms of colliders on targetLayer within radius of user. It drops user
        /// itself, any target whose line of sight is blocked when rayCast is set, and any collider
        /// that cond rejects, then returns whether at least one remained.
        /// </summary>
        public static bool FindTargetCondition( GameObject user , float radius , Func<Collider,bool> cond , int targetLayer , bool rayCast = false , int rayCastLayer = 0 )
        {
            // Cleared first so that a search finding nothing leaves GetResults empty rather than
            // holding stale hits.
            _temp.Clear();
            // Hits go into the shared 48-slot buffer; count is how many slots are valid for this
            // call.
            int count = Physics.OverlapSphereNonAlloc( user.transform.position , radius , _tempCollider , targetLayer );
            if ( count <= 0 ) 
            {
                return false;
            }

            for ( int i = 0; i < count; ++i )
            {
                Collider collider = _tempCollider[ i ];
                Transform t = collider.transform;

                // A collider on user's own GameObject would match its own layer, so it is skipped;
                // colliders on child objects have other transforms and are not skipped.
                if ( t == user.transform )
                {
                    continue;
                }

                if ( rayCast )
                {
                    Ray ray = new Ray()
                    {
                        origin = user.transform.position , 
                    };
                    // The ray runs from pivot to pivot for exactly the target's distance. Example:
                    // user at (0,0,0) and target at (3,0,4) give dis 5 and direction (0.6,0,0.8).
                    Vector3 d = t.position - ray.origin;
                    float dis = d.magnitude;
                    ray.direction = d / dis;
                    // Any hit on rayCastLayer blocks the target. When the mask is exactly 4096,
                    // hits tagged SeeThroughWall or InteractSeeThroughWall, or hits without a
                    // transform, are passed over, and only another hit blocks.
                    int n = Physics.RaycastNonAlloc( ray , _tempRaycast , dis , rayCastLayer );
                    if ( n > 0 )
                    {
                        if ( rayCastLayer != 4096 )
                        {
                            continue;
                        }
                        else
                        {
                            bool canSee = true;
                            for ( int l = 0;l < n;l++ )
                            {
                                if ( _tempRaycast[l].transform != null )
                                {
                                    if ( _tempRaycast[l].transform.tag!= "SeeThroughWall" && _tempRaycast[l].transform.tag != "InteractSeeThroughWall" ) 
                                    {
                                        canSee = false;
                                        break;
                                    }
                                }
                            }
                            if ( !canSee ) 
                            {
                                continue;
                            }
                        }
                    }
                }

                // cond runs last and only for colliders that passed the sight test; it receives
                // the collider, not its transform.
                if( cond == null  || cond.Invoke( collider ) )
                {
                    _temp.Add( t );
                }
            }

            if ( _temp.Count > 0 )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Measures from user.position with SUtils.GetDistance2 rather than the _XZ functions that
        /// GetClosest uses.
        /// </summary>
        public static Transform GetClosestTarget( Transform user , List<Transform> targets ) 
        {
            return GetClosestTarget( user.position , targets );
        }

        public static Transform GetClosestTarget( Vector3 pos , List<Transform> targets ) 
        {
            float dis = float.MaxValue;
            Transform target = null;
            for ( int i = 0; i < targets.Count; ++i )
            {
                Transform t = targets[ i ];
                float d = SUtils.GetDistance2( pos , t.position );
                if ( d < dis )
                {
                    dis = d;
                    target = t;
                }
            }
            return target;
        }

        /// <summary>
        /// Seeds the result with targets[0], so an empty list throws ArgumentOutOfRangeException;
        /// otherwise it returns the point with the smallest GetDistance2 from pos.
        /// </summary>
        public static Vector3 GetClosestTarget( Vector3 pos , List<Vector3> targets )
        {
            float dis = float.MaxValue;
            Vector3 target = targets[ 0 ];
            for ( int i = 0; i < targets.Count; ++i )
            {
                Vector3 t = targets[ i ];
                float d = SUtils.GetDistance2( pos , t );
                if ( d < dis )
                {
                    dis = d;
                    target = t;
                }
            }
            return target;
        }

        /// <summary>
        /// Returns the list index of the nearest target, or -1 for an empty list; on a tie the
        /// lower index is kept.
        /// </summary>
        public static int GetClosestTargetIndex( Transform user , List<Transform> targets )
        {
            float dis = float.MaxValue;
            int target = -1;
            for ( int i = 0; i < targets.Count; ++i )
            {
                Transform t = targets[ i ];
                float d = SUtils.GetDistance2( user , t );
                if ( d < dis )
                {
                    dis = d;
                    target = i;
                }
            }
            return target;
        }

        /// <summary>
        /// Picks the target most directly in front: the smallest angle between forward and the
        /// direction to the target.
        /// </summary>
        public static Transform GetDirectClosestTarget( Transform user , List<Transform> targets )
        {
            // Vector3.Angle gives unsigned degrees from 0 to 180, so targets 30 degrees to the
            // left and 30 degrees to the right rank equally, and the earlier one wins. Example:
            // targets 10 and 90 degrees off forward return the first.
            Vector3 forward = user.forward;
            float dot = float.MaxValue;
            Transform target = null;
            for ( int i = 0; i < targets.Count; ++i )
            {
                Transform t = targets[ i ];
                Vector3 dir = t.position - user.position;
                dir = dir.normalized;
                float angle = Vector3.Angle( forward , dir );
                if ( angle < dot )
                {
                    dot = angle;
                    target = t;
                }
            }
            return target;
        }

        /// <summary>
        /// Distance origin for sort_by_distance; it is static because the comparison delegate that
        /// List.Sort calls receives only the two hits.
        /// </summary>
        private static Vector3 _tempPos;
        /// <summary>
        /// Returns 0 for equal distances. The distance origin comes from the static _tempPos set
        /// by SortByDistance.
        /// </summary>
        public static int sort_by_distance( RaycastHit a , RaycastHit b )
        {
            float dis1 = SUtils.GetDistance2( _tempPos , a.point );
            float dis2 = SUtils.GetDistance2( _tempPos , b.point );
            // Example: hits 2 and 5 units from _tempPos compare as -1, so the nearer hit sorts
            // first.
            if ( dis1 > dis2 )
            {
                return 1;
            }
            if ( dis1 == dis2 )
            {
                return 0;
            }
            return -1;
        }

        public static void SortByDistance( Vector3 pos , List<RaycastHit> hits )
        {
            // The list is reordered in place, nearest point first.
            _tempPos = pos;
            hits.Sort( sort_by_distance );
        }

        /// <summary>
        /// Returns true when anything on rayCastLayer lies on the segment from start to end; unlike
        /// FindTargetCondition, no tags are exempt.
        /// </summary>
        public static bool CheckObstacle( Vector3 start , Vector3 end , int rayCastLayer )
        {
            Ray ray = new Ray();
            ray.origin = start;
            Vector3 d = end - start;
            float dis = d.magnitude;
            ray.direction = d / dis;
            return Physics.Raycast( ray , dis , rayCastLayer );
        }

        /// <summary>
        /// Returns the nearest point where the start-to-end segment hits rayCastLayer, or null when
        /// nothing is hit; every hit is scanned for the nearest instead of taking the first buffer
        /// entry.
        /// </summary>
        public static Vector3? CheckHitPoint( Vector3 start , Vector3 end , int rayCastLayer )
        {
            Ray ray = new Ray();
            ray.origin = start;
            Vector3 d = end - start;
            float dis = d.magnitude;
            ray.direction = d / dis;
            _tempV3.Clear();

            int count = Physics.RaycastNonAlloc( ray , _tempRaycast , dis , rayCastLayer );
            if ( count > 0 )
            {
                // Also empties the shared _temp list, so results from an earlier
                // FindTargetCondition are no longer in GetResults after this call.
                _temp.Clear();
                for ( int i = 0; i < count; ++i )
                {
                    _tempV3.Add( _tempRaycast[ i ].point );
                }
                // count > 0 here, so _tempV3 is not empty and the targets[0] seed in
                // GetClosestTarget is valid.
                return GetClosestTarget( start , _tempV3 );
            }
            return null;
        }

        /// <summary>
        /// Like CheckHitPoint, but only counts colliders carrying tag. An overrideDistance above 0
        /// sets the ray's length; otherwise it is the start-to-end distance.
        /// </summary>
        public static Vector3? CheckHitPointByTag( Vector3 start , Vector3 end , int rayCastLayer , string tag , float overrideDistance = -1 ) 
        {
            Ray ray = new Ray();
            ray.origin = start;
            Vector3 d = end - start;
            float dis = d.magnitude;
            ray.direction = d / dis;
            if ( overrideDistance > 0 )
            {
                dis = overrideDistance;
            }
            _tempV3.Clear();

            int count = Physics.RaycastNonAlloc( ray , _tempRaycast , dis , rayCastLayer );
            if ( count > 0 )
            {
                _temp.Clear();
                for ( int i = 0; i < count; ++i )
                {
                    // A hit without the tag is skipped rather than blocking, so a tagged collider
                    // behind an untagged one is still found.
                    if ( _tempRaycast[ i ].collider.CompareTag( tag ) ) 
                    {
                        _tempV3.Add( _tempRaycast[ i ].point );
                    }
                }
                // The Vector3 overload of GetClosestTarget needs a non-empty list, so the case
                // where every hit was filtered out returns null here first.
                if ( _tempV3.Count == 0 ) 
                {
                    return null;
                }
                return GetClosestTarget( start , _tempV3 );
            }
            return null;
        }
    }
}

/*
 * Collects the transforms under chosen roots that pass every configured condition into _results,
 * and runs configured batch-process assets. Catch picks roots by CatchType, walks their children
 * with SCatchUtils.CatchAllChildren and filters each with FilterFunc_Catch, which applies the
 * CatchCond entries. On Awake, an optional catch runs before the batch cells flagged for Awake, so
 * those cells see the fresh _results. Each batch cell hands its stored arguments and this
 * component to its SCatchBatchProcess.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    public static class SCatchUtils
    {

        /// <summary>
        /// Roots are never added themselves, and ret is appended to, not cleared. With recursion, a
        /// child's descendants are added before the child, and filtering a child out does not stop
        /// its descendants from being visited. Example: root A with child B and grandchild C gives
        /// [C, B] with recursion and [B] without, if both pass.
        /// </summary>
        public static void CatchAllChildren( Transform targetRoot, List<Transform> ret, System.Func<Transform, bool> filterFunc, bool recursion )
        {
            for( int i = 0; i < targetRoot.childCount; i++ )
            {
                var tr = targetRoot.GetChild( i );
                if( recursion )
                {
                    CatchAllChildren( tr, ret, filterFunc, true );
                }
                if( filterFunc( tr ) )
                {
                    ret.Add( tr );
                }
            }
        }
    }

    public class SCatcher : MonoBehaviour
    {
        public CatchType _catchType;
        /// <summary>
        /// Applies to every catch type; false takes only the direct children of each root.
        /// </summary>
        public bool _recursion = false;
        /// <summary>
        /// Read only by SpecifiedTransform, which needs it to be non-null.
        /// </summary>
        public Transform[] _targetRoots;
        /// <summary>
        /// Replaced with a new array on each Catch.
        /// </summary>
        public Transform[] _results;
        public CatchCond[] _conds;
        public BatchProcessingCell[] _batchProcess;

        public bool _awakeRunCatch = false;

        public enum CatchType
        {
            Children,
            SpecifiedTransform,
            SceneRoot,
        }
        [Serializable]
        public class CatchCond
        {
            public CatchCondType _type;
            public string _argString;
            /// <summary>
            /// A target passes unless the selected test fails; None and any other value pass.
            /// ByName needs an exact match. For the component conditions, _argString is a type name
            /// resolved through SReflectUtils, and a name that does not resolve fails every target.
            /// </summary>
            public bool CheckCond( Transform target )
            {
                bool ret = true;
                switch( _type )
                {
                    default:
                        break;
                    case CatchCondType.ByName:
                        if( _argString != target.name )
                        {
                            ret = false;
                        }
                        break;
                    case CatchCondType.ByTag:
                        if( !target.CompareTag( _argString ) )
                        {
                            ret = false;
                        }
                        break;
                    case CatchCondType.NameStartWith:
                        if( !target.name.StartsWith( _argString ) )
                        {
                            ret = false;
                        }
                        break;
                    case CatchCondType.NameContains:
                        if( !target.name.Contains( _argString ) )
                        {
                            ret = false;
                        }
                        break;

                    case CatchCondType.ByUnityComponent:
                        var unityType = SReflectUtils.GetUnityType( _argString );
                        if( unityType == null )
                        {
                            ret = false;
                        }
                        else
                        {
                            var comp = target.GetComponent( unityType );
                            if( comp == null )
                            {
                                ret = false;
                            }
                        }
                        break;
                    case CatchCondType.ByCustomComponent:
                        var ctype = SReflectUtils.GetCustomType( _argString );
                        if( ctype == null )
                        {
                            ret = false;
                        }
                        else
                        {
                            var customComp = target.GetComponent( ctype );
                            if( customComp == null )
                            {
                                ret = false;
                            }
                        }
                        break;
                    case CatchCondType.None:
                        break;

                }
                return ret;
            }
        }
        public enum CatchCondType
        {
            ByTag,
            ByName,
            NameStartWith,
            NameContains,
            ByUnityComponent,
            ByCustomComponent,
            None,
        }

        [Serializable]
        public struct BatchProcessingCell
        {
            /// <summary>
            /// A cell without an asset is skipped.
            /// </summary>
            public SCatchBatchProcess _batchProcess;
            /// <summary>
            /// When set, the cell runs from Awake; otherwise it runs only when BatchProcess is
            /// called with its index.
            /// </summary>
            public bool _awakeExecuteFlag;
            public string _argStrings;
            public bool _argBool;
            public Vector3 _argFloats;
        }

        /// <summary>
        /// Catch runs before the Awake batch cells, so they can use _results.
        /// </summary>
        void Awake()
        {
            if( _awakeRunCatch )
            {
                Catch();
            }
            AwakeBatchProcess();
        }

        /// <summary>
        /// Builds a fresh list on each call, so repeated catches do not accumulate results.
        /// </summary>
        public void Catch()
        {
            List<Transform> _targetRet = new List<Transform>();
            start_catch( _targetRet, FilterFunc_Catch );
            _results = _targetRet.ToArray();
        }

        /// <summary>
        /// index must lie within _batchProcess. The cell is copied as a struct, so the process
        /// receives the values stored at the time of the call.
        /// </summary>
        public void BatchProcess( int index )
        {
            var bcell = _batchProcess[index];
            bcell._batchProcess?.OnBatchProcessing( this, bcell._argStrings, bcell._argBool, bcell._argFloats );
        }

        public void AwakeBatchProcess()
        {
            if( _batchProcess == null )
                return;
            for( int i = 0; i < _batchProcess.Length; i++ )
            {
                if( _batchProcess[i]._awakeExecuteFlag )
                {
                    BatchProcess( i );
                }
            }
        }

        /// <summary>
        /// Results follow root order. SceneRoot walks the roots that SUtils.GetAllSceneRootNode
        /// puts in the list.
        /// </summary>
        void start_catch( List<Transform> ret, Func<Transform, bool> filterFunc )
        {
            switch( _catchType )
            {
                case CatchType.Children:
                    SCatchUtils.CatchAllChildren( transform, ret, filterFunc, _recursion );
                    break;
                case CatchType.SpecifiedTransform:
                    for( int i = 0; i < _targetRoots.Length; i++ )
                    {
                        SCatchUtils.CatchAllChildren( _targetRoots[i], ret, filterFunc, _recursion );
                    }
                    break;
                case CatchType.SceneRoot:
                    {
                        List<GameObject> rs = new List<GameObject>();
                        SUtils.GetAllSceneRootNode( rs );
                        for( int i = 0; i < rs.Count; i++ )
                        {
                            SCatchUtils.CatchAllChildren( rs[i].transform, ret, filterFunc, _recursion );
                        }
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// All conditions must pass; they are checked in order, stopping at the first failure. A
        /// null or empty _conds accepts everything.
        /// </summary>
        private bool FilterFunc_Catch( Transform target )
        {
            if( _conds == null || _conds.Length == 0 )
            {
                return true;
            }
            bool ret = true;
            for( int i = 0; i < _conds.Length; i++ )
            {
                if( !_conds[i].CheckCond( target ) )
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

    }
}

/*
 * Base asset whose empty OnBatchProcessing SCatcher calls with a cell's arguments.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SCatchBatchProcess : ScriptableObject
    {
        public string _batchProcessName;
        public virtual void OnBatchProcessing( SCatcher catcher, string argString, bool argBool, Vector3 argFloats )
        {
     
        }
    }
}

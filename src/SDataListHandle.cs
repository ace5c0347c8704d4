/*
 * Base asset with a name, whose virtual OnHandleDataList receives an SDataList and does nothing by
 * default.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SDataListHandle : ScriptableObject
    {
        public string _handleName;

        public virtual void OnHandleDataList(SDataList target)
        {
        }
    }
}

/*
 * Declares an empty ScriptableObject asset that can be created from the SF/DataListCodeGen menu
 * entry.
 */
using UnityEngine;

namespace SYDENOR
{
    [CreateAssetMenu(menuName = "SF/DataListCodeGen")]
    public class SDataListCodeGen : ScriptableObject
    {
    }
}

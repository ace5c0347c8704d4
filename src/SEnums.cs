/*
 * Declares SEnums, an empty class in the SYDENOR namespace with no members.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SYDENOR
{
    public class SEnums
    {
    }
}

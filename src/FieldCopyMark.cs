/*
 * Marks a field for SReflectUtils.CopyFields, which copies only the public instance fields that
 * carry it.
 */
using System;

namespace SYDENOR
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FieldCopyMark : System.Attribute
    {
        public FieldCopyMark()
        {

        }
    }
}

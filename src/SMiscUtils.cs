/*
 * Small helpers: joining byte arrays, parsing enum names, and testing a string's membership in an
 * array.
 */
using System;
using UnityEngine;

namespace SYDENOR
{
    public static class SMiscUtils
    {
        public static byte[] Concat(byte[] srcBytes, byte[] newBytes)
        {
            // newBytes must not be null; its Length is read here.
            return Concat(srcBytes, newBytes, 0, newBytes.Length);
        }

        public static byte[] Concat(byte[] srcBytes, byte[] newBytes, int newStart, int newCount)
        {
            // With no source, newBytes itself is returned, not a copy, and newStart/newCount are
            // ignored.
            if (srcBytes == null)
                return newBytes;

            // Example: source of 4 bytes, newCount 3 gives 7 bytes, with
            // newBytes[newStart..newStart+2] at indices 4 to 6.
            byte[] tempBytes = new byte[srcBytes.Length + newCount];
            Buffer.BlockCopy(srcBytes, 0, tempBytes, 0, srcBytes.Length);
            Buffer.BlockCopy(newBytes, newStart, tempBytes, srcBytes.Length, newCount);

            return tempBytes;
        }

        public static T StringToEnum<T>(string name)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name.
            return (T)Enum.Parse(typeof(T), name);
        }

        public static bool CheckTargetStringInArray(string target, string[] source)
        {
            if (source == null)
                return false;

            for (int i = 0; i < source.Length; i++)
            {
                // String == compares contents ordinally; a null target matches a null element.
                if (target == source[i])
                    return true;
            }

            return false;
        }
    }
}

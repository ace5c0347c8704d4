/*
 * Copies arrays and lists element by element. DeepCopyStruct block-copies arrays of value types or
 * strings. The DeepCopy overloads create a fresh T per element and copy its fields through
 * SReflectUtils, either all public instance fields or only the FieldCopyMark ones.
 */
using System;
using System.Collections.Generic;

namespace SYDENOR
{
    public static class SDeepCopyUtils
    {
        public static T[] DeepCopyStruct<T>(T[] source)
        {
            if (source == null)
                return null;

            // Strings pass since they are immutable; any other reference type logs an error and
            // yields null.
            if (!typeof(T).IsValueType && typeof(T) != typeof(string))
            {
                SLog.Error("SDeepCopyUtils", "T must be struct type");
                return null;
            }

            T[] ret = new T[source.Length];
            // Structs are copied by value, but reference fields inside them still point to the
            // same objects.
            Array.Copy(source, ret, source.Length);
            return ret;
        }

        /// <summary>
        /// T needs a parameterless constructor; public instance fields are copied one level deep,
        /// or, with copyByMark, only the fields marked with FieldCopyMark.
        /// </summary>
        public static List<T> DeepCopy<T>(List<T> source, bool copyByMark = false)
        {
            if (source == null)
                return null;

            List<T> ret = new List<T>();
            for (int i = 0; i < source.Count; i++)
            {
                T s = source[i];
                // A null source element makes the copy helper throw when it calls GetType on it.
                T t = (T)Activator.CreateInstance(typeof(T));
                if (copyByMark)
                    SReflectUtils.CopyFields(s, t);
                else
                    SReflectUtils.CopyPublicFields(s, t);
                ret.Add(t);
            }
            return ret;
        }

        public static T[] DeepCopy<T>(T[] source, bool copyByMark = false)
        {
            if (source == null)
                return null;

            // Same rules as the list overload; the result has the source's length and order.
            T[] ret = new T[source.Length];

            for (int i = 0; i < source.Length; i++)
            {
                T s = source[i];
                T t = (T)Activator.CreateInstance(typeof(T));
                if (copyByMark)
                    SReflectUtils.CopyFields(s, t);
                else
                    SReflectUtils.CopyPublicFields(s, t);
                ret[i] = t;
            }
            return ret;
        }
    }
}

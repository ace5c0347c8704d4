/*
 * Reflection helpers: copying public fields between two objects of the same runtime type, reading
 * and writing a public field by name, and loading types from the Unity core module or a named
 * assembly. Both copy methods log an error and copy nothing if the types differ.
 */
using System.Reflection;
using System;

namespace SYDENOR
{
    public static class SReflectUtils
    {
        private const string TAG = "SReflectUtils";

        public static void CopyFields(object obj, object target)
        {
            var fromType = obj.GetType();

            if (target.GetType() != fromType)
            {
                SLog.Error(TAG, "target and obj different type " + fromType + " / " + target.GetType());
                return;
            }

            var fields = fromType.GetFields();
            foreach (var field in fields)
            {
                // Inherited attributes are included, but the exact type is compared, so a subclass
                // of FieldCopyMark does not count.
                var fieldFlags = field.GetCustomAttributes(true);
                bool toFlag = false;
                for (int j = 0; j < fieldFlags.Length; j++)
                {
                    if (fieldFlags[j].GetType() == typeof(FieldCopyMark))
                    {
                        toFlag = true;
                        break;
                    }
                }

                // Static fields are skipped even when marked, so shared state is never
                // overwritten.
                if (!toFlag || field.IsStatic) continue;

                var value = field.GetValue(obj);
                field.SetValue(target, value);
            }
        }

        public static void CopyPublicFields(object obj, object target)
        {
            var fromType = obj.GetType();

            if (target.GetType() != fromType)
            {
                SLog.Error(TAG, "target and obj different type " + fromType + " / " + target.GetType());
                return;
            }

            var fields = fromType.GetFields();
            foreach (var field in fields)
            {
                // Static fields are skipped; field values are assigned as-is, so reference members
                // end up shared.
                if (field.IsStatic || !field.IsPublic)
                    continue;
                var value = field.GetValue(obj);
                field.SetValue(target, value);
            }
        }

        public static T GetField<T>(object obj, string fieldName)
        {
            // Without binding flags only public fields are found; a missing one logs and gives
            // default, and a mismatched T throws on the cast.
            var field = obj.GetType().GetField(fieldName);
            if (field == null)
            {
                SLog.Error(TAG, "not find field : " + fieldName);
                return default(T);
            }

            return (T)field.GetValue(obj);
        }

        public static void SetField<T>(object obj, string fieldName, T value)
        {
            var field = obj.GetType().GetField(fieldName);
            if(field == null)
            {
                SLog.Error(TAG, "not find field : " + fieldName);
                return;
            }

            // SetValue throws ArgumentException if the value doesn't fit the field's type.
            field.SetValue(obj, value);
        }

        public static Type GetUnityType(string typeName)
        {
            // typeName needs its namespace, such as "UnityEngine.Transform"; an unknown name gives
            // null.
            var type = Assembly.Load("UnityEngine.CoreModule").GetType(typeName);
            return type;
        }

        public static Type GetCustomType(string typeName)
        {
            // "Assembly-CSharp" is Unity's default assembly for project scripts.
            return GetCustomType("Assembly-CSharp", typeName);
        }

        public static Type GetCustomType(string assemblyName, string typeName)
        {
            var type = Assembly.Load(assemblyName).GetType(typeName);

            return type;
        }
    }
}

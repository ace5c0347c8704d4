using UnityEngine;

namespace SYDENOR
{
    /// <summary>
    /// Project log on UnityEngine.Debug; a tag is put in front of the message.
    /// </summary>
    public static class SLog
    {
        public static void Print(string msg)
        {
            UnityEngine.Debug.Log(msg);
        }

        public static void Debug(string tag, string msg)
        {
            UnityEngine.Debug.Log($"[{tag}] {msg}");
        }

        public static void Error(string msg)
        {
            UnityEngine.Debug.LogError(msg);
        }

        public static void Error(string tag, string msg)
        {
            UnityEngine.Debug.LogError($"[{tag}] {msg}");
        }

        public static void Error(Object context, string msg)
        {
            UnityEngine.Debug.LogError(msg, context);
        }
    }
}

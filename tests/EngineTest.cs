using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SYDENOR.Tests
{
    /// <summary>Each test starts on a clean engine and can read what was logged.</summary>
    public abstract class EngineTest : System.IDisposable
    {
        protected readonly List<string> Logs = new List<string>();
        protected readonly List<string> Errors = new List<string>();

        protected EngineTest()
        {
            Engine.Reset();
            Random.InitState(1);
            Application.logMessageReceived += OnLog;
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            (type == LogType.Log || type == LogType.Warning ? Logs : Errors).Add(condition);
        }

        public void Dispose() => Application.logMessageReceived -= OnLog;

        protected static void Frames(int count, float delta = 1f / 60f) => Engine.Run(count, delta);

        /// <summary>Sets a serialized field, as a scene file does before Awake.</summary>
        protected static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Adds a component to an inactive object, lets setup fill its fields, then activates it (Awake), as a scene loads.</summary>
        protected static T Place<T>(string name, System.Action<T> setup = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }
    }
}

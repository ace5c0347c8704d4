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
    }
}

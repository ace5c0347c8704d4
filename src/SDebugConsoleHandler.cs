using UnityEngine;


namespace SYDENOR
{
    /// <summary>
    /// 不要用数组来存储值，这里用数组的原因是，一次性都传递过来会失去了一系列操作的动作
    /// 应该传每次的操作值过来保证执行的上下文
    /// </summary>
    public class SDebugConsoleHandler
    {
        SDebugConsole _console;
        string[] _args;
        public void Warp(SDebugConsole console,string[] args)
        {
            _console = console;
            _args = args;
        }
        /// <summary>
        /// True when at least the given count of arguments was passed.
        /// </summary>
        public bool CheckArgsCount(int count)
        {
            return GetArgCount() >= count;
        }
        public string GetArg(int index)
        {
            if (_args == null || index >= _args.Length)
            {
                return null;
            }
            return _args[index];
        }
        /// <summary>
        /// No bounds check; parses with the invariant culture; bad or missing input throws.
        /// </summary>
        public float GetFloat(int index)
        {
            return float.Parse(_args[index], System.Globalization.CultureInfo.InvariantCulture);
        }
        public int GetInt(int index)
        {
            return int.Parse(_args[index]);
        }

        public int GetArgCount()
        {
            if (_args == null)
            {
                return 0;
            }
            return _args.Length;
        }
        public void AddOutput(string outputStr)
        {
            _console._addOutput(outputStr);
        }
        /// <summary>
        /// Write-only property: each assignment adds a line and does not replace the output.
        /// </summary>
        public string output
        {
            set
            {
                _console._addOutput(value);
            }
        }

        public void _clear()
        {
            _console._clearOutput();
        }
    }
}

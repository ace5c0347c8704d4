/*
 * An in-game console. A static registry of command groups, filled by SDebugConsoleCmds.Create, is
 * shared across instances. Instance finds or instantiates the console object and adds the built-in
 * "ConsoleSystem" group. Update toggles the panel with _activeKey. On Return, it splits the typed
 * text on ';' and offers each sentence to the enabled groups in registration order. The first
 * group that knows the command runs it, and a status line goes to a bounded output list that is
 * rebuilt into the Text on each addition.
 */
using System.Collections.Generic;
using UnityEngine;
using SYDENOR;
using System;
using UnityEngine.UI;
using System.Text;

namespace SYDENOR
{
    /// <summary>
    /// 扩展模块
    /// debugconsole.Instance 搜索不到的时候，会自动打开
    /// </summary>
    public class SDebugConsole : MonoBehaviour
    {
        #region console manager
        public KeyCode _activeKey = KeyCode.BackQuote;
        /// <summary>
        /// Static, so groups registered before any console exists, or after one is destroyed, are
        /// kept.
        /// </summary>
        private static List<SDebugConsoleCmds> _cmdsList = new List<SDebugConsoleCmds>();
        private static SDebugConsole _instance;

        public static SDebugConsole Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Searches the scene roots for an existing console. It is activated because it
                    // may be inactive, and activation runs Awake, which also sets _instance.
                    var gobj = SUtils.FindInSceneRootNode("DebugConsole");
                    if (gobj != null)
                    {
                        SLog.Print("搜索到DebugConsole");
                        gobj.SetActive(true);
                        _instance = gobj.GetComponent<SDebugConsole>();
                    }
                    else
                    {
                        // Loads from Resources. Awake on the new object already sets _instance
                        // before GetComponent does.
                        var obj = SUtils.InstantiateResourcePrefab("Prefab/DebugConsole");
                        _instance = obj.GetComponent<SDebugConsole>();
                    }
                    // Runs on every re-resolve. After the first, the "ConsoleSystem" name is
                    // already registered, so the new group is dropped by AddConsoleCmds and the
                    // first one stays.
                    AddOutputDebugConsole();
                }
                return _instance;
            }
        }

        public static void AddOutputDebugConsole()
        {
            var cmds = SDebugConsoleCmds.Create("ConsoleSystem");
            // Command names are lowercased when added and when typed, so any case of "show cmds"
            // runs it.
            cmds.AddCmd("show cmds", (SDebugConsoleHandler handler) =>
            {
                StringBuilder builder = new StringBuilder();
                for (int idx = 0; idx < _cmdsList.Count; ++idx)
                {
                    // Reads the registry at call time, so it includes groups added later and
                    // disabled groups.
                    var s = outputCmds(_cmdsList[idx]);
                    builder.Append(s);
                    builder.Append("-------------------------\n");
                }
                // Assigning output appends one entry to the panel through _addOutput.
                handler.output = builder.ToString();
                SLog.Print(builder.ToString());
                return SDebugConsoleCmds.SUCCESS;
            });
        }

        public static string outputCmds(SDebugConsoleCmds cmds)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append($"pack : {cmds._cmdsName}\n");
            foreach (var pair in cmds._cmdMap)
            {
                var key = pair.Key;
                builder.Append($"  > {key}\n");
            }
            return builder.ToString();
        }
        #endregion

        #region console program
        /// <summary>
        /// 以防万一外部的其他功能和主功能的输入输出冲突
        /// </summary>
        public bool consoleActiveFlag
        {
            get
            {
                // Only the first child is shown or hidden. The component keeps running, so Update
                // still sees key presses while hidden.
                return _displayNode.gameObject.activeSelf;
            }
            set
            {
                _displayNode.gameObject.SetActive(value);
            }
        }
        #endregion
        Transform _displayNode;
        public Text _output;
        public InputField _input;
        const string TAG = "SDebugConsole";

        private List<string> _outputQueue = new List<string>();
        /// <summary>
        /// The output keeps at most this many entries and drops the oldest first.
        /// </summary>
        public int _maxOutputLine = 20;
        #region ConsoleCmd
        /// <summary>
        /// 如果有以cmds为名的命令组，则忽略加入
        /// </summary>
        private static bool checkCmdExist(SDebugConsoleCmds cmds)
        {
            // Compares names exactly, so a name differing only in case counts as a different
            // group.
            for (int idx = 0; idx < _cmdsList.Count; ++idx)
            {
                if (_cmdsList[idx]._cmdsName == cmds._cmdsName)
                {
                    return true;
                }
            }
            return false;
        }
        private static SDebugConsoleCmds getCmds(string cmdsName)
        {
            for (int idx = 0; idx < _cmdsList.Count; ++idx)
            {
                var tmpCmds = _cmdsList[idx];
                if (tmpCmds._cmdsName == cmdsName)
                {
                    return tmpCmds;
                }
            }
            return null;
        }

        public static void AddConsoleCmds(SDebugConsoleCmds cmds)
        {
            // On a duplicate name, the first registered group stays and this one is silently
            // ignored.
            if (checkCmdExist(cmds))
            {
                return;
            }
            else
            {
                _cmdsList.Add(cmds);
            }
        }
        public static void EnableConsoleCmds(string cmdsName)
        {
            // Unknown names are ignored.
            var cmds = getCmds(cmdsName);
            if (cmds != null)
            {
                cmds._enable = true;
            }
        }
        public static void DisableConsoleCmds(string cmdsName)
        {
            var cmds = getCmds(cmdsName);
            if (cmds != null)
            {
                cmds._enable = false;
            }
        }
        #endregion
        #region public api
        void clear_input_string()
        {
            _input.text = "";
        }
        /// <summary>
        /// 手动添加指令
        /// </summary>
        public void ParseInput(string s)
        {
            // Takes the same path as typed input, so "a;b" runs two commands in order.
            var sentences = s.Split(';');
            for (int idx = 0; idx < sentences.Length; ++idx)
            {
                parseInputSentence(sentences[idx]);
            }
        }
        /// <summary>
        /// 处理面板的输入字符
        /// </summary>
        private void parseInput()
        {
            var sentences = _input.text.Split(';');
            for (int idx = 0; idx < sentences.Length; ++idx)
            {
                parseInputSentence(sentences[idx]);
            }
        }
        #endregion

        /// <summary>
        /// 执行控制台指令
        /// </summary>
        private void parseInputSentence(string s)
        {
            // Empty pieces, such as one after a trailing ';', are skipped. An unknown command
            // prints nothing and leaves the input text in place.
            if (!string.IsNullOrEmpty(s))
            {
                for (int idx = 0; idx < _cmdsList.Count; ++idx)
                {
                    var tmpCmds = _cmdsList[idx];
                    if (tmpCmds._enable)
                    {
                        var ret = tmpCmds.ParseCmd(this, s);
                        // Only the first enabled group that knows the name runs it, so the same
                        // command name in a later group is shadowed.
                        if (ret != SDebugConsoleCmds.NOT_FOUND_CMD)
                        {
                            // Other codes print no line but still clear the input. A
                            // whitespace-only sentence gets PARSE_ERR from the first enabled
                            // group, which ends the search silently.
                            switch (ret)
                            {
                                case SDebugConsoleCmds.FAIL:
                                    _addOutput($"[FAIL] {s}", true);
                                    break;
                                case SDebugConsoleCmds.ARGS_COUNT_ERR:
                                    _addOutput($"[ARGS_COUNT_ERR] {s}", true);
                                    break;
                                case SDebugConsoleCmds.SUCCESS:
                                    _addOutput($"[SUCCESS] {s}", true);
                                    break;
                            }
                            // Cleared after the first handled sentence. parseInput already split
                            // the text, so the remaining sentences still run.
                            clear_input_string();
                            // Gives focus back to the field so the next command can be typed right
                            // away.
                            _input.ActivateInputField();
                            return;
                        }
                    }
                }
            }
        }
        public void _addOutput(string output, bool insertFront = false)
        {
            // The trim happens before insertion. With 20 entries and a maximum of 20, the oldest
            // goes and the new one comes in, keeping 20.
            if (_outputQueue.Count >= _maxOutputLine)
            {
                _outputQueue.RemoveAt(0);
            }
            if (insertFront)
            {
                // Inserts before the last entry, not at the top. With [A,B,C], status S gives
                // [A,B,S,C], so a status lands above the line its command just wrote.
                int index = _outputQueue.Count - 1;
                if (index < 0)
                {
                    index = 0;
                }
                _outputQueue.Insert(index, output);
            }
            else
            {
                _outputQueue.Add(output);
            }
            // Rebuilds the whole text on each call. Entries that already end in a newline do not
            // get a second one.
            StringBuilder builder = new StringBuilder();
            foreach (var v in _outputQueue)
            {
                builder.Append(v);
                if (!v.EndsWith("\n"))
                {
                    builder.Append('\n');
                }
            }
            _output.text = builder.ToString();
        }
        public void _clearOutput()
        {
            _outputQueue.Clear();
            _output.text = "";
        }
        void Awake()
        {
            // Expects the display under the first child and starts it hidden.
            _displayNode = transform.GetChild(0);
            consoleActiveFlag = false;
            // The instance that woke up last becomes the singleton.
            _instance = this;
        }
        private void OnDestroy()
        {
            _instance = null;
        }
        void Start()
        {
        }
        void Update()
        {
            if (Input.GetKeyDown(_activeKey))
            {
                consoleActiveFlag = !consoleActiveFlag;
            }
            // Return is handled only while the panel is visible.
            if (consoleActiveFlag && Input.GetKeyDown(KeyCode.Return))
            {
                parseInput();
            }
        }
    }
}

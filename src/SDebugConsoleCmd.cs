/*
 * Defines command entries and command groups. SDebugConsoleCmd pairs a lowercase name with a
 * callback that takes a handler and returns a status code. SDebugConsoleCmds holds a named group
 * of them. It can only be built through Create, which registers it with the console. ParseCmd
 * splits "name:arg1,arg2", looks up the name, loads the arguments into a shared handler and runs
 * the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    [Serializable]
    public class SDebugConsoleCmd
    {
        public string _cmd;
        public Func<SDebugConsoleHandler, int> _func;
    }
    /// <summary>
    /// 指令分组
    /// </summary>
    public class SDebugConsoleCmds
    {
        public const string TAG = "SDebugConsoleCmd";
        public const int NONE = 0;
        /// <summary>
        /// ParseCmd and the callbacks return these codes. The console prints a line only for FAIL,
        /// SUCCESS and ARGS_COUNT_ERR.
        /// </summary>
        public const int FAIL = -1;
        public const int SUCCESS = 1;
        public const int PARSE_ERR = 2;
        public const int NOT_FOUND_CMD = 3;
        public const int ARGS_COUNT_ERR = 4;
        /// <summary>
        /// The values equal the int constants, so a callback can return (int)CmdStatus.Executed.
        /// </summary>
        public enum CmdStatus
        {
            Executed = SUCCESS,
            ArgsError = ARGS_COUNT_ERR
        }
        public string _cmdsName;
        /// <summary>
        /// The field defaults to false, but Create enables groups unless told otherwise.
        /// </summary>
        public bool _enable = false;
        public Dictionary<string, SDebugConsoleCmd> _cmdMap = new Dictionary<string, SDebugConsoleCmd>();
        /// <summary>
        /// One handler serves every command in the group, and Warp overwrites its console and
        /// arguments on each call. Do not keep it past the callback.
        /// </summary>
        SDebugConsoleHandler _handler = new SDebugConsoleHandler();
        SDebugConsoleCmds() { }
        /// <summary>
        /// 创建后会自动加到console的相关指令组
        /// </summary>
        public static SDebugConsoleCmds Create(string cmdsName,bool enable = true)
        {
            var cmds = new SDebugConsoleCmds() { _cmdsName = cmdsName, _enable = enable };
            // If the name is already registered, the returned group is not in the registry and its
            // commands never reach the console.
            SDebugConsole.AddConsoleCmds(cmds);
            return cmds;
        }
        /// <summary>
        /// 创建指令，并加入分组中
        /// 指令名称
        /// 函数
        /// </summary>
        public void AddCmd(string cmd, Func<SDebugConsoleHandler, int> func)
        {
            // Keys are lowercased, and so is the typed name in ParseCmd.
            var debug = new SDebugConsoleCmd() { _cmd = cmd.ToLower(), _func = func };
            AddCmd(debug);
        }
        public void AddCmd(SDebugConsoleCmd cmd)
        {
            // Duplicates and null callbacks are logged and skipped, and the first entry is kept.
            // This overload does not lowercase, and lookups do, so names given here must already
            // be lowercase to be found.
            if (_cmdMap.ContainsKey(cmd._cmd))
            {
                SLog.Error(TAG,"cmd already exists : " + cmd._cmd);
                return;
            }
            else
            {
                if (cmd._func == null)
                {
                    SLog.Error(TAG, "cmd func cannot be null : " + cmd._cmd);
                    return;
                }
                _cmdMap.Add(cmd._cmd, cmd);
            }
        }
        /// <summary>
        /// 执行控制台语句
        /// </summary>
        /// <returns>
        /// -1 处理的过程中失败了
        /// 0 默认原始值
        /// 1 成功执行
        /// 2 解析失败
        /// 3 没有找到对应的名称
        /// </returns>
        public int ParseCmd(SDebugConsole console, string sentence)
        {
            sentence = sentence.Trim();
            if (string.IsNullOrEmpty(sentence))
            {
                return PARSE_ERR;
            }
            // Splits on every ':' but uses only the first two parts. "move:1,2" gives "move" with
            // ["1","2"], "move:" gives one empty argument, and "move" gives null arguments, which
            // count as 0.
            string[] pair = sentence.Split(":".ToCharArray());
            string cmdStr = pair[0].ToLower();
            string[] params_values = null;
            if (pair.Length > 1)
            {
                params_values = pair[1].Split(",".ToCharArray());
            }

            SDebugConsoleCmd cmd = null;
            // Spaces are trimmed only at the ends of the whole sentence, not around the ':'.
            _cmdMap.TryGetValue(cmdStr, out cmd);
            if (cmd == null)
            {
                // This lets the console try the next group.
                return NOT_FOUND_CMD;
            }
            _handler.Warp(console, params_values);
            // The callback's return value passes through unchanged, and an exception it throws
            // propagates into the console's Update.
            var consoleRet = cmd._func.Invoke(_handler);
            return consoleRet;
        }
    }
}

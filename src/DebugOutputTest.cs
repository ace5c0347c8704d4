/*
 * Sets up debug tooling on Start. It registers a debug output source for this GameObject that
 * always returns fixed text. It also creates a console command group "test" with two commands:
 * "hello" adds a line of output, and "add" checks for two arguments and writes the sum of both,
 * read as floats, into the handler's output.
 */
using System;
using UnityEngine;

namespace SYDENOR
{
    public class DebugOutputTest : MonoBehaviour
    {

        // Start is called before the first frame update
        void Start()
        {
            SDebugOutput.AddDebugSource(gameObject, new SDebugOutput.DebugSource(()=>
            {
                return "test >>>>>";
            }));

            SDebugConsoleCmds cmds = SDebugConsoleCmds.Create("test", true);
            cmds.AddCmd("hello", new Func<SDebugConsoleHandler, int>(handler =>
            {
                handler.AddOutput("hello");
                return (int)SDebugConsoleCmds.CmdStatus.Executed;
            }));

            cmds.AddCmd("add", new Func<SDebugConsoleHandler, int>(handler =>
            {
                // A wrong argument count returns ArgsError before any argument is read.
                if (!handler.CheckArgsCount(2))
                    return (int)SDebugConsoleCmds.CmdStatus.ArgsError;

                var ret = handler.GetFloat(0) + handler.GetFloat(1);
                handler.output = $"ret = {ret}";

                return (int)SDebugConsoleCmds.CmdStatus.Executed;
            }));
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}

/*
 * Builds the debug console and overlay components the way a scene would, filling their fields
 * before Awake, then drives frames and keys through the engine harness and compares the resulting
 * text. The console tests show that each sentence is echoed under a bracketed status tag, followed
 * by the command's own output lines, and that old lines drop off past the cap. The overlay test
 * checks which registered sources are joined into the text on each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SYDENOR.Tests
{
    public class ConsoleTests : EngineTest
    {
        /// <summary>
        /// The output Text and the InputField both sit on one child object, and Place runs this
        /// setup while the console's object is still inactive.
        /// </summary>
        static SDebugConsole Console() => Place<SDebugConsole>("DebugConsole", c =>
        {
            var display = new GameObject("Display");
            display.transform.SetParent(c.transform);
            c._output = display.AddComponent<Text>();
            c._input = display.AddComponent<InputField>();
        });

        static SDebugOutput Overlay() => Place<SDebugOutput>("SDebugOutput", o => o._text = o.GetComponent<Text>());

        [Fact]
        public void TypedInputRunsWithReturnAfterTheKeyShowsTheConsole()
        {
            var console = Console();
            Place<DebugOutputTest>("Test");
            Frames(1);
            Assert.False(console.consoleActiveFlag);

            // The key stays down for one frame so that an update sees the press and opens the
            // console before any text is run.
            Engine.PressKey(KeyCode.BackQuote);
            Frames(1);
            Engine.ReleaseKey(KeyCode.BackQuote);
            Assert.True(console.consoleActiveFlag);

            console._input.text = "add:1,2";
            Engine.PressKey(KeyCode.Return);
            Frames(1);
            Assert.Equal("[SUCCESS] add:1,2\nret = 3\n", console._output.text);
            Assert.Equal("", console._input.text);
        }

        [Fact]
        public void SentencesReportTheirStatusAndOutputIsCapped()
        {
            var console = Console();
            Place<DebugOutputTest>("Test");
            Frames(1);
            var calc = SDebugConsoleCmds.Create("calc");
            calc.AddCmd("boom", h => SDebugConsoleCmds.FAIL);
            calc.AddCmd("ShowFPS", h => SDebugConsoleCmds.SUCCESS);
            SDebugConsoleCmds.Create("muted", false).AddCmd("ping", h => { h.AddOutput("pong"); return SDebugConsoleCmds.SUCCESS; });

            // With a cap of four lines, only four survive the sentence below. add:1 reports
            // ARGS_COUNT_ERR for its single argument, boom reports FAIL, ping from the pack
            // created with false adds nothing, and hello adds its status line and its echo.
            console._maxOutputLine = 4;
            console.ParseInput("add:1;boom;ping;hello");
            Assert.Equal("[FAIL] boom\n[ARGS_COUNT_ERR] add:1\n[SUCCESS] hello\nhello\n", console._output.text);
            // A second hello pushes out the boom and add:1 lines, which shows that the oldest
            // lines are dropped first.
            console.ParseInput("hello");
            Assert.Equal("[SUCCESS] hello\nhello\n[SUCCESS] hello\nhello\n", console._output.text);
            console.ParseInput("ShowFPS");
            Assert.Contains("[SUCCESS] ShowFPS\n", console._output.text);

            // Once this command is registered, its listing prints each pack with its commands in
            // lowercase, so ShowFPS appears as showfps.
            SDebugConsole.AddOutputDebugConsole();
            console.ParseInput("show cmds");
            Assert.Contains("pack : calc\n  > boom\n  > showfps\n", console._output.text);
            Assert.Contains("  > show cmds\n", console._output.text);
        }

        [Fact]
        public void OverlayShowsEnabledSourcesEachFrame()
        {
            var overlay = Overlay();
            Place<DebugOutputTest>("Test");
            SDebugOutput.SetDebugOutputFlag(true);
            Frames(1);
            SDebugOutput.AddDebugSource("fps", () => "fps 60");
            Frames(1);
            // Enabled sources are joined with newlines in the order they were added, and a
            // disabled or removed source leaves no line.
            Assert.Equal("test >>>>>\nfps 60", overlay._text.text);

            SDebugOutput.SetDebugSourceEnable("Test", false);
            Frames(1);
            Assert.Equal("fps 60", overlay._text.text);

            SDebugOutput.RemoveDebugSource("Test");
            SDebugOutput.AddDebugSource("hp", () => "hp 9");
            Frames(1);
            Assert.Equal("fps 60\nhp 9", overlay._text.text);

            SDebugOutput.SetDebugOutputFlag(false);
            Frames(1);
            Assert.Equal("", overlay._text.text);
            SDebugOutput.SetDebugOutputFlag(true);
        }
    }
}

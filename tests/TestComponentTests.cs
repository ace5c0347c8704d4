/*
 * Runs three of the project's test-harness components in a scene and checks what they do through
 * the pool's children, the captured log lines and simulated button clicks. Each test places its
 * components with Place, advances time with Frames and then asserts on the state or on Logs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace SYDENOR.Tests
{
    /// <summary>src's own test components, each in the scene it expects.</summary>
    public class TestComponentTests : EngineTest
    {
        [Fact]
        public void TestPoolAutoRecycleModeGetsItsObjectsBack()
        {
            // The pool entry gets auto-recycling with a one-second interval, and its prefab is
            // assigned through Set.
            var entry = new Prefabs();
            Set(entry, "_prefab", Engine.NewPrefab("TestAutoRecycle"));
            entry._option._autoRecycleFlag = true;
            entry._option._recycleInterval = 1f;
            var pool = Place<SPool>("Test1", p => p._prefabOptions.Add(entry));
            Place<TestPool>("TestPool", t => t._testMode = TestPool.TestMode.AutoRecycleTest);
            var backs = new List<float>();
            int active = 0;
            // Over 240 frames, any frame whose count of active pool children is lower than the
            // previous frame's counts as a return to the pool, and Time.time is recorded for it.
            for (int i = 0; i < 240; i++)
            {
                Frames(1);
                int now = Enumerable.Range(0, pool.transform.childCount).Count(c => pool.transform.GetChild(c).gameObject.activeSelf);
                if (now < active) backs.Add(Time.time);
                active = now;
            }
            Assert.InRange(entry.Count, 2, 8);
            Assert.True(backs.Count > 3);
            // Pairs each return time with the next one, so returns at 1.00 and 1.55 give a gap of
            // 0.55, which falls inside the accepted 0.5 to 0.62 range.
            Assert.All(backs.Zip(backs.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 0.5f, 0.62f));
            Assert.Contains(Logs, l => l.StartsWith("pool : Test1 >"));
        }

        [Fact]
        public void TestObjectPoolAndMicroActionTestRun()
        {
            Place<SObjectPool>("Objects", p => p._poolName = "Objects");
            Place<TestObjectPool>("TestObjectPool");
            Place<SMicroActionPool>("MicroActionPool");
            Place<MicroActionTest>("MicroActionTest");
            Frames(1);
            // Exactly one execute line is logged in the first frame; the click and 130 frames must
            // raise the total to four.
            Assert.Single(Logs, l => l.StartsWith("execute ADd"));
            Engine.ClickButton("Add execute");
            Frames(130);
            Assert.Equal(4, Logs.Count(l => l.StartsWith("execute ADd")));
            Assert.Contains(Logs, l => l.Contains("objPool : Objects >"));
            Assert.Contains(Logs, l => l.StartsWith("Change Active"));
        }

        [Fact]
        public void EventManagerTestButtonsTriggerRemoveAndAdd()
        {
            SEventManager.Dispose();
            Place<EventManagerTest>("EventManagerTest");
            // One frame runs after each click, so each button's effect is logged before the next
            // click.
            foreach (var label in new[] { "trigger", "remove", "trigger", "add", "trigger" })
            {
                Engine.ClickButton(label);
                Frames(1);
            }
            // The first trigger logs both handlers and the trigger after remove logs only "test";
            // add brings "test2222" back ahead of it. The substring keeps everything up to the
            // first '>' plus four more characters, so "test >>>> " is compared and any text after
            // it is ignored.
            Assert.Equal(new[] { "test2222 >>>> ", "test >>>> ", "test >>>> ", "test2222 >>>> ", "test >>>> " }, Logs.Where(l => l.StartsWith("test")).Select(l => l.Substring(0, l.IndexOf('>') + 5)));
        }
    }
}

/*
 * Tests the timing helpers, the event manager, the hierarchical state machine and the singleton
 * bases, each in its own class. Every class derives from EngineTest, so each test starts from a
 * reset engine with seeded random and captured logs. The timer tests advance fixed frame deltas
 * and check on which frame OverTime turns true. The event tests change listeners from inside a
 * trigger to check that the changes apply only afterwards. The state-machine tests log enter, exit
 * and event calls into a shared List user, and the singleton tests create duplicates and check
 * which instance survives.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace SYDENOR.Tests
{
    public class TimerTests : EngineTest
    {
        [Fact]
        public void STimerFiresAfterItsIntervalAndOnceStops()
        {
            // The true argument makes the timer fire once. At 0.4 s it is under the 0.5 s
            // interval, at 0.6 s it is over, and afterwards it reports false and is paused.
            var timer = new STimer(0.5f, true);
            timer.Restart();
            Frames(4, 0.1f);
            Assert.False(timer.OverTime());
            Frames(2, 0.1f);
            Assert.True(timer.OverTime());
            Frames(10, 0.1f);
            Assert.False(timer.OverTime());
            Assert.True(timer.pause);
        }

        [Fact]
        public void SRandTimerDrawsItsIntervalFromTheRange()
        {
            // Equal bounds fix the drawn interval at 0.3 s, so the timer is not over at 0.2 s and
            // is over at 0.4 s.
            var timer = new SRandTimer(0.3f, 0.3f);
            timer.Restart();
            Frames(2, 0.1f);
            Assert.False(timer.OverTime());
            Frames(2, 0.1f);
            Assert.True(timer.OverTime());
        }

        [Fact]
        public void TimersCountGameTimeUnderTimeScale()
        {
            foreach (var scale in new[] { 0.5f, 2f })
            {
                Engine.Reset();
                Time.timeScale = scale;
                var timer = new STimer(1f);
                var rand = new SRandTimer(1f, 1f);
                timer.Restart();
                rand.Restart();
                float timerAt = -1, randAt = -1;
                // The loop ends once both timers have fired or after 300 frames. A timer that
                // never fired keeps -1 and fails the range check, and the range allows it to fire
                // a few frames after 1 s of Time.time.
                for (int i = 0; i < 300 && (timerAt < 0 || randAt < 0); i++)
                {
                    Frames(1, 0.01f);
                    if (timer.OverTime()) timerAt = Time.time;
                    if (rand.OverTime()) randAt = Time.time;
                }
                Assert.InRange(timerAt, 0.99f, 1.03f);
                Assert.InRange(randAt, 0.99f, 1.03f);
            }
        }

        [Fact]
        public void SRealTimerCountsWhileTimeScaleIsZero()
        {
            Time.timeScale = 0;
            var real = new SRealTimer(0.25f);
            var scaled = new STimer(0.25f);
            scaled.Restart();
            bool realFired = false, scaledFired = false;
            for (int i = 0; i < 5; i++)
            {
                Frames(1, 0.1f);
                realFired |= real.OverTime();
                scaledFired |= scaled.OverTime();
            }
            Assert.True(realFired);
            Assert.False(scaledFired);
        }

        [Fact]
        public void TimersDoNotCountThePausedSpan()
        {
            var timer = new STimer(1f);
            var rand = new SRandTimer(1f, 1f);
            timer.Restart();
            rand.Restart();
            Frames(3, 0.1f);
            Assert.False(timer.OverTime());
            Assert.False(rand.OverTime());
            // Both timers have run 0.3 s when they pause. The 1 s paused span must not count, so
            // on resume they still stand at 0.3 s and fire only after 0.8 s more (1.1 s in total).
            timer.pause = rand.pause = true;
            Frames(10, 0.1f);
            timer.pause = rand.pause = false;
            Assert.False(timer.OverTime());
            Assert.False(rand.OverTime());
            Frames(8, 0.1f);
            Assert.True(timer.OverTime());
            Assert.True(rand.OverTime());
        }

        [Fact]
        public void CoolTimerIsReadyAgainAfterItsCoolTime()
        {
            var cool = new CoolTimer(1f);
            Assert.True(cool.isReady);
            cool.StartCoolDown();
            Frames(5, 0.1f);
            Assert.True(cool.isCooling);
            Frames(6, 0.1f);
            Assert.True(cool.isReady);

            // An explicit 0.3 s cool time is over after 0.4 s. The next StartCoolDown without an
            // argument is still cooling at 0.5 s, so the explicit value does not replace the 1 s
            // default.
            cool.StartCoolDown(0.3f);
            Frames(4, 0.1f);
            Assert.True(cool.isReady);
            cool.StartCoolDown();
            Frames(5, 0.1f);
            Assert.True(cool.isCooling);
        }
    }

    public class EventManagerTests : EngineTest
    {
        /// <summary>
        /// The manager is reached through a static instance, so each test disposes it first to
        /// start with no listeners.
        /// </summary>
        public EventManagerTests() => SEventManager.Dispose();

        [Fact]
        public void KeyedAndPlainListenersGetTheArguments()
        {
            var got = new List<string>();
            SEventManager.Instance.AddEventListener("hit", args => got.Add("plain " + args[0]));
            SEventManager.Instance.AddEventListener("hit", args => got.Add("keyed " + args[0]), "k");
            SEventManager.Instance.TriggerEvent("hit", 7);
            Assert.Equal(new[] { "plain 7", "keyed 7" }, got);
            Assert.Equal("event : hit >\nlisteners = 1\nkey : k\n", SEventManager.Instance.DumpStatus());

            // Removing by key leaves the plain listener in place, so the next trigger adds exactly
            // one entry.
            SEventManager.Instance.RemoveEventListener("hit", "k");
            Assert.False(SEventManager.Instance.HasEventListener("hit", "k"));
            SEventManager.Instance.TriggerEvent("hit", 8);
            Assert.Equal("plain 8", got[2]);
            Assert.Equal(3, got.Count);
        }

        [Fact]
        public void RemovalAndAddingWhileTriggeringTakeEffectAfterwards()
        {
            int calls = 0, added = 0;
            System.Action<object[]> once = null;
            once = args =>
            {
                calls++;
                SEventManager.Instance.RemoveEventListener("ev", once);
                SEventManager.Instance.AddEventListener("ev", a => added++);
                SEventManager.Instance.RemoveEventListener("ev", "k");
            };
            SEventManager.Instance.AddEventListener("ev", once);
            SEventManager.Instance.AddEventListener("ev", a => { }, "k");
            // During this trigger the listener added inside it does not run, so added stays 0.
            // Removing the keyed listener logs an error containing cannot remove.
            SEventManager.Instance.TriggerEvent("ev");
            Assert.Equal(0, added);
            Assert.Contains(Errors, e => e.Contains("cannot remove"));

            // The second trigger shows that the self-removal took effect: calls stays 1, while the
            // listener added during the first trigger now runs.
            SEventManager.Instance.TriggerEvent("ev");
            Assert.Equal(1, calls);
            Assert.Equal(1, added);

            int others = 0;
            SEventManager.Instance.AddEventListener("other", a => others++);
            System.Action<object[]> relay = null;
            // relay removes itself and fires another event from inside the trigger. The second ev
            // trigger no longer reaches relay, so others stays at 1.
            relay = args => { SEventManager.Instance.RemoveEventListener("ev", relay); SEventManager.Instance.TriggerEvent("other"); };
            SEventManager.Instance.AddEventListener("ev", relay);
            SEventManager.Instance.TriggerEvent("ev");
            SEventManager.Instance.TriggerEvent("ev");
            Assert.Equal(1, others);
        }
    }

    public class HSMTests : EngineTest
    {
        /// <summary>
        /// Records enter, exit and event calls into the List user held by the machine. The
        /// constructor flag becomes Event's return value, which decides whether the event goes on
        /// to child states.
        /// </summary>
        class LogState : HSMState<List<string>>
        {
            readonly string _tag;
            readonly bool _eat;
            public LogState(string tag, bool eatEvents = false) { _tag = tag; _eat = eatEvents; }
            List<string> Log => _hsm.GetUser();
            public override void Enter() => Log.Add("enter " + _tag);
            public override void Exit() => Log.Add("exit " + _tag);
            public override bool Event(int ev, int arg1, string arg2) { Log.Add($"event {_tag} {ev}"); return _eat; }
        }

        [Fact]
        public void NestedStatesSwitchOnTheNextUpdate()
        {
            var log = new List<string>();
            var hsm = new HSM<List<string>>();
            hsm.setUser(log);
            hsm.AddState("idle", new LogState("idle"));
            var move = hsm.AddState("move", new LogState("move"));
            move.addChild("walk", new LogState("walk"));
            move.addChild("run", new LogState("run"));

            // The first update enters the state added first. SetState takes effect only on the
            // following update, and entering move also enters its first child, walk.
            hsm.updateHSM();
            Assert.Equal("enter idle", log[0]);
            hsm.SetState("move");
            Assert.Equal(" > idle > ", hsm.GetHSMStateString());
            hsm.updateHSM();
            Assert.Equal(" > move > walk > ", hsm.GetHSMStateString());
            Assert.Equal(new[] { "enter idle", "exit idle", "enter move", "enter walk" }, log);

            // A child's SetNextState switches to its sibling on the next update. The tree string
            // marks active states with * and indents children by two spaces.
            hsm.GetState("move", "walk").SetNextState("run");
            hsm.updateHSM();
            Assert.Equal(" > move > run > ", hsm.GetHSMStateString());
            Assert.Equal("idle\nmove *\n  walk\n  run *\n", hsm.GetHSMStateTree());
        }

        [Fact]
        public void EventsGoTopDownUntilAStateTakesThem()
        {
            var log = new List<string>();
            var hsm = new HSM<List<string>>();
            hsm.setUser(log);
            var outer = hsm.AddState("outer", new LogState("outer"));
            outer.addChild("inner", new LogState("inner"));
            hsm.AddState("guard", new LogState("guard", eatEvents: true)).addChild("hidden", new LogState("hidden"));
            hsm.updateHSM();
            log.Clear();

            // The event reaches outer and then its child. Once guard is active, its true return
            // stops the event before it reaches hidden.
            hsm.SendEvent(1);
            Assert.Equal(new[] { "event outer 1", "event inner 1" }, log);
            hsm.SetState("guard");
            hsm.updateHSM();
            log.Clear();
            hsm.SendEvent(2);
            Assert.Equal(new[] { "event guard 2" }, log);
        }
    }

    public class SceneSingleton : SSingleton<SceneSingleton> { }
    public class AutoSingleton : SSingletonAuto<AutoSingleton> { }
    public class GlobalSingleton : SGlobalSingleton<GlobalSingleton> { }
    /// <summary>
    /// PureOne counts its SingletonDestroy calls, so the test below can tell whether the live
    /// instance was torn down.
    /// </summary>
    public class PureOne : PureSingleton<PureOne>
    {
        public int Destroyed;
        public override void SingletonDestroy() => Destroyed++;
    }

    public class SingletonTests : EngineTest
    {
        [Fact]
        public void ADuplicateSceneSingletonLosesItsComponent()
        {
            var first = new GameObject("first").AddComponent<SceneSingleton>();
            var second = new GameObject("second");
            second.AddComponent<SceneSingleton>();
            // After one frame the second object's component is removed and an error containing
            // duplicate singleton is logged, while the first component stays the instance.
            Frames(1);
            Assert.Same(first, SceneSingleton.Instance);
            Assert.Null(second.GetComponent<SceneSingleton>());
            Assert.Contains(Errors, e => e.Contains("duplicate singleton"));
        }

        [Fact]
        public void AutoSingletonIsCreatedOnFirstUse()
        {
            // First access creates an object named (singleton) followed by the type's full name,
            // and a destroyed duplicate does not replace it.
            var instance = AutoSingleton.Instance;
            Assert.Equal("(singleton) " + typeof(AutoSingleton), instance.gameObject.name);
            Assert.Same(instance, AutoSingleton.Instance);

            Object.Destroy(new GameObject("duplicate").AddComponent<AutoSingleton>().gameObject);
            Frames(1);
            Assert.Same(instance, AutoSingleton.Instance);
        }

        [Fact]
        public void GlobalSingletonLeavesTheSceneAndLocksAfterDestroy()
        {
            var instance = GlobalSingleton.Instance;
            // The global instance is not among the root objects of the active scene.
            Assert.Empty(UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects());
            Object.Destroy(new GameObject("duplicate").AddComponent<GlobalSingleton>().gameObject);
            Frames(1);
            Assert.False(GlobalSingleton.IsDestroy());
            Assert.Same(instance, GlobalSingleton.Instance);
            Object.Destroy(instance.gameObject);
            Frames(1);
            // After the instance itself is destroyed, IsDestroy turns true and Instance returns
            // null instead of building a new one. UnlockCreate then allows creation of the type
            // again.
            Assert.True(GlobalSingleton.IsDestroy());
            Assert.Null(GlobalSingleton.Instance);
            GlobalSingleton.UnlockCreate(typeof(GlobalSingleton));
        }

        [Fact]
        public void ACollectedExtraPureSingletonLeavesTheInstance()
        {
            var live = PureOne.Instance;
            ((System.Action)(() => new PureOne()))();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            Assert.Same(live, PureOne.Instance);
            Assert.Equal(0, live.Destroyed);
        }
    }
}

/*
 * Tests the flow helpers: process node trees, SActions chains, STasks executors, pooled micro
 * actions in passes, the scheduler and scene-scheduler callbacks, the S2StateMachine value, the
 * debug flag and value stores, the game-system runtime and the animator-driven StateController.
 * Most tests step frames with fixed deltas through Frames and then call each helper's update by
 * hand. Their expectations are therefore worked out from counts of updates and elapsed seconds.
 * Small helper types declared here record their calls into lists that the tests check afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace SYDENOR.Tests
{
    public class FlowTests : EngineTest
    {
        [Fact]
        public void ProcessNodesRunSequencesAndParallelsOverFrames()
        {
            var log = new List<string>();
            var process = new SProcessNode();
            var sequence = SProcessNode.CreateSequence();
            var a = SProcessNode.CreateAction();
            a._initNode = () => log.Add("a init");
            sequence.AddNode(a);
            sequence.AddNode(SProcessNode.CreateDebug("b"));
            sequence.AddNode(SProcessNode.CreateWaitTime(0.3f));
            int ticks = 0;
            var parallel = SProcessNode.CreateParallel();
            parallel.AddNode(sequence);
            // The update returns true on its second call, so the parallel keeps running until both
            // this node and the sequence are done.
            parallel.AddNode(new ActionNode { _updateNode = () => ++ticks >= 2 });
            process.GetRoot().AddNode(parallel);

            // After the first update, a has run its init but b has logged no init. b logs its
            // update only on the second call.
            process.updateProcessNode();
            Assert.Equal(new[] { "a init" }, log);
            Assert.DoesNotContain(Logs, l => l.Contains("OnNodeInit >> b"));
            process.updateProcessNode();
            Assert.Contains("OnNodeUpdate >> b", Logs);
            // 0.2 s is under the 0.3 s wait, so the parallel is still active. After 0.4 s more,
            // two updates finish it while the root stays active.
            Frames(2, 0.1f);
            process.updateProcessNode();
            Assert.True(parallel.IsNodeActive());
            Frames(4, 0.1f);
            process.updateProcessNode();
            process.updateProcessNode();
            Assert.False(parallel.IsNodeActive());
            Assert.True(process.IsRootActive());

            // Removing and re-adding the parallel restarts its sequence, so a runs its init a
            // second time.
            process.GetRoot().RemoveNode(parallel);
            process.GetRoot().AddNode(parallel);
            process.updateProcessNode();
            Assert.Equal(new[] { "a init", "a init" }, log);
        }

        [Fact]
        public void SActionsRunInOrderRepeatPauseCancelAndReset()
        {
            var log = new List<string>();
            int updates = 0;
            // The chain holds a once action, a 0.2 s wait, an update action that is done when its
            // counter turns even, and an action whose update never finishes and whose exit
            // receives a cancel flag.
            var handler = SActions.CreateActions(true,
                SActions.CreateActionOnce(() => log.Add("once")),
                SActions.CreateActionWait(0.2f),
                SActions.CreateActionUpdate(() => ++updates % 2 == 0),
                SActions.CreateAction(() => log.Add("enter"), () => false, cancel => log.Add("exit " + cancel)));
            handler.Update();
            Assert.Equal(new[] { "once" }, log);
            handler.Update();
            Frames(3, 0.1f);
            handler.Update();
            handler.Update();
            handler.Update();
            // By the third update after 0.3 s of frames, the update action has run exactly twice
            // and finished.
            Assert.Equal(2, updates);
            // While the handler is paused, an update runs nothing, so enter is logged only after
            // Resume.
            handler.Pause();
            handler.Update();
            Assert.Equal(new[] { "once" }, log);
            handler.Resume();
            handler.Update();
            // Cancel calls the exit with true and completes the handler. Reset then restarts the
            // chain from its first action, so once is logged again at index 3.
            handler.Cancel();
            Assert.Equal(new[] { "once", "enter", "exit True" }, log);
            Assert.True(handler.isCompleted);
            handler.Reset();
            handler.Update();
            Assert.Equal("once", log[3]);
            Assert.False(handler.isCompleted);

            var once = SActions.CreateActions(SActions.CreateActionOnce(() => log.Add("single")));
            once.Update();
            once.Update();
            Assert.True(once.isCompleted);
            once.Reset();
            once.Update();
            once.Cancel();
            Assert.True(once.isCompleted);
        }

        [Fact]
        public void TaskExecutorsRunEachTaskForm()
        {
            var log = new List<string>();
            var executor = STasks.CreateTaskExecutor();
            int frames = 0, ticks = 0;
            executor.AddAction(STasks.CreateUpdateTask(() => ++frames >= 3));
            // With 0.25 passed, the function of this never-finishing task runs once across the
            // five 0.1 s updates.
            executor.AddAction(STasks.CreateUpdateTask(() => { ticks++; return false; }, 0.25f));
            // With -1 and 2 passed, this task enters and later exits with false within the five
            // updates. Its exit comes before the delayed callback, which logs after 0.3 s.
            executor.AddAction(STasks.CreateTask(() => log.Add("enter"), () => false, i => log.Add("exit " + i), -1, 2));
            executor.AddAction(STasks.CreateDelayCallbackTask(() => { log.Add("delayed"); return false; }, 0.3f));
            var endless = STasks.CreateTask(null, () => false, i => log.Add("removed " + i));
            executor.AddAction(endless);
            for (int i = 0; i < 5; i++) { Frames(1, 0.1f); executor.UpdateTasks(); }
            Assert.Equal(new[] { "enter", "exit False", "delayed" }, log);
            Assert.Equal(1, ticks);
            // Only the interval task and the endless task remain, which gives the count of 2.
            Assert.Equal(2, executor.GetActioinCount());

            // Removing a task, or clearing the executor, calls the task's exit with true, and the
            // cleared task stops executing.
            executor.RemoveAction(endless);
            Assert.Equal("removed True", log[3]);
            executor.AddAction(endless);
            executor.ClearActions();
            Assert.Equal("removed True", log[4]);
            Assert.True(executor.IsEmpty());
            Assert.False(endless.isExecuting);
        }

        [Fact]
        public void TasksRemovedOrClearedDuringAnUpdateAreNotRunAgain()
        {
            var log = new List<string>();
            var executor = STasks.CreateTaskExecutor();
            int aRuns = 0, cRuns = 0;
            var a = STasks.CreateTask(null, () => { aRuns++; return false; }, i => log.Add("A " + i));
            executor.AddAction(a);
            executor.AddAction(STasks.CreateTask(null, () => true, i => log.Add("B " + i)));
            executor.AddAction(STasks.CreateTask(null, () => { executor.RemoveAction(a); return ++cRuns == 2; }, i => log.Add("C " + i)));
            // C removes a on every run and finishes on its second run. After two updates, a has
            // been removed before it ever ran, so aRuns is 0 and its exit gets true. B and C end
            // on their own with false.
            executor.UpdateTasks();
            executor.UpdateTasks();
            Assert.Equal(new[] { "A True", "B False", "C False" }, log);
            Assert.Equal(0, aRuns);
            Assert.True(executor.IsEmpty());

            executor.AddAction(STasks.CreateUpdateTask(() => false));
            // Clearing the executor from inside a task's update still leaves it empty afterwards.
            executor.AddAction(STasks.CreateUpdateTask(() => { executor.ClearActions(); return true; }));
            executor.UpdateTasks();
            Assert.True(executor.IsEmpty());
        }

        /// <summary>
        /// A test action that logs its init, end and cancel under Tag and calls Next on its second
        /// Action call. The static Log is cleared when the test starts, and Other is a separate
        /// type that the pool tracks on its own.
        /// </summary>
        public class Count : SMicroAction
        {
            public static List<string> Log = new List<string>();
            public string Tag;
            int _frames;
            public override void Init() { _frames = 0; Log.Add("init " + Tag); }
            public override void Action() { if (++_frames == 2) Next(); }
            public override void End() => Log.Add("end " + Tag);
            public override void Cancel() => Log.Add("cancel " + Tag);
        }
        public class Other : Count { }

        [Fact]
        public void MicroActionsRunQueuedPerPassAndGoBackToThePool()
        {
            Count.Log.Clear();
            Place<SMicroActionPool>("Pool");
            var pool = SMicroActionPool.Instance;
            var actions = new SMicroActions(pool);
            // Two passes are created, 0 and 1. first and second queue in pass 0 and side in pass
            // 1, so FindAction returns the head of pass 0.
            actions.CreatePass(2);
            var first = pool.ObtainAction<Count>(); first.Tag = "first";
            var second = pool.ObtainAction<Count>(); second.Tag = "second";
            var side = pool.ObtainAction<Other>(); side.Tag = "side";
            actions.PushAction(first);
            actions.PushAction(second);
            actions.PushAction(side, 1);
            Assert.Same(first, actions.FindAction<Count>());
            Assert.Equal("pass : 0 >\n  Count\n  Count\npass : 1 >\n  Other\n", actions.GetSActions());

            // Each pass runs only its head. The first update inits first and side, and the second
            // update ends both and inits second. ObtainCount then counts what is still out of the
            // pool: second for Count and nothing for Other.
            actions.UpdateActions();
            actions.UpdateActions();
            Assert.Equal(new[] { "init first", "init side", "end first", "init second", "end side" }, Count.Log);
            Assert.Equal(1, pool[typeof(Count)].ObtainCount);
            Assert.Equal(0, pool[typeof(Other)].ObtainCount);

            // Clearing ends and then cancels the running second action and returns it to the pool.
            // RemoveAction cancels the Other in pass 1 and returns it too.
            actions.ClearActions();
            Assert.Equal(new[] { "end second", "cancel second" }, Count.Log.GetRange(5, 2));
            Assert.Equal(0, pool[typeof(Count)].ObtainCount);
            actions.PushAction(pool.ObtainAction<Other>(), 1);
            actions.RemoveAction<Other>(1);
            Assert.Null(actions.FindAction<Other>(1));
            Assert.Equal("cancel side", Count.Log[Count.Log.Count - 1]);
            Assert.Equal(0, pool[typeof(Other)].ObtainCount);
        }

        [Fact]
        public void SchedulerRetriesStepsAndRemovesTasksByKey()
        {
            Scheduler.UnlockCreate(typeof(Scheduler));
            var scheduler = Scheduler.Instance;
            var log = new List<string>();
            int tries = 0;
            // A sequence task retries its current step each frame until the step returns true,
            // then moves on to the next step. Here load's first step succeeds on its second try,
            // so loaded logs in the third frame. spin removes itself while running and so runs
            // once, while idle runs every frame.
            scheduler.AddSequenceTask("load", () => ++tries >= 2, () => { log.Add("loaded"); return true; });
            scheduler.AddSequenceTask("spin", () => { log.Add("spin"); scheduler.RemoveTask("spin"); return false; });
            scheduler.AddSequenceTask("idle", () => { log.Add("idle"); return false; });
            Frames(4);
            Assert.Equal(new[] { "idle", "spin", "idle", "idle", "loaded", "idle" }, log);

            scheduler.RemoveTask("idle");
            // clear empties the scheduler and then tries to add late while tasks are running,
            // which logs the error checked below. other logs once and nothing runs in the next two
            // frames, so the log grows to seven entries.
            scheduler.AddSequenceTask("clear", () => { scheduler.ClearTask(); scheduler.AddSequenceTask("late", () => true); return false; });
            scheduler.AddSequenceTask("other", () => { log.Add("other"); return false; });
            Frames(1);
            Frames(2);
            Assert.Equal("other", log[6]);
            Assert.Equal(7, log.Count);
            Assert.Contains(Errors, e => e.Contains("执行过程中不能添加新任务"));
        }

        [Fact]
        public void SceneSchedulerRunsEachKindOfAction()
        {
            var log = new List<string>();
            var go = new GameObject("Scheduler");
            go.SetActive(false);
            var scheduler = go.AddComponent<SceneScheduler>();
            scheduler.AddAwakeAction(() => log.Add("awake"));
            scheduler.AddUpdateAction(() => log.Add("update"));
            scheduler.AddFixUpdateAction(() => log.Add("fixed"));
            scheduler.AddLateUpdateAction(() => log.Add("late"));
            scheduler.AddDestroyAction(() => log.Add("destroy"));
            go.SetActive(true);
            Assert.Same(scheduler, SceneScheduler.Instance);
            // The 0.02 s frame runs fixed, update and late in that order. The 0.001 s frame runs
            // no fixed step. The destroy action comes after that frame's update and late calls,
            // because Object.Destroy takes effect at the end of the frame.
            Frames(1, 0.02f);
            Object.Destroy(go);
            Frames(1, 0.001f);
            Assert.Equal(new[] { "awake", "fixed", "update", "late", "update", "late", "destroy" }, log);
        }

        public class Fader : MonoBehaviour
        {
            public S2StateMachine Machine = new S2StateMachine();
            void FixedUpdate() => Machine.UpdateState();
        }

        [Fact]
        public void S2StateMachineRisesAndFallsAtItsRateInFixedUpdate()
        {
            var machine = new GameObject("Fader").AddComponent<Fader>().Machine;
            // The value rises at 2 per second from 0, so 0.1 s gives 0.2, and 0.45 s more stops at
            // 1. Falling for 0.1 s gives 0.8. Init toward 0 restarts from 1, so one 0.05 s frame
            // lands near 0.9, not near 0.7.
            machine.Init(S2StateMachine.ST_To_1, 2f);
            Frames(2, 0.05f);
            Assert.Equal(0.2f, machine.currentStateValue, 3);
            Frames(9, 0.05f);
            Assert.Equal(1f, machine.currentStateValue);
            machine.ChangeState_0();
            Frames(2, 0.05f);
            Assert.Equal(0.8f, machine.currentStateValue, 3);
            machine.Init(S2StateMachine.ST_To_0, 2f);
            Frames(1, 0.05f);
            Assert.InRange(machine.currentStateValue, 0.85f, 0.95f);
        }

        [Fact]
        public void DebugFlagsAndValues()
        {
            var flags = SDebugFlags.Instance;
            // Both stores are reached through static instances, so each is cleared first. Toggling
            // an absent flag whose default is true sets it to false, and toggling again sets it to
            // true. GetFlag returns the given default for a missing name, and SValues.GetFlag
            // returns false.
            flags.ClearAllFlags();
            flags.ToggleFlag("gizmos", true);
            Assert.False(flags.GetFlag("gizmos", true));
            flags.ToggleFlag("gizmos");
            Assert.True(flags.GetFlag("gizmos"));
            Assert.True(flags.GetFlag("missing", true));

            var values = SValues.Instance;
            values.ClearValues();
            values.SetFloat("speed", 2.5f);
            values.SetObject("name", "hero");
            values.SetFlag("boss", true);
            Assert.Equal(2.5f, values.GetFlost("speed"));
            Assert.Equal("hero", values.GetObject<string>("name"));
            Assert.True(values.GetFlag("boss") && values.FloatContains("speed") && !values.ObjContains("hp"));
            Assert.False(values.GetFlag("none"));
        }
    }
}

namespace SYDENOR.Tests
{
    /// <summary>
    /// The two bools choose which loop drives a system. This one, marked false then true, gets
    /// update calls and no fixed calls. WaveSystem below, marked the other way and with the Scene
    /// lifecycle, gets fixed calls and no update calls.
    /// </summary>
    [GameSystemMark(GameSystemMark.LifecycleMode.Game, false, true)]
    public class ScoreSystem : IGameSystem
    {
        public List<string> Log = new List<string>();
        public void InitSystem() => Log.Add("init");
        public void DestroySystem() => Log.Add("destroy");
        public void UpdateSystem() => Log.Add("update");
        public void FixedUpdateSystem() => Log.Add("fixed");
        public void HandleEvent(string ev, object[] args) => Log.Add(ev + " " + args[0]);
    }

    [GameSystemMark(GameSystemMark.LifecycleMode.Scene, true, false)]
    public class WaveSystem : ScoreSystem { }

    /// <summary>
    /// The three systems share one static Order log. With priorities 9, 5 and 1, init, update and
    /// events all run from the highest priority down.
    /// </summary>
    [GameSystemMark(GameSystemMark.LifecycleMode.Game, false, true, priority = 5)]
    public class Mid5 : IGameSystem
    {
        public static List<string> Order = new List<string>();
        public void InitSystem() => Order.Add("init " + GetType().Name);
        public void DestroySystem() { }
        public void UpdateSystem() => Order.Add("update " + GetType().Name);
        public void FixedUpdateSystem() { }
        public void HandleEvent(string ev, object[] args) => Order.Add(ev + " " + GetType().Name);
    }

    [GameSystemMark(GameSystemMark.LifecycleMode.Game, false, true, priority = 1)]
    public class Low1 : Mid5 { }

    [GameSystemMark(GameSystemMark.LifecycleMode.Game, false, true, priority = 9)]
    public class Top9 : Mid5 { }

    public class GameSystemTests : EngineTest
    {
        [Fact]
        public void RuntimeCreatesMarkedSystemsAndDrivesThem()
        {
            var systems = GameSystems.instance;
            systems.StartGameSystemRuntime();
            var score = systems.GetSystem<ScoreSystem>();
            var wave = systems.GetSystem<WaveSystem>();
            Frames(1, 0.02f);
            systems.SendSystemEvent("hit", new object[] { 3 });
            Assert.Equal(new[] { "init", "update", "hit 3" }, score.Log);
            Assert.Equal(new[] { "init", "fixed", "hit 3" }, wave.Log);
            Assert.True(SUtils.FindInSceneRootNode("GameSystemRuntime"));
            Assert.Equal(new[] { "init Top9", "init Mid5", "init Low1", "update Top9", "update Mid5", "update Low1", "hit Top9", "hit Mid5", "hit Low1" },
                Mid5.Order.GetRange(0, 9));

            // Starting the runtime a second time logs an error instead of making another runtime
            // object.
            systems.StartGameSystemRuntime();
            Assert.Contains(Errors, e => e.Contains("GameSystemRuntime exists"));
            // After a reset, a new runtime object makes WaveSystem, which has the Scene lifecycle,
            // log destroy and then init again. The Game-lifecycle ScoreSystem keeps its three
            // entries. Asking for the interface type finds no system.
            Engine.Reset();
            new GameObject().AddComponent<GameSystemRuntime>();
            Assert.Equal(new[] { "init", "fixed", "hit 3", "destroy", "init" }, wave.Log);
            Assert.Equal(3, score.Log.Count);
            Assert.Null(systems.GetSystem<IGameSystem>());
        }
    }

    public class PlayerState : StateBase
    {
        public override int OnActionTrans(Animator animator, AnimatorStateInfo stateInfo, int input)
        {
            // Splits the input into its tens digit and its units digit over ten, so 12 calls
            // UpdateEvents(1, 0.2f). The method returns the input when the animator state passed
            // in has this state's name, and -1 otherwise.
            UpdateEvents(input / 10, (input % 10) / 10f);
            return stateInfo.IsName(_name) ? input : -1;
        }
    }

    public class StateControllerTests : EngineTest, StateController.StateListener
    {
        readonly List<string> _log = new List<string>();
        void StateController.StateListener.OnStateEnter(StateBase state) => _log.Add("enter " + state._name);
        void StateController.StateListener.OnStateExit(StateBase state) => _log.Add("exit " + state._name);
        void StateController.StateListener.OnStateEvent(StateBase state, int ev, object arg) { }

        static PlayerState State(string name)
        {
            var s = ScriptableObject.CreateInstance<PlayerState>();
            s._name = name;
            return s;
        }

        [Fact]
        public void ControllerFollowsAnimatorStatesAndFiresTimedEvents()
        {
            var go = new GameObject("Hero");
            go.SetActive(false);
            var animator = go.AddComponent<Animator>();
            PlayerState idle = State("idle"), run = State("run"), aim = State("aim");
            // Layer 0 holds idle and run, and layer 1 holds aim and a rest state with no
            // StateBase. The checker's play name starts layer 0 in run, and layer 1 starts in aim.
            Engine.AddAnimatorLayer(animator, ("idle", new StateBase[] { idle }), ("run", new StateBase[] { run }));
            Engine.AddAnimatorLayer(animator, ("aim", new StateBase[] { aim }), ("rest", new StateBase[0]));
            var checker = go.AddComponent<AnimaChecker>();
            checker._playAnimName = "run";
            go.SetActive(true);

            var controller = new StateController(checker, animator);
            controller.SetStateListener(this);
            Frames(1);
            Assert.Equal(new[] { "enter run", "enter aim" }, _log);
            Assert.Equal("layer 0 : run\nlayer 1 : aim\n", controller.getStateControllerStatus());
            Assert.Equal(12, controller.CallStateTrans(12));
            Assert.Equal(12, controller.CallStateTrans(12, 1));
            Assert.Equal(12, controller.CallStateTransAll(12, 1));
            Assert.Same(aim, controller.GetCurrentState(1));
            // Moving layer 1 to rest leaves it with no StateBase, so its current state is null and
            // a transition call on that layer returns 0.
            aim.changeState("rest", 1);
            Frames(1);
            Assert.Null(controller.GetCurrentState(1));
            Assert.Equal(0, controller.CallStateTrans(12, 1));

            run.changeState("idle");
            Frames(1);
            // exit run is the fourth entry, after the one logged when layer 1 left aim.
            Assert.Equal("exit run", _log[3]);
            Assert.Same(idle, controller.GetCurrentState(0));

            var fired = new List<float>();
            var events = new StateEvents<StateEvent, string>();
            events.InitData(true, new[] { new StateEvent { _eventTime = 0.1f }, new StateEvent { _eventTime = 0.5f } });
            events.SetEventsHandler((e, user) => fired.Add(e._eventTime));
            idle.SetStateEvents(events);
            idle.changeState("idle");
            Frames(1);
            // Input 2 passes time 0.2 and fires the 0.1 event, and 6 passes 0.6 and fires 0.5.
            // Input 10 moves the first argument to 1 at time 0, and 12 then passes 0.2 again, so
            // the 0.1 event fires a second time.
            controller.CallStateTrans(2);
            Assert.Equal(new[] { 0.1f }, fired);
            controller.CallStateTrans(6);
            controller.CallStateTrans(10);
            controller.CallStateTrans(12);
            Assert.Equal(new[] { 0.1f, 0.5f, 0.1f }, fired);
        }
    }
}

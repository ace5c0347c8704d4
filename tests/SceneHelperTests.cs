/*
 * Covers scene helper components: SCatcher selecting transforms and running batch processors, the
 * grid generator, SPath, transform binding and child control, delayed actions, the free camera,
 * sprite effects, SFX, debug drawing and cube meshes. The three small components at the top record
 * what the helpers call on them, and the assertions read those records back. Time moves through
 * Frames, whose second argument acts as the seconds per frame in every expected number. Engine
 * supplies prefabs, resources, input state and the recorded gizmo boxes.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace SYDENOR.Tests
{
    /// <summary>
    /// Batch processor that records one entry per call: the catcher's name plus the string argument
    /// of the running cell.
    /// </summary>
    public class CountBatch : SCatchBatchProcess
    {
        public List<string> Calls = new List<string>();
        public override void OnBatchProcessing(SCatcher catcher, string argString, bool argBool, Vector3 argFloats) => Calls.Add(catcher.name + " " + argString);
    }

    /// <summary>
    /// Records the order in which the child-control hooks fire.
    /// </summary>
    public class Follower : SChildInvControl
    {
        public List<string> Log = new List<string>();
        public override void OnControlStart() => Log.Add("start");
        public override void OnControlUpdate() => Log.Add("update");
        public override void OnControlStop() => Log.Add("stop");
    }

    /// <summary>
    /// Counts OnDelayAction calls. The method is private, so the count only moves when something on
    /// the same object invokes it by name.
    /// </summary>
    public class DelayListener : MonoBehaviour
    {
        public int Calls;
        void OnDelayAction() => Calls++;
    }

    public class SceneHelperTests : EngineTest
    {
        static GameObject Child(string name, Transform parent, string tag = "Untagged")
        {
            var go = new GameObject(name) { tag = tag };
            go.transform.SetParent(parent);
            return go;
        }

        [Fact]
        public void CatcherCatchesByEachConditionAndRunsBatchesOnAwake()
        {
            var batch = ScriptableObject.CreateInstance<CountBatch>();
            // The hierarchy is Catcher → door_1 (tag Door) → door_2 (BoxCollider), plus Catcher →
            // window (SPath). Both setup flags ask the catcher to act on Awake.
            var catcher = Place<SCatcher>("Catcher", c =>
            {
                var door = Child("door_1", c.transform, "Door");
                Child("door_2", door.transform).AddComponent<BoxCollider>();
                Child("window", c.transform).AddComponent<SPath>();
                c._awakeRunCatch = true;
                c._conds = new[] { new SCatcher.CatchCond { _type = SCatcher.CatchCondType.NameStartWith, _argString = "door" } };
                c._batchProcess = new[] { new SCatcher.BatchProcessingCell { _batchProcess = batch, _awakeExecuteFlag = true, _argStrings = "go" },
                    new SCatcher.BatchProcessingCell { _batchProcess = batch } };
            });
            // Without recursion only direct children are tested, so door_2 is missed. Only the
            // cell with _awakeExecuteFlag runs on Awake, passing its _argStrings value go.
            Assert.Equal(new[] { "door_1" }, System.Array.ConvertAll(catcher._results, t => t.name));
            Assert.Equal(new[] { "Catcher go" }, batch.Calls);

            catcher._recursion = true;
            catcher.Catch();
            // With recursion the deeper door_2 is listed before its parent door_1.
            Assert.Equal(new[] { "door_2", "door_1" }, System.Array.ConvertAll(catcher._results, t => t.name));
            SCatcher.CatchCond Cond(SCatcher.CatchCondType type, string arg) => new SCatcher.CatchCond { _type = type, _argString = arg };
            // Each condition type on its own must pick exactly one object. The component
            // conditions take the full type name, namespace included.
            var expected = new Dictionary<SCatcher.CatchCond, string>
            {
                [Cond(SCatcher.CatchCondType.ByName, "window")] = "window",
                [Cond(SCatcher.CatchCondType.ByTag, "Door")] = "door_1",
                [Cond(SCatcher.CatchCondType.NameContains, "_2")] = "door_2",
                [Cond(SCatcher.CatchCondType.ByUnityComponent, "UnityEngine.BoxCollider")] = "door_2",
                [Cond(SCatcher.CatchCondType.ByCustomComponent, "SYDENOR.SPath")] = "window",
            };
            foreach (var pair in expected)
            {
                catcher._conds = new[] { pair.Key };
                catcher.Catch();
                Assert.Equal(pair.Value, Assert.Single(catcher._results).name);
            }
            // An unknown type name yields an empty result rather than an exception.
            catcher._conds = new[] { Cond(SCatcher.CatchCondType.ByUnityComponent, "UnityEngine.Nothing") };
            catcher.Catch();
            Assert.Empty(catcher._results);

            var other = new GameObject("Other");
            Child("door_9", other.transform);
            catcher._conds = new[] { Cond(SCatcher.CatchCondType.NameStartWith, "door") };
            catcher._recursion = false;
            catcher._catchType = SCatcher.CatchType.SpecifiedTransform;
            catcher._targetRoots = new[] { other.transform };
            catcher.Catch();
            Assert.Equal("door_9", Assert.Single(catcher._results).name);
            // SceneRoot tests the direct children of each scene root, so door_1 under Catcher and
            // door_9 under Other both match.
            catcher._catchType = SCatcher.CatchType.SceneRoot;
            catcher.Catch();
            Assert.Equal(2, catcher._results.Length);
            // Running the second cell by index adds one call, for a total of two.
            catcher.BatchProcess(1);
            Assert.Equal(2, batch.Calls.Count);
        }

        [Fact]
        public void GeneratorLaysCopiesOnAGrid()
        {
            var src = Engine.NewPrefab("Rock");
            // A 2 by 3 grid gives six copies, each named like the source without a Clone suffix.
            var gen = Place<SceneObjectGenrator>("Gen", g => { g._srcObject = src; g.countX = 2; g.countZ = 3; g.count = -1; g.cell_x = 1; g.cell_y = 2; });
            Frames(1);
            Assert.Equal(6, gen.transform.childCount);
            Assert.Equal("Rock", gen.transform.GetChild(5).name);
            // The sixth copy sits one cell_x step of 1 along negative x and two cell_y steps of 2
            // along z, giving (-1, 0, 4).
            Assert.Equal(new Vector3(-1, 0, 4), gen.transform.GetChild(5).localPosition);
        }

        [Fact]
        public void PathPointsFaceTheNextPoint()
        {
            var path = Place<SPath>("Path", p =>
            {
                p._loop = true;
                // The points are (0,0,0), (0,0,2) and (2,0,2). _loop makes the last point face
                // back toward the first.
                foreach (var pos in new[] { Vector3.zero, new Vector3(0, 0, 2), new Vector3(2, 0, 2) })
                {
                    var point = Child("p", p.transform).transform;
                    point.position = pos;
                    p._points.Add(point);
                }
            });
            Assert.True(new Vector3(0, 0, 1) == path.GetForward(0));
            Assert.True(new Vector3(1, 0, 0) == path.GetForward(1));
            // Point 2 looks toward point 0 along (-2, 0, -2), normalised. These use Unity's
            // approximate == for vectors, which tolerates the rounding in normalized.
            Assert.True(new Vector3(-1, 0, -1).normalized == path.GetForward(2));
            Assert.True(new Vector3(0, 1, 3) == path.GetOffsetPoint(1, new Vector3(0, 0, 1), new Vector3(-1, 1, 0)));
            // add_point appends a child named by its index, point_3, and remove_point takes one
            // back off the hierarchy.
            path.add_point();
            Assert.Equal(4, path.pathLength);
            Assert.Equal("point_3", path.lastPoint.name);
            path.remove_point();
            Assert.Equal(3, path.transform.childCount);
        }

        [Fact]
        public void BindingChildrenAndDelayedActions()
        {
            var target = new GameObject("Hero").transform;
            // The bind finds its target by the name Hero and keeps the offset, so a target at
            // (3,0,0) puts the camera at (3,5,-5).
            var bind = Place<SBindTransform>("Camera", b => { b._findByName = "Hero"; b._offset = new Vector3(0, 5, -5); });
            target.position = new Vector3(3, 0, 0);
            Frames(1, 0.02f);
            Assert.Equal(new Vector3(3, 5, -5), bind.transform.position);
            // With _onlyX only the target's x is followed. The y and z of (4,9,9) are ignored,
            // leaving (4,5,-5).
            bind._onlyX = true;
            target.position = new Vector3(4, 9, 9);
            Frames(1, 0.02f);
            Assert.Equal(new Vector3(4, 5, -5), bind.transform.position);

            var follower = new GameObject("f").AddComponent<Follower>();
            // The reparent and rename have taken effect by the next frame. RemoveFromParent then
            // runs the stop hook and the follower is destroyed, which Unity's null check on
            // follower confirms.
            follower.AddToParent(target, "Pet");
            Frames(1);
            Assert.Equal(target, follower.transform.parent);
            Assert.Equal("Pet", follower.name);
            follower.RemoveFromParent();
            Frames(1);
            Assert.Equal(new[] { "start", "update", "stop" }, follower.Log);
            Assert.False(follower);

            // All three wait 0.5 s. At 0.1 s per frame, 0.4 s is too early and 0.6 s is late
            // enough. The Destroy action removes doomed, while _inPool keeps pooled alive.
            var message = Place<SDelayAction>("msg", d => { d._delayTime = 0.5f; d.gameObject.AddComponent<DelayListener>(); });
            var doomed = Place<SDelayAction>("doomed", d => { d._delayTime = 0.5f; d._actionType = SDelayAction.ActionType.Destroy; });
            var pooled = Place<SDelayAction>("pooled", d => { d._delayTime = 0.5f; d._actionType = SDelayAction.ActionType.Destroy; d._inPool = true; });
            Frames(4, 0.1f);
            Assert.Equal(0, message.GetComponent<DelayListener>().Calls);
            Frames(2, 0.1f);
            Assert.Equal(1, message.GetComponent<DelayListener>().Calls);
            Assert.False(doomed);
            Assert.True(pooled);
            // TriggerDelayAction starts the wait again, so another 0.6 s gives a second call.
            message.TriggerDelayAction();
            Frames(6, 0.1f);
            Assert.Equal(2, message.GetComponent<DelayListener>().Calls);
        }

        [Fact]
        public void FreeCameraMovesAndTurnsWithKeys()
        {
            var cam = new GameObject("Cam").AddComponent<SFreeCameraController>();
            Frames(1);
            // The controller has locked the cursor after its first frame.
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Engine.PressKey(KeyCode.UpArrow);
            Frames(10, 0.1f);
            // One second of Up moves z to 4.8, an average of 0.48 per 0.1 s frame. The next frame
            // with Shift adds 1.44, three times that.
            Assert.Equal(4.8f, cam.transform.position.z, 3);
            Engine.PressKey(KeyCode.LeftShift);
            Frames(1, 0.1f);
            Assert.Equal(6.24f, cam.transform.position.z, 3);
            Engine.ReleaseKey(KeyCode.UpArrow);
            Engine.ReleaseKey(KeyCode.LeftShift);
            // In one 0.5 s frame, O raises y by 2 and a Mouse X axis of 1 turns the yaw by 45
            // degrees.
            Engine.PressKey(KeyCode.O);
            Engine.SetAxis("Mouse X", 1);
            Frames(1, 0.5f);
            Assert.Equal(2f, cam.transform.position.y, 3);
            Assert.Equal(45f, cam.transform.eulerAngles.y, 2);
            // Pressing mouse button 0 shows the cursor again.
            Engine.PressMouseButton(0);
            Frames(1);
            Assert.True(Cursor.visible);
        }

        static Sprite Frame(string name)
        {
            // The sprites only need distinct identities, because the texture content is never
            // read.
            var s = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
            s.name = name;
            return s;
        }

        [Fact]
        public void EffectPlaysItsFramesThenLeaves()
        {
            Sprite[] frames = { Frame("f0"), Frame("f1") };
            // Two frames of 0.1 s each are played twice with a start scale of 2, all set through
            // private fields.
            var effect = Place<SEffectPlay>("fx", e =>
            {
                Set(e, "_effectImages", frames);
                Set(e, "_playIntervalSecond", 0.1f);
                Set(e, "_playTimes", 2);
                Set(e, "StartScale", 2f);
            });
            var renderer = effect.GetComponent<SpriteRenderer>();
            Assert.Same(frames[0], renderer.sprite);
            // After 0.12 s the second frame is showing.
            Frames(6, 0.02f);
            Assert.Same(frames[1], renderer.sprite);
            Assert.Equal(2f, effect.transform.localScale.x);
            effect.pause();
            // While the effect is paused, 0.4 s pass without the frame advancing.
            Frames(20, 0.02f);
            Assert.Same(frames[1], renderer.sprite);
            effect.resume();
            // Counting only unpaused time, 0.12 s plus 0.4 s passes the 0.4 s that two plays of
            // two 0.1 s frames take, so the effect has destroyed itself.
            Frames(20, 0.02f);
            Assert.False(effect);

            // With _inPool and a single play, the effect deactivates instead of being destroyed
            // once it finishes.
            var pooled = Place<SEffectPlay>("pooled", e => { Set(e, "_effectImages", frames); Set(e, "_playTimes", 1); e._inPool = true; });
            Frames(5, 0.02f);
            Assert.False(pooled.gameObject.activeSelf);
        }

        [Fact]
        public void SFXDeactivatesWhenItsClipEnds()
        {
            // 44100 samples at 44100 Hz make a one-second clip.
            var clip = AudioClip.Create("boom", 44100, 1, 44100, false);
            var sfx = Place<SFX>("sfx", s => s._audioSource = s.GetComponent<AudioSource>());
            sfx.Play(clip, 0.5f);
            Frames(5, 0.1f);
            // Playback pauses at 0.5 s, and the following paused second must not count toward the
            // clip's end.
            sfx.SetPause(true);
            Frames(10, 0.1f);
            Assert.True(sfx.gameObject.activeSelf);
            sfx.SetPause(false);
            // After 0.9 s of playback the object is still active. Three more frames reach 1.2 s,
            // past the clip's end, and it deactivates.
            Frames(4, 0.1f);
            Assert.True(sfx.gameObject.activeSelf);
            Frames(3, 0.1f);
            Assert.False(sfx.gameObject.activeSelf);
        }

        [Fact]
        public void DebugLinesCubesAndGizmos()
        {
            var line = Engine.NewPrefab("DebugLine");
            line.AddComponent<LineRenderer>();
            line.AddComponent<SDebugLine>();
            // The debug helpers load their prefabs from these resource paths, so the paths are
            // registered before any Create call.
            Engine.PutResource("DebugDraw/DebugLine", line);
            Engine.PutResource("Prefab/DebugCube", Engine.NewPrefab("DebugCube"));

            // A two-point line has two positions with the end point last. The 0.3 s line is gone
            // once 0.5 s has passed, while a three-point array gives three positions.
            var drawn = SDebugLine.Create(Vector3.zero, new Vector3(1, 2, 3), 0.3f);
            var renderer = drawn.GetComponent<LineRenderer>();
            Assert.Equal(2, renderer.positionCount);
            Assert.Equal(new Vector3(1, 2, 3), renderer.GetPosition(1));
            Assert.Equal(3, SDebugLine.Create(new[] { Vector3.zero, Vector3.one, Vector3.up }).GetComponent<LineRenderer>().positionCount);
            Frames(5, 0.1f);
            Assert.False(drawn);

            var parent = new GameObject("parent").transform;
            parent.position = new Vector3(0, 3, 0);
            // The cube takes the parent's world position and uses the given size as its local
            // scale.
            var cube = SDebugCube.CreateCube(parent, new Vector3(2, 2, 2));
            Assert.Equal(parent.position, cube.position);
            Assert.Equal(new Vector3(2, 2, 2), cube.localScale);

            var box = new GameObject("box");
            box.transform.position = new Vector3(1, 0, 0);
            box.transform.localScale = new Vector3(2, 2, 2);
            // The expected gizmo centre is (1,2,0): the collider centre (0,1,0) scaled by 2, plus
            // the position (1,0,0). Its size is the unit collider times the scale of 2.
            box.AddComponent<BoxCollider>().center = new Vector3(0, 1, 0);
            var visible = box.AddComponent<SPhysicsVisible>();
            Set(visible, "_color", SColorEnum.Red);
            var flat = new GameObject("flat");
            // A 2D box of size (3,1) is expected with z = 0, in blue.
            flat.AddComponent<BoxCollider2D>().size = new Vector2(3, 1);
            Set(flat.AddComponent<SPhysicsVisible2D>(), "_color", SColorEnum.Blue);
            var zone = new GameObject("zone").AddComponent<SBoxEditor>();
            // The box editor draws twice its half size, (2,4,6), in white.
            zone._halfSize = new Vector3(1, 2, 3);
            Frames(1);
            Assert.Contains((Color.red, new Vector3(1, 2, 0), new Vector3(2, 2, 2)), Engine.GizmoDrawings);
            Assert.Contains((Color.blue, Vector3.zero, new Vector3(3, 1, 0)), Engine.GizmoDrawings);
            Assert.Contains((Color.white, Vector3.zero, new Vector3(2, 4, 6)), Engine.GizmoDrawings);
            Assert.Equal(Color.yellow, SColor.GetColor(SColorEnum.Yellow));
        }

        [Fact]
        public void MeshCubeTakesSpriteUVsPerFace()
        {
            var mesh = new Mesh();
            // Six faces of four vertices give 24 vertices, and 12 triangles of 3 indices give 36.
            // Corners sit at plus or minus half the size, (1,2,3).
            SMeshUtils.CreateCube(mesh, new Vector3(2, 4, 6));
            Assert.Equal(24, mesh.vertices.Length);
            Assert.Equal(36, mesh.triangles.Length);
            Assert.Equal(new Vector3(1, -2, -3), mesh.vertices[0]);
            Assert.Equal(new Vector3(-1, 2, 3), mesh.vertices[4 + 3]);

            var sheet = new Texture2D(100, 100);
            var sprites = new Sprite[6];
            // On the 100 by 100 sheet, sprite i covers u from i/10 to (i+1)/10 and v from 0.5 to
            // 0.7. So uvs[0] is sprite 0's (0.1, 0.5), uvs[5] is sprite 1's (0.2, 0.5), and
            // uvs[20] is sprite 5's corner (0.5, 0.7).
            for (int i = 0; i < 6; i++) sprites[i] = Sprite.Create(sheet, new Rect(i * 10, 50, 10, 20), Vector2.zero);
            SMeshUtils.SetSpriteToCube(mesh, sprites);
            var uvs = new List<Vector2>();
            mesh.GetUVs(0, uvs);
            Assert.Equal(new Vector2(0.1f, 0.5f), uvs[0]);
            Assert.Equal(new Vector2(0.2f, 0.5f), uvs[4 + 1]);
            Assert.Equal(new Vector2(0.5f, 0.7f), uvs[20 + 0]);

            // The plane uses one sprite, and vertex 1 lands on sprite 3's corner (0.4, 0.5).
            SMeshUtils.SetSpriteToPlane(mesh, sprites[3]);
            mesh.GetUVs(0, uvs);
            Assert.Equal(new Vector2(0.4f, 0.5f), uvs[1]);
        }
    }
}

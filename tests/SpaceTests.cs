/*
 * Checks spatial queries and movement: AIHelper target searches and raycasts, GameBroadcast shape
 * broadcasts, sector checks, SVolume priority switching through SVolumeManager, ground distance,
 * and the Locomotion action system. The constructor names layers 8, 9, 12 and 13 so
 * LayerMask.GetMask can resolve Player, Enemy, Glass and Wall. Box places box colliders for the
 * physics queries to hit, and Receiver logs volume events and broadcast messages as strings for
 * comparison. The Locomotion tests step time with Frames and compare positions against speed times
 * elapsed seconds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace SYDENOR.Tests
{
    /// <summary>
    /// Implements the volume receiver interface and also has a private OnHit that takes the
    /// broadcast arguments as an array. Each log line holds the event name with the volume's name,
    /// or the first argument.
    /// </summary>
    public class Receiver : MonoBehaviour, SVolumeReceiver
    {
        public List<string> Log = new List<string>();
        public void OnVolumeEvent(SVolumeEvents ev, SVolume volume) => Log.Add(ev + " " + volume.name);
        void OnHit(object[] args) => Log.Add("hit " + args[0]);
    }

    public class SpaceTests : EngineTest
    {
        public SpaceTests()
        {
            Engine.NameLayer(8, "Player");
            Engine.NameLayer(9, "Enemy");
            Engine.NameLayer(12, "Glass");
            Engine.NameLayer(13, "Wall");
        }

        /// <summary>
        /// The default size is one unit, so a box placed at x reaches half a unit either side,
        /// which sets the face positions used in later distances.
        /// </summary>
        static GameObject Box(string name, Vector3 pos, int layer = 0, bool trigger = false, string tag = "Untagged", Vector3? size = null)
        {
            var go = new GameObject(name) { layer = layer, tag = tag };
            go.transform.position = pos;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = trigger;
            box.size = size ?? Vector3.one;
            return go;
        }

        [Fact]
        public void AIHelperFindsTargetsOnLayersWithConditionAndSight()
        {
            // Layer roles come from names in the config, which must match the layers named in the
            // constructor.
            AIHelper.InitByAIConf(new AIConf { LayerEnemy = "Enemy", LayerPlayer = "Player", LayerSearchTarget = "Glass", LayerInteraction = "Wall" });
            var user = Box("user", Vector3.zero, 9);
            var near = Box("near", new Vector3(3, 0, 0), 9).transform;
            var far = Box("far", new Vector3(0, 0, 5), 9).transform;
            var player = Box("player", new Vector3(-2, 0, 0), 8).transform;

            // Within radius 4, only player, 2 away, is on the Player layer.
            Assert.True(AIHelper.FindPlayer(user, 4));
            Assert.Equal(new[] { player }, AIHelper.GetResults());
            // near (3 away) and far (5 away) make two results. user also sits on Enemy, at
            // distance 0, yet is not counted.
            Assert.True(AIHelper.FindEnemy(user, 6));
            Assert.Equal(2, AIHelper.GetResults().Count);
            Assert.True(AIHelper.FindEnemyCondition(user, 6, c => c.name == "far"));
            Assert.Equal(new[] { far }, AIHelper.GetResults());

            // The Wall box at x = 1.5 lies between user and near, so a sight check through the
            // Wall mask leaves only far.
            Box("wall", new Vector3(1.5f, 0, 0), 13);
            Assert.True(AIHelper.FindEnemy(user, 6, true, LayerMask.GetMask("Wall")));
            Assert.Equal(new[] { far }, AIHelper.GetResults());
            // On the Glass layer, glass lies between user and far but carries the SeeThroughWall
            // tag and does not block. The untagged pane still hides near.
            Box("glass", new Vector3(0, 0, 2.5f), 12, tag: "SeeThroughWall");
            Box("pane", new Vector3(1.5f, 0, 0), 12);
            Assert.True(AIHelper.FindEnemy(user, 6, true, LayerMask.GetMask("Glass")));
            Assert.Equal(new[] { far }, AIHelper.GetResults());
            // player is 2 away, outside radius 1.
            Assert.False(AIHelper.FindPlayer(user, 1));
        }

        [Fact]
        public void AIHelperPicksByDistanceDirectionAndRays()
        {
            var user = new GameObject("user").transform;
            // Measured from the origin, a is 1 away in XZ but about 5.1 in 3D, while b is 2 and c
            // is 3 either way.
            var a = new GameObject("a").transform; a.position = new Vector3(1, 5, 0);
            var b = new GameObject("b").transform; b.position = new Vector3(0, 0, 2);
            var c = new GameObject("c").transform; c.position = new Vector3(-3, 0, 0);
            var list = new List<Transform> { b, a, c };
            // GetClosest and GetFarthest measure on the XZ plane, so a wins with minDis 1 and c is
            // farthest.
            Assert.Same(a, AIHelper.GetClosest(user, list));
            Assert.Same(a, AIHelper.GetClosest(user.position, list, out var minDis));
            Assert.Equal(1f, minDis);
            Assert.Same(c, AIHelper.GetFarthest(user, list));
            // GetClosestTarget measures in 3D, where a's height of 5 puts it behind b. b's index
            // in the list is 0.
            Assert.Same(b, AIHelper.GetClosestTarget(user, list));
            Assert.Equal(0, AIHelper.GetClosestTargetIndex(user, list));
            var behind = new GameObject("behind").transform; behind.position = new Vector3(0, 0, -1);
            // user faces +z. behind lies at -z and c square to the side, so only b, which is
            // ahead, qualifies even though behind is nearer.
            Assert.Same(b, AIHelper.GetDirectClosestTarget(user, new List<Transform> { c, behind, b }));

            // front spans z 2.5 to 3.5 and back spans 5.5 to 6.5, both on Wall. Only back is
            // tagged Glass.
            Box("front", new Vector3(0, 0, 3), 13);
            Box("back", new Vector3(0, 0, 6), 13, tag: "Glass");
            int wall = LayerMask.GetMask("Wall");
            // A ray ending at z = 2 stops before front's near face.
            Assert.True(AIHelper.CheckObstacle(Vector3.zero, new Vector3(0, 0, 10), wall));
            Assert.False(AIHelper.CheckObstacle(Vector3.zero, new Vector3(0, 0, 2), wall));
            Assert.Equal(new Vector3(0, 0, 2.5f), AIHelper.CheckHitPoint(Vector3.zero, new Vector3(0, 0, 10), wall));
            // The tagged search passes over front and returns back's near face. With no
            // Door-tagged collider it returns null.
            Assert.Equal(new Vector3(0, 0, 5.5f), AIHelper.CheckHitPointByTag(Vector3.zero, new Vector3(0, 0, 10), wall, "Glass"));
            Assert.Null(AIHelper.CheckHitPointByTag(Vector3.zero, new Vector3(0, 0, 10), wall, "Door"));
            // A last argument of 3 cannot reach 5.5, while 10 reaches it even though the end point
            // lies at z = 1. So when that argument is given it sets the ray length, and the end
            // point only gives the direction.
            Assert.Null(AIHelper.CheckHitPointByTag(Vector3.zero, new Vector3(0, 0, 10), wall, "Glass", 3));
            Assert.Equal(new Vector3(0, 0, 5.5f), AIHelper.CheckHitPointByTag(Vector3.zero, new Vector3(0, 0, 1), wall, "Glass", 10));

            var hits = new List<RaycastHit>();
            // h1 is cast from z = 10 and hits back at 6.5, while h2 hits front at 2.5. Sorting by
            // distance from the origin must therefore put front first.
            Physics.Raycast(new Ray(new Vector3(0, 0, 10), -Vector3.forward), out var h1, 20, wall);
            Physics.Raycast(new Ray(Vector3.zero, Vector3.forward), out var h2, 20, wall);
            hits.Add(h1); hits.Add(h2);
            AIHelper.SortByDistance(Vector3.zero, hits);
            Assert.Equal("front", hits[0].collider.name);
            // Sixteen more copies of h1 make 18 hits, checking the sort on a longer list.
            hits.AddRange(Enumerable.Repeat(h1, 16));
            AIHelper.SortByDistance(Vector3.zero, hits);
            Assert.Equal("front", hits[0].collider.name);
        }

        [Fact]
        public void BroadcastReachesCollidersInTheShapeUnlessFiltered()
        {
            var inBox = Box("inBox", new Vector3(1, 0, 0), 9).AddComponent<Receiver>();
            var skipped = Box("skipped", new Vector3(-1, 0, 0), 9).AddComponent<Receiver>();
            var outside = Box("outside", new Vector3(0, 0, 4), 9).AddComponent<Receiver>();
            int enemy = LayerMask.GetMask("Enemy");
            // The (2,1,2) box around the origin overlaps inBox and skipped. The filter returns
            // true for skipped, which excludes it, and the argument 5 arrives as args[0].
            GameBroadcast.BroadcastMessage(Vector3.zero, GameBroadcast.GetBox(new Vector3(2, 1, 2), enemy), t => t.name == "skipped", "OnHit", 5);
            Assert.Equal(new[] { "hit 5" }, inBox.Log);
            Assert.Empty(skipped.Log);
            // A sphere of radius 4 reaches outside, whose near face is at z = 3.5.
            GameBroadcast.BroadcastMessage(Vector3.zero, GameBroadcast.GetSphere(4, enemy), null, "OnHit", 6);
            Assert.Equal(new[] { "hit 6" }, outside.Log);

            var reached = new List<string>();
            // Radius 1.6 reaches the boxes at x = ±1, whose faces are at 0.5, but not outside. The
            // custom sender receives each transform.
            GameBroadcast.Broadcast(Vector3.zero, GameBroadcast.GetSphere(1.6f, enemy), null, GameBroadcast.GetCustomMessageSender(t => reached.Add(t.name)));
            Assert.Equal(new[] { "inBox", "skipped" }, reached);
        }

        [Fact]
        public void SectorChecksAngleAcrossTheSeam()
        {
            // A half angle of π/4 gives a 90-degree cone with a range of 5.
            var sector = new SectorInfo { _pos = Vector3.zero, _range = 5, _dir = new Vector3(1, 0, 0), _halfRad = Mathf.PI / 4 };
            // (2,0,±0.5) lie about 14 degrees either side of +x, so both signs of the angle must
            // pass. (0,0,2) is 90 degrees off.
            Assert.True(SSectorUtils.CheckTargetInSector(sector, new Vector3(2, 0, 0.5f)));
            Assert.True(SSectorUtils.CheckTargetInSector(sector, new Vector3(2, 0, -0.5f)));
            Assert.False(SSectorUtils.CheckTargetInSector(sector, new Vector3(0, 0, 2)));
            // Facing +z, (0.5,0,2) is inside the cone and (0,0,-2) is 180 degrees off.
            sector._dir = new Vector3(0, 0, 1);
            Assert.True(SSectorUtils.CheckTargetInSector(sector, new Vector3(0.5f, 0, 2)));
            Assert.False(SSectorUtils.CheckTargetInSector(sector, new Vector3(0, 0, -2)));

            Box("ahead", new Vector3(0, 0, 3), 9);
            Box("side", new Vector3(3, 0, 0), 9);
            Box("far", new Vector3(0, 0, 8), 9);
            // ahead is within range and inside the cone, side is 90 degrees off, and far's nearest
            // face at 7.5 lies beyond the range of 5.
            var found = SSectorUtils.OverlapSector(sector, LayerMask.GetMask("Enemy"));
            Assert.Equal("ahead", Assert.Single(found).name);
        }

        static SVolume Volume(string name, int priority, Vector3 pos, string group = null, params Vector3[] moreCells)
        {
            var go = new GameObject(name);
            // The object stays inactive while its cells, receiver and art are added and is
            // activated last, so the volume's Awake and OnEnable run with the hierarchy complete.
            go.SetActive(false);
            go.transform.position = pos;
            var volume = go.AddComponent<SVolume>();
            volume._priority = priority;
            volume._volumeGroupId = group;
            go.AddComponent<Receiver>();
            foreach (var at in new[] { pos }.Concat(moreCells))
            {
                // Each cell is a 4-unit trigger cube covering 2 units either side of its position.
                var cell = Box(name + "Cell", at, trigger: true, size: new Vector3(4, 4, 4));
                cell.AddComponent<SVolumeCell>();
                cell.transform.SetParent(go.transform);
            }
            // This sprite is what SetVisible toggles.
            var art = new GameObject("art");
            art.AddComponent<SpriteRenderer>();
            art.transform.SetParent(go.transform);
            go.SetActive(true);
            return volume;
        }

        [Fact]
        public void VolumesFollowTheTargetByPriorityAndFilter()
        {
            // The cells cover low at x -2..2, high at 1..5, and other, in group audio, at -2..2.
            var manager = Place<SVolumeManager>("Volumes");
            var low = Volume("low", 1, Vector3.zero);
            var high = Volume("high", 5, new Vector3(3, 0, 0));
            var other = Volume("other", 0, Vector3.zero, "audio");
            var hero = Box("hero", new Vector3(-10, 0, 0), tag: "player");
            var ghost = Box("ghost", new Vector3(-10, 0, 0), tag: "player");
            // The filter drops ghost, so ghost standing inside high changes nothing.
            manager._targetFilter = t => t.name != "ghost";

            ghost.transform.position = new Vector3(3, 0, 0);
            Frames(2, 0.02f);
            Assert.Null(manager.GetCurrVolume());

            hero.transform.position = new Vector3(0, 0, 0);
            Frames(2, 0.02f);
            Assert.Same(low, manager.GetCurrVolume());
            Assert.Same(other, manager.GetCurrVolume("audio"));
            // At x = 1.5 hero is inside both low and high. Priority 5 beats 1, and the queue runs
            // from low to high.
            hero.transform.position = new Vector3(1.5f, 0, 0);
            Frames(2, 0.02f);
            Assert.Same(high, manager.GetCurrVolume());
            Assert.Same(low, manager.GetQueueFirst());
            Assert.Same(high, manager.GetQueueLast());
            Assert.Equal(new[] { "Active high" }, high.GetComponent<Receiver>().Log);

            // At x = 4 only high holds, and low becomes the previous volume. At x = 20 none holds,
            // so high becomes previous and logs Inactive.
            hero.transform.position = new Vector3(4, 0, 0);
            Frames(2, 0.02f);
            Assert.Same(low, manager.GetPrevVolume());
            hero.transform.position = new Vector3(20, 0, 0);
            Frames(3, 0.02f);
            Assert.Null(manager.GetCurrVolume());
            Assert.Same(high, manager.GetPrevVolume());
            Assert.Equal(new[] { "Active high", "Inactive high" }, high.GetComponent<Receiver>().Log.GetRange(0, 2));

            // Clear resets the per-group history as well.
            manager.Clear();
            Assert.Null(manager.GetPrevVolume("audio"));
            low.SetVisible(false);
            Assert.False(low.GetComponentInChildren<SpriteRenderer>().enabled);
        }

        [Fact]
        public void VolumeEventsAlternateAndAVolumeSpansAllItsCells()
        {
            var manager = Place<SVolumeManager>("Volumes");
            var log = new List<string>();
            // Forest covers x -2..2, Camp -1..3 and Tent 0..4, with priorities 1, 2 and 3, and all
            // three write to one shared log.
            Volume("Forest", 1, Vector3.zero).GetComponent<Receiver>().Log = log;
            Volume("Camp", 2, new Vector3(1, 0, 0)).GetComponent<Receiver>().Log = log;
            Volume("Tent", 3, new Vector3(2, 0, 0)).GetComponent<Receiver>().Log = log;
            var hero = Box("hero", new Vector3(-10, 0, 0), tag: "player");
            // -1.8 is Forest only, -0.7 adds Camp, and 0.6 adds Tent. Walking back reverses the
            // order, and -10 leaves every volume. Each switch logs Inactive for the old volume
            // before Active for the new.
            foreach (var x in new[] { -1.8f, -0.7f, 0.6f, -0.7f, -1.8f, -10f })
            {
                hero.transform.position = new Vector3(x, 0, 0);
                Frames(2, 0.02f);
            }
            Assert.Equal(new[] { "Active Forest", "Inactive Forest", "Active Camp", "Inactive Camp", "Active Tent",
                "Inactive Tent", "Active Camp", "Inactive Camp", "Active Forest", "Inactive Forest" }, log);

            // Bridge has cells at 20 and 23, covering 18..22 and 21..25. hero moves through both
            // and stays in Bridge.
            var bridge = Volume("Bridge", 0, new Vector3(20, 0, 0), null, new Vector3(23, 0, 0));
            foreach (var x in new[] { 19f, 21.5f, 24f })
            {
                hero.transform.position = new Vector3(x, 0, 0);
                Frames(2, 0.02f);
            }
            Assert.Same(bridge, manager.GetCurrVolume());
            manager.Clear();
            Assert.Null(manager.GetCurrVolume());
            Assert.Null(manager.GetQueueFirst());
        }

        [Fact]
        public void GroundDistanceAndFlatRaycast()
        {
            // ground's top is at y = 0. pillar spans x 1.5..2.5 and y 0.5..1.5.
            Box("ground", new Vector3(0, -0.5f, 0), 13, size: new Vector3(10, 1, 10));
            Box("pillar", new Vector3(2, 1, 0), 13);
            var t = new GameObject("t").transform;
            t.position = new Vector3(0, 2.5f, 0);
            int wall = LayerMask.GetMask("Wall");
            // From y = 2.5 above the ground the distance is 2.5. At x = 20 nothing lies below,
            // which gives -1.
            Assert.Equal(2.5f, SUtils.GetToGroundDistanceY(t, wall), 4);
            t.position = new Vector3(20, 2.5f, 0);
            Assert.Equal(-1, SUtils.GetToGroundDistanceY(t, wall));
            // RaycastXZ keeps the start height y = 1 and drops the end's y. So the flat ray along
            // +x hits pillar, while the one along +z misses.
            Assert.True(SUtils.RaycastXZ(new Vector3(0, 1, 0), new Vector3(5, 9, 0), wall));
            Assert.False(SUtils.RaycastXZ(new Vector3(0, 1, 0), new Vector3(0, 9, 5), wall));
        }
    }

    public class LocomotionTests : EngineTest
    {
        /// <summary>
        /// The given components are added before Locomotion, and SetupLocomotion then runs on the
        /// same transform.
        /// </summary>
        static Locomotion Walker(params System.Type[] parts)
        {
            var go = new GameObject("walker");
            foreach (var p in parts) go.AddComponent(p);
            var loco = go.AddComponent<Locomotion>();
            loco.SetupLocomotion(go.transform);
            return loco;
        }

        [Fact]
        public void MoveToArrivesAndEndsWithItsCallbacks()
        {
            var loco = Walker(typeof(CharacterController));
            bool? arrived = null, ended = null;
            var move = loco.GetOrCreateLocomotionAction<LocomotionActions.ActionMoveTo>(Locomotion.LocomotionType.ActionMoveTo);
            // A target 2 units away at speed 2 takes 1 s, and 11 frames of 0.1 s leave room to
            // arrive. The end callback set on move afterwards still fires, so GetOrCreate and Run
            // hand out the same instance.
            loco.RunLocomotionAction<LocomotionActions.ActionMoveTo>(Locomotion.LocomotionType.ActionMoveTo)
                .SetTargetAndVelo(new Vector3(2, 0, 0), 2, arrivedCallback: ok => arrived = ok);
            move._actionEndCallback = ok => ended = ok;
            Assert.True(loco.CheckLocomotionActionRunning(Locomotion.LocomotionType.ActionMoveTo));
            Assert.Contains("ActionMoveTo", loco.GetStateString());
            Frames(11, 0.1f);
            Assert.Equal(2f, loco.transform.position.x, 1);
            Assert.True(arrived);
            Assert.True(ended);
            Assert.False(loco.IsAnyLocomotionActionRunning());
            Assert.Empty(Errors);
        }

        [Fact]
        public void LockForceAddClearAndRemove()
        {
            var loco = Walker();
            var direct = loco.GetOrCreateLocomotionAction<LocomotionActions.ActionMoveDirect>(Locomotion.LocomotionType.ActionMoveDirect);
            // With the lock set, a plain Run does not start the action, while passing true forces
            // it.
            loco.lockLocomotionFlag = true;
            loco.RunLocomotionAction<LocomotionActions.ActionMoveDirect>(Locomotion.LocomotionType.ActionMoveDirect);
            Assert.False(direct._inAction);
            loco.RunLocomotionAction<LocomotionActions.ActionMoveDirect>(Locomotion.LocomotionType.ActionMoveDirect, true)
                .SetVeloXZ(new Vector3(1, 5, 0), true, 0.5f);
            Frames(3, 0.1f);
            Assert.Equal(new Vector3(0.3f, 0, 0), loco.transform.position);
            Assert.Equal(1, loco.GetLocomotionActionCount());

            var ends = new List<bool>();
            direct._actionEndCallback = ends.Add;
            // Removing a running action reports false to its end callback, and
            // ClearLocomotionActions does the same for the gravity action it clears.
            loco.RemoveLocomotionAction(Locomotion.LocomotionType.ActionMoveDirect);
            Assert.Equal(new[] { false }, ends);
            var gravity = new LocomotionActions.ActionGravity();
            loco.AddLocomotionAction(gravity, true);
            gravity._actionEndCallback = ends.Add;
            loco.ClearLocomotionActions();
            Assert.Equal(new[] { false, false }, ends);
            Assert.Equal(0, loco.GetLocomotionActionCount());
        }

        [Fact]
        public void AnActionStaysWithItsLocomotionAndItsEndMayRemoveOthers()
        {
            var loco = Walker();
            var other = Walker();
            other.transform.position = new Vector3(0, 0, 5);
            var endless = new LocomotionActions.ActionMoveDirect();
            loco.AddLocomotionAction(endless);
            endless.SetVeloXZ(new Vector3(1, 0, 0));
            // An action already owned by loco is refused by other, which stays put.
            Assert.False(other.AddLocomotionAction(endless));
            Frames(2, 0.1f);
            Assert.Equal(new Vector3(0, 0, 5), other.transform.position);
            Assert.Equal(0.2f, loco.transform.position.x, 3);

            var ends = new List<bool>();
            endless._actionEndCallback = ends.Add;
            var timed = new LocomotionActions.ActionMoveDirect();
            loco.AddLocomotionAction(timed);
            // timed lasts 0.15 s, so it ends during the second 0.1 s frame. Its end callback
            // removes endless during the update, endless sees that as false, and both leave the
            // list without errors.
            timed.SetVeloXZ(Vector3.zero, true, 0.15f);
            timed._actionEndCallback = ok => loco.RemoveLocomotionAction(endless);
            Frames(3, 0.1f);
            Assert.Equal(new[] { false }, ends);
            Assert.Equal(0, loco.GetLocomotionActionCount());
            Assert.Empty(Errors);
        }

        [Fact]
        public void PlaneRotationTakesTheShortWay()
        {
            var loco = Walker();
            // From 10 to 350 degrees the short way is 20 degrees down through 0, not 340 up. After
            // one 0.05 s step the yaw is just below 10 or wrapped above 350. At 100 degrees per
            // second the turn takes 0.2 s.
            loco.SetRotY(10);
            var rot = loco.GetOrCreateLocomotionAction<LocomotionActions.ActionPlaneXZRotTo>(Locomotion.LocomotionType.ActionPlaneXZRotTo);
            loco.RunLocomotionAction<LocomotionActions.ActionPlaneXZRotTo>(Locomotion.LocomotionType.ActionPlaneXZRotTo).SetTargetDeg(350, 100);
            Frames(1, 0.05f);
            float y = loco.EulerY;
            Assert.True(y < 10 || y > 350);
            Frames(20, 0.05f);
            Assert.Equal(350f, loco.EulerY, 2);
            Assert.False(rot._inAction);
        }

        [Fact]
        public void PathFindReachesTheDestinationOrTimesOut()
        {
            var loco = Walker(typeof(NavMeshAgent));
            var path = loco.GetOrCreateLocomotionAction<LocomotionActions.ActionPathFindNative>(Locomotion.LocomotionType.ActionPathFindNative);
            loco.RunLocomotionAction<LocomotionActions.ActionPathFindNative>(Locomotion.LocomotionType.ActionPathFindNative);
            // With a last argument of 5, the 3.5 units are covered within 1.2 s and the action
            // ends.
            Assert.True(path.SetTargetPos(new Vector3(0, 0, 3.5f), null, 5));
            Frames(12, 0.1f);
            Assert.Equal(3.5f, loco.transform.position.z, 3);
            Assert.False(path._inAction);

            // At speed 0.1 the agent cannot cover 10 units. With a last argument of 0.5 the action
            // stops within 0.7 s, short of z = 4.
            loco.navMeshAgent.speed = 0.1f;
            loco.RunLocomotionAction<LocomotionActions.ActionPathFindNative>(Locomotion.LocomotionType.ActionPathFindNative);
            path.SetTargetPos(new Vector3(0, 0, 10), null, 0.5f);
            Frames(7, 0.1f);
            Assert.False(path._inAction);
            Assert.True(loco.transform.position.z < 4);
        }

        [Fact]
        public void GravityLandsTheCharacterOnABox()
        {
            var ground = new GameObject("ground").AddComponent<BoxCollider>();
            ground.size = new Vector3(10, 1, 10);
            var loco = Walker(typeof(CharacterController));
            loco.transform.position = new Vector3(0, 4, 0);
            loco.AddLocomotionAction(new LocomotionActions.ActionGravity().SetGravity(-10));
            Frames(30, 0.05f);
            // The ground's top is at 0.5, and a default CharacterController is 2 tall around its
            // centre, so it rests with its origin at 1.5.
            Assert.Equal(1.5f, loco.transform.position.y, 3);
            Assert.True(loco.characterController.isGrounded);
        }

        [Fact]
        public void TwoDimensionalMoves()
        {
            var loco = Walker();
            var moveX = new LocomotionActions2DExt.ActionMoveXTo();
            loco.AddLocomotionAction(moveX);
            // Target x = -2 at speed 4 takes 0.5 s. _faceLeft is true as soon as the target is
            // set, because the target lies to the left.
            moveX.SetTargetAndVelo(-2, 4, true);
            Assert.True(loco._faceLeft);
            Frames(6, 0.1f);
            Assert.Equal(-2f, loco.transform.position.x, 0);
            Assert.False(moveX._inAction);

            loco.transform.position = Vector3.zero;
            loco.AddLocomotionAction(new LocomotionActions2DExt.ActionMoveDirectX().SetVeloX(1, 0.35f));
            loco.AddLocomotionAction(new LocomotionActions2DExt.ActionMoveY().SetArgs(0, -10, 0.35f, 2));
            Frames(4, 0.1f);
            // x reaches 0.4, four whole 0.1 s steps, although the duration passed is 0.35.
            Assert.Equal(0.4f, loco.transform.position.x, 3);
            Assert.Equal(-0.7f, loco.transform.position.y, 3);

            loco.transform.position = Vector3.zero;
            var bezier = new LocomotionActions2DExt.MoveBezier2();
            loco.AddLocomotionAction(bezier);
            // The curve through control point (1,2) ends at (2,0). It is still running after 0.9 s
            // and done by 1.1 s, with x at 2.
            bezier.SetBezier(new Vector2(1, 2), new Vector2(2, 0));
            Frames(9, 0.1f);
            Assert.True(bezier._inAction);
            Frames(2, 0.1f);
            Assert.False(bezier._inAction);
            Assert.Equal(2f, loco.transform.position.x, 1);
        }
    }
}

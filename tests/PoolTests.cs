/*
 * Exercises the pooling layer through its public calls: SPool entries of prefabs looked up by pool
 * name, the type-keyed SObjectPool, the generic and simple pools built by SPoolUtils, and the
 * micro-action pool. Entry and Pool build each SPool from prefab entries whose options a lambda
 * may set before the pool receives them. Most checks read counts rather than instances: Count is
 * every instance made, ObtainCount those handed out, and FreeCount those waiting. Timed behaviour
 * such as culling and auto recycling is driven by Frames, whose second argument acts as the
 * seconds per frame in the expected numbers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace SYDENOR.Tests
{
    public class PoolTests : EngineTest
    {
        /// <summary>
        /// The prefab goes into the private _prefab field through Set, and the optional callback
        /// edits the entry's own _option in place, so option changes exist before Pool adds the
        /// entry.
        /// </summary>
        static Prefabs Entry(string name, System.Action<SPoolOption> option = null)
        {
            var entry = new Prefabs();
            Set(entry, "_prefab", Engine.NewPrefab(name));
            option?.Invoke(entry._option);
            return entry;
        }

        /// <summary>
        /// Every pool here is named Test1, the name SPools.GetPool and the state dump use to find
        /// it.
        /// </summary>
        static SPool Pool(params Prefabs[] entries) =>
            Place<SPool>("Test1", p => p._prefabOptions.AddRange(entries));

        [Fact]
        public void SPoolObtainsGrowsAndTakesBack()
        {
            var pool = Pool(Entry("Bullet"));
            var bullet = SPools.GetPool("Test1").Obtain("Bullet");
            Assert.True(bullet.gameObject.activeSelf);
            Assert.Equal(pool.transform, bullet.parent);
            // One Obtain leaves two instances, one handed out and one free. After Back the dump
            // below reads free = 2, total = 2.
            Assert.Equal(2, pool.Count("Bullet"));

            pool.Back(bullet, "Bullet");
            Assert.False(bullet.gameObject.activeSelf);
            Assert.Contains("pool : Test1 >\n[Bullet] enable = True, free = 2, obtain = 0, total = 2", SPools.DumpState());

            var holder = new GameObject("holder").transform;
            // The indexer returns the entry, whose placing Obtain reparents the instance under
            // holder and sets its local rather than world position.
            var placed = pool["Bullet"].Obtain(holder, new Vector3(1, 2, 3));
            Assert.Equal(holder, placed.parent);
            Assert.Equal(new Vector3(1, 2, 3), placed.localPosition);
        }

        [Fact]
        public void RandomSkipsDisabledEntriesAndForcedRecycleSkipsDestroyedInstances()
        {
            var off = Entry("Off");
            Set(off, "_enable", false);
            var pool = Pool(off, Entry("Bullet"));
            // Off is switched off through its private _enable field, so every one of the six
            // random picks must land on Bullet.
            for (int i = 0; i < 6; i++) Assert.Equal("Bullet(Clone)", pool.ObtainRandom().name);

            var gone = pool.Obtain("Bullet");
            Object.Destroy(gone.gameObject);
            // One frame lets Unity finish the deferred Destroy, so the entry holds a destroyed
            // object when ForceRecycleAll runs. The eight later Obtain calls and the empty Errors
            // list show that dead slot is passed over.
            Frames(1);
            pool["Bullet"].ForceRecycleAll();
            for (int i = 0; i < 8; i++) Assert.True(pool.Obtain("Bullet") != null);
            Assert.Empty(Errors);
        }

        [Fact]
        public void CapRefusesGrowthOrReusesTheOldestWithFIFO()
        {
            var pool = Pool(Entry("Capped", o => { o._limitInstances = true; o._limitCount = 2; }),
                Entry("Fifo", o => { o._limitInstances = true; o._limitCount = 2; o._limitFIFO = true; }));
            // With _limitCount 2 and no FIFO, the third request returns null instead of growing
            // the entry.
            pool.Obtain("Capped"); pool.Obtain("Capped");
            Assert.Null(pool.Obtain("Capped"));
            Assert.Equal(2, pool.Count("Capped"));

            // With FIFO the third request takes back the oldest instance in use. The fourth takes
            // the next one, which the placing overload then moves under holder at Vector3.up.
            var oldest = pool.Obtain("Fifo");
            var next = pool.Obtain("Fifo");
            Assert.Same(oldest, pool.Obtain("Fifo"));
            var holder = new GameObject("holder").transform;
            Assert.Same(next, pool["Fifo"].Obtain(holder, Vector3.up));
            Assert.Equal(holder, next.parent);
            Assert.Equal(Vector3.up, next.localPosition);
        }

        [Fact]
        public void BackOfAnUnknownObjectLogsAnError()
        {
            var pool = Pool(Entry("Bullet"));
            // A transform the entry never created is refused, and the refusal shows up as a logged
            // error that Errors collects.
            pool.Back(new GameObject("stranger").transform, "Bullet");
            Assert.Contains(Errors, e => e.Contains("back trans not in this prefabs"));
        }

        [Fact]
        public void CullDestroysIdleInstancesPastTheKeepCount()
        {
            // _initLoadCount makes five instances up front. At 0.1 s per frame, 0.5 s is short of
            // the 1 s cull interval, so nothing goes. After 1.1 s the idle ones above
            // _cullKeepCount 2 are removed, and the child count shows they left the pool's
            // transform too.
            var pool = Pool(Entry("Bullet", o => { o._initLoadCount = 5; o._cullFlag = true; o._cullInterval = 1f; o._cullKeepCount = 2; }));
            Assert.Equal(5, pool.Count("Bullet"));
            Frames(5, 0.1f);
            Assert.Equal(5, pool.Count("Bullet"));
            Frames(6, 0.1f);
            Assert.Equal(2, pool.Count("Bullet"));
            Assert.Equal(2, pool.transform.childCount);
        }

        [Fact]
        public void AutoRecycleTakesBackDeactivatedInstances()
        {
            // The bullet is switched off by hand rather than given back. ObtainCount therefore
            // stays 1 until the 0.5 s recycle interval passes within the next 0.6 s and the pool
            // reclaims it.
            var pool = Pool(Entry("Bullet", o => { o._autoRecycleFlag = true; o._recycleInterval = 0.5f; }));
            var bullet = pool.Obtain("Bullet");
            bullet.gameObject.SetActive(false);
            Assert.Equal(1, pool["Bullet"].ObtainCount);
            Frames(6, 0.1f);
            Assert.Equal(0, pool["Bullet"].ObtainCount);
        }

        [Fact]
        public void TheOptionTemplateReachesEveryEntry()
        {
            // The entry sets no _perloadCount of its own, so the template's 4 decides how many
            // instances the first Obtain creates.
            var template = ScriptableObject.CreateInstance<SPoolOptionTemplate>();
            template._perloadCount = 4;
            var pool = Place<SPool>("Test1", p => { p._prefabOptions.Add(Entry("Bullet")); p._optionTemplate = template; });
            pool.Obtain("Bullet");
            Assert.Equal(4, pool.Count("Bullet"));
        }

        [Fact]
        public void RecycleWhenObtainTakesBackFinishedInstancesBeforeGrowing()
        {
            // _perloadCount 1 limits each growth to one instance. Getting the same object back
            // with Count still 1 shows the finished instance was reclaimed before anything new was
            // made.
            var pool = Pool(Entry("Bullet", o => { o._perloadCount = 1; o._recycleWhenObtain = true; }));
            var first = pool.Obtain("Bullet");
            first.gameObject.SetActive(false);
            Assert.Same(first, pool.Obtain("Bullet"));
            Assert.Equal(1, pool.Count("Bullet"));

            // The generic pool starts empty and applies the same rule through PoolInterface, where
            // IsActiveInPool returning false marks an item as finished.
            var objects = SPoolUtils.CreatePool<Item>(0);
            objects._option._recycleWhenObtain = true;
            var item = objects.Obtain();
            item.SetActiveInPool(false);
            Assert.Same(item, objects.Obtain());
            Assert.Equal(1, objects.Count);
        }

        /// <summary>
        /// Minimal PoolInterface implementation whose public fields record what the pools did to
        /// it, so the assertions can read activation and destruction directly.
        /// </summary>
        public class Item : PoolInterface
        {
            public bool Active, Destroyed;
            public void SetActiveInPool(bool active) => Active = active;
            public bool IsActiveInPool() => Active;
            public void DestroyInPool() => Destroyed = true;
        }

        /// <summary>
        /// Empty action type, used only as a key for the micro-action pool.
        /// </summary>
        public class Step : SMicroAction { }

        [Fact]
        public void SObjectPoolRegistersObtainsRecyclesAndCulls()
        {
            var pool = Place<SObjectPool>("Objects");
            // Three instances are preloaded, and two Obtain calls fit inside them, so Count stays
            // 3.
            pool.Register<Item>(new SPoolOption { _perloadCount = 3, _cullKeepCount = 1 });
            var a = pool.Obtain<Item>();
            var b = pool.Obtain<Item>();
            Assert.True(a.Active);
            Assert.Equal(3, pool.Count<Item>());
            pool.Back(a);
            Assert.False(a.Active);

            // b is marked finished through its own flag, not through Back, so RecycleAll must
            // detect it. Culling then trims the three idle items down to _cullKeepCount 1.
            b.Active = false;
            pool[typeof(Item)].RecycleAll();
            Assert.Equal(0, pool[typeof(Item)].ObtainCount);
            pool[typeof(Item)].Culling();
            Assert.Equal(1, pool.Count<Item>());
            Assert.Contains("[Item] enable = True, free = 1, obtain = 0, total = 1", SPools.DumpState(SPools.DumpStateType.Object));

            // ContainsType turns true only once ObtainAction has been asked for that type.
            Place<SMicroActionPool>("MicroActions");
            Assert.False(SMicroActionPool.Instance.ContainsType<Step>());
            Assert.NotNull(SMicroActionPool.Instance.ObtainAction<Step>());
            Assert.True(SMicroActionPool.Instance.ContainsType<Step>());
        }

        [Fact]
        public void SimplePoolsPreloadTheirInitCount()
        {
            int made = 0;
            // The factory counts its calls, so made equals the number of values created: the init
            // count of 3 creates 1, 2 and 3 at once.
            var simple = SPoolUtils.CreateSimplePool(() => ++made, 3);
            Assert.Equal(3, simple.FreeCount);
            var n = simple.Obtain();
            simple.Back(n);
            Assert.Equal(3, simple.FreeCount);
            var created = new System.Collections.Generic.List<object>();
            // The callback is attached only now, so it sees none of the preloaded values. Of the
            // four Obtain calls, the first three drain the free list and only the fourth creates a
            // value, which is 4.
            simple._onCreateCallback = created.Add;
            for (int i = 0; i < 4; i++) simple.Obtain();
            Assert.Equal(new object[] { 4 }, created);

            var objects = SPoolUtils.CreatePool<Item>(2);
            Assert.Equal(2, objects.FreeCount);
        }
    }
}

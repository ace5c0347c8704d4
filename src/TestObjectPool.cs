/*
 * A test harness for SObjectPool with plain C# objects. Start takes the "Objects" pool and
 * registers three PoolInterface types with one set of cull options. Update dispatches on
 * _testMode, but only ObtainBack has a body. On each _timer tick, it obtains one object of a
 * random type and logs the pool state. When _timerBack fires, it hands every held object back and
 * logs again.
 */
using System.Collections.Generic;
using UnityEngine;
using SYDENOR;

namespace SYDENOR
{
    public class TestObjectPool : MonoBehaviour
    {

        public enum TestMode
        {
            ObtainBack,
            CullTest,
            AutoRecycleTest,
            LimitFIFOTest,
        }

        public TestMode _testMode;

        SObjectPool pool;
        int addCount = 0;

        void Start()
        {
            pool = SPools.ObjectPools["Objects"];
            // The same option instance is passed to all three registrations.
            var option = new SPoolOption();
            option._cullFlag = true;
            option._cullKeepCount = 4;
            option._cullInterval = 1f;
            option._perCullCount = 2;
            pool.Register<TestClass_1>(option);
            pool.Register<TestClass_2>(option);
            pool.Register<TestClass_3>(option);
        }
        STimer _timer = new STimer(0.1f);
        SRandTimer _timerBack = new SRandTimer(2f, 2.5f);

        /// <summary>
        /// The three test types only record their active flag and log every change and every
        /// destroy, so the log shows when the pool acts on them.
        /// </summary>
        private class TestClass_1 : PoolInterface
        {
            public void DestroyInPool()
            {
                SLog.Print("destroy >>> pool > " + this.GetType().Name);
            }

            bool _active = false;
            public bool IsActiveInPool() => _active;

            public void SetActiveInPool(bool active)
            {
                _active = active;
                SLog.Print($"Change Active [{this.GetType().Name}] active = {_active}");
            }
        }


        private class TestClass_2 : PoolInterface
        {
            public void DestroyInPool()
            {
                SLog.Print("destroy >>> pool > " + this.GetType().Name);
            }

            bool _active = false;
            public bool IsActiveInPool() => _active;

            public void SetActiveInPool(bool active)
            {
                _active = active;
                SLog.Print($"Change Active [{this.GetType().Name}] active = {_active}");
            }
        }

        private class TestClass_3 : PoolInterface
        {
            public void DestroyInPool()
            {
                SLog.Print("destroy >>> pool > " + this.GetType().Name);
            }

            bool _active = false;
            public bool IsActiveInPool() => _active;

            public void SetActiveInPool(bool active)
            {
                _active = active;
                SLog.Print($"Change Active [{this.GetType().Name}] active = {_active}");
            }
        }


        List<PoolInterface> temp = new List<PoolInterface>();

        // Update is called once per frame
        void Update()
        {
            switch (_testMode)
            {
                case TestMode.ObtainBack:
                    _obtainBack();
                    break;
                case TestMode.CullTest:
                    _cullTest();
                    break;
                case TestMode.AutoRecycleTest:
                    _autoRecycleTest();
                    break;
                case TestMode.LimitFIFOTest:
                    _fifoTest();
                    break;
            }
        }

        void _obtainBack()
        {
            if (_timer.OverTime())
            {
                // The int overload of Random.Range excludes the upper bound, so it picks 0, 1 or 2
                // with equal chance.
                var rand = UnityEngine.Random.Range(0, 3);
                switch (rand)
                {
                    case 0:
                        var ret1 = pool.Obtain<TestClass_1>();
                        // Obtained objects are kept here so they can all be returned later.
                        temp.Add(ret1);
                        break;
                    case 1:
                        var ret2 = pool.Obtain<TestClass_2>();
                        temp.Add(ret2);
                        break;
                    case 2:
                        var ret3 = pool.Obtain<TestClass_3>();
                        temp.Add(ret3);
                        break;
                }

                SLog.Print(SPools.DumpState(SPools.DumpStateType.Object));
            }
            if (_timerBack.OverTime())
            {
                // Objects are returned in the order obtained. Clearing afterwards means none is
                // returned twice.
                for (int idx = 0; idx < temp.Count; ++idx)
                {
                    pool.Back(temp[idx]);
                }
                temp.Clear();
                SLog.Print(SPools.DumpState(SPools.DumpStateType.Object));
            }
        }

        /// <summary>
        /// CullTest, AutoRecycleTest and LimitFIFOTest do nothing each frame in this class.
        /// </summary>
        void _cullTest()
        {
        }

        void _autoRecycleTest()
        {

        }

        void _fifoTest()
        {

        }
    }
}

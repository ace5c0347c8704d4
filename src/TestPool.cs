/*
 * A test harness for the Transform pools in the "Test1" group of SPools. Each mode obtains an
 * instance on every _timer tick and, where it has a return step, hands the held instances back in
 * bulk when _timerBack fires. The pool state is logged every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using SYDENOR;

namespace SYDENOR
{
    public class TestPool : MonoBehaviour
    {
        public enum TestMode
        {
            ObtainBack,
            CullTest,
            AutoRecycleTest,
            LimitFIFOTest,
        }

        public TestMode _testMode;


        STimer _timer = new STimer(0.2f);
        SRandTimer _timerBack = new SRandTimer(2f, 6f);

        private void Awake()
        {
            // Both timers start in Awake.
            _timer.Restart(-1);
            _timerBack.Restart();
            addCount = 0;

            // AutoRecycleTest switches the return timer to a shorter interval range.
            if (_testMode == TestMode.AutoRecycleTest)
                _timerBack.SetIntervalRangeMinMax(0.5f, 0.6f);
        }
        List<Transform> temp = new List<Transform>();
        int addCount = 0;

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

            // Printed every frame, whatever the mode.
            SLog.Print(SPools.DumpState(SPools.DumpStateType.Delault));
        }

        void _obtainBack()
        {
            if (_timer.OverTime())
            {
                // The pool is reached either through the prefab-name indexer and then Obtain(), or
                // through Obtain(name) on the group.
                Transform trans1 = SPools.GetPool("Test1")["TestPrefab"].Obtain();
                temp.Add(trans1);
            }
            if (_timerBack.OverTime())
            {
                var pool = SPools.GetPool("Test1");
                for (int idx = 0; idx < temp.Count; ++idx)
                {
                    pool["TestPrefab"].Back(temp[idx]);
                }
                temp.Clear();
            }
        }

        void _cullTest()
        {
            if (_timer.OverTime())
            {
                Transform trans1 = SPools.GetPool("Test1")["Test2Prefab"].Obtain();
                temp.Add(trans1);
                addCount++;
                // addCount passes 100 on the 101st obtain, so obtaining stops after 101 instances.
                if (addCount > 100)
                {
                    _timer.Stop();
                }
            }
            // Returns keep running after obtaining stops, so every obtained instance eventually
            // goes back.
            if (_timerBack.OverTime())
            {
                var pool = SPools.GetPool("Test1");
                for (int idx = 0; idx < temp.Count; ++idx)
                {
                    pool["Test2Prefab"].Back(temp[idx]);
                }
                temp.Clear();
            }
        }

        void _autoRecycleTest()
        {
            if (_timer.OverTime())
            {
                Transform trans1 = SPools.GetPool("Test1").Obtain("TestAutoRecycle");
                temp.Add(trans1);
            }
            if (_timerBack.OverTime())
            {
                for (int idx = 0; idx < temp.Count; ++idx)
                {
                    // Instances are deactivated instead of being handed back with Back, and the
                    // list forgets them.
                    temp[idx].gameObject.SetActive(false);
                }
                temp.Clear();
            }
        }

        void _fifoTest()
        {
            if (_timer.OverTime())
            {
                Transform trans = SPools.GetPool("Test1").Obtain("TestFIFO");
                SLog.Print("ret = " + trans);
                // Obtain can give null here, and only non-null results are kept. Nothing is ever
                // returned in this mode, so the list keeps growing.
                if (trans != null)
                {
                    temp.Add(trans);
                }
            }
        }
    }
}

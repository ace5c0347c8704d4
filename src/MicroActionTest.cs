/*
 * Demonstrates SMicroActions. Start takes the "MicroActionPool" pool from SPools, creates one
 * pass, and queues Add, Wait, Add on pass 0. Update ticks the actions every frame. One GUI button
 * queues the same three actions again, and another logs the object pool state. CMD_Add logs and
 * calls Next straight away. CMD_Wait restarts its timer in Init and calls Next only once OverTime
 * reports true, so it stays current over several Update calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR {
    public class MicroActionTest : MonoBehaviour
    {
        STimer          _timer      = new STimer(0.1f);
        SRandTimer      _timerBack  = new SRandTimer(2.0f, 2.5f);

        SMicroActions   _ma;

        SMicroActionPool pool;

        public class CMD_Add : SMicroAction
        {
            public override void Action() {
                SLog.Print("execute ADd >>> ");

                this.Next();
            }
        }

        public class CMD_Wait : SMicroAction
        {
            STimer t = new STimer(1);
            public override void Init() {
                t.Restart(-1);
            }

            public override void Action() {
                if (t.OverTime())
                {
                    this.Next();
                }
            }

            public override void End() {
                
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            // The explicit cast throws InvalidCastException if the pool under this key is not an
            // SMicroActionPool.
            pool = (SMicroActionPool)SPools.ObjectPools["MicroActionPool"];
            _ma = new SMicroActions(pool);

            _ma.CreatePass(1);
            _ma.PushAction(pool.ObtainAction<CMD_Add>(), 0);
            _ma.PushAction(pool.ObtainAction<CMD_Wait>(), 0);
            _ma.PushAction(pool.ObtainAction<CMD_Add>(), 0);
        }

        private void OnGUI()
        {
            if (GUI.Button(new Rect(0, 0, 200, 100.0f), "Add execute"))
            {
                _ma.PushAction(pool.ObtainAction<CMD_Add>(), 0);
                _ma.PushAction(pool.ObtainAction<CMD_Wait>(), 0);
                _ma.PushAction(pool.ObtainAction<CMD_Add>(), 0);
            }
            if (GUI.Button(new Rect(300.0f, 0, 200, 100.0f), "dump state"))
            {
                SLog.Print(SPools.DumpState(SPools.DumpStateType.Object));
            }
        }

        List<PoolInterface> temp = new List<PoolInterface>();

        // Update is called once per frame
        void Update()
        {
            _ma.UpdateActions();
        }
    }
}

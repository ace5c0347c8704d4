/*
 * Exercises SEventManager. Start subscribes two listeners to "test": a lambda registered under the
 * key "callbackKey" and the TestCallback method. OnGUI buttons trigger the event, remove
 * TestCallback and add it again.
 */
using UnityEngine;

namespace SYDENOR
{
    public class EventManagerTest : MonoBehaviour
    {
        STimer _timer = new STimer(1.1f);
        void Start()
        {
            SEventManager.Instance.AddEventListener("test", (args) =>
            {
                // Concatenating an object[] prints its type name, not its elements.
                SLog.Print("test >>>> " + args);
            }, "callbackKey");

            SEventManager.Instance.AddEventListener("test", TestCallback);
        }

        public void TestCallback(object[] args)
        {
            SLog.Print("test2222 >>>> " + args);
        }

        private void OnGUI()
        {
            if (GUI.Button(new Rect(0, 0, 200, 100.0f), "trigger"))
            {
                SEventManager.Instance.TriggerEvent("test");
            }

            if (GUI.Button(new Rect(300.0f, 0, 200, 100.0f),"remove"))
            {
                SEventManager.Instance.RemoveEventListener("test", TestCallback);
            }

            if (GUI.Button(new Rect(500.0f, 0, 200, 100.0f), "add"))
            {
                SEventManager.Instance.AddEventListener("test", TestCallback);
            }
        }
    }
}

/*
 * Finds the colliders inside a box or sphere at a position and passes the transform of each hit to
 * a sender, unless a filter skips it. A GOChecker runs the overlap query into the shared
 * _tempColliders buffer, a GOSender acts on each transform, and handle_broadcast joins the two.
 * GetBox, GetSphere and GetCustomMessageSender each fill in and return one static instance rather
 * than a new object. So a returned checker or sender holds only the values of the latest call and
 * should be used before the next one. BroadcastMessage rewrites the single shared message sender
 * the same way.
 */
using System;

using UnityEngine;

namespace SYDENOR
{
    // 广播
    public class GameBroadcast
    {
        /// <summary>
        /// Shared hit buffer for every query. The non-alloc Physics calls fill at most its 64
        /// slots, so any further hits go unreported. A broadcast started inside a handler reuses
        /// the same slots.
        /// </summary>
        public static Collider[] _tempColliders = new Collider[64];


        public class GOChecker
        {
            /// <summary>
            /// Passed to Physics as a layer mask, so it holds layer bits rather than a layer index.
            /// </summary>
            public int _layer;
            public virtual void InitParams() { }
            /// <summary>
            /// The base finds nothing, so no sender is called.
            /// </summary>
            public virtual int OnOverlapTest(Vector3 pos, Collider[] _result)
            {
                return 0;
            }
        }

        public class GOSender
        {
            public virtual void OnSendMessage(Transform trans) { }

        }

        public class BoxGOChecker : GOChecker
        {
            public Vector3 _halfSize;
            public Quaternion _rotation;
            public override int OnOverlapTest(Vector3 pos, Collider[] _result)
            {
                return Physics.OverlapBoxNonAlloc(pos, _halfSize, _result, _rotation, _layer);
            }
        }
        public class SphereGOChecker : GOChecker
        {
            public float _radius;
            public override int OnOverlapTest(Vector3 pos, Collider[] _result)
            {
                return Physics.OverlapSphereNonAlloc(pos, _radius, _result, _layer);
            }
        }

        public class MessageGOSender : GOSender
        {
            public string _message;
            public object[] _args;

            public override void OnSendMessage(Transform trans)
            {
                // The whole _args array goes as the single value argument of SendMessage, and it
                // reaches every MonoBehaviour on the object.
                trans.SendMessage(_message, _args);
            }
        }

        public class CustomMessageGOSender : GOSender
        {
            public Action<Transform> _onHandleMessage;

            public override void OnSendMessage(Transform trans)
            {
                // Throws if no handler was set.
                _onHandleMessage(trans);
            }
        }

        // 魔盒, 减少GC
        static BoxGOChecker _boxGOChecker = new BoxGOChecker();
        static SphereGOChecker _sphereGOChecker = new SphereGOChecker();

        static MessageGOSender _msgGOSender = new MessageGOSender();
        static CustomMessageGOSender _customMsgGOSender = new CustomMessageGOSender();

        /// <summary>
        /// The filter takes a transform and returns true to skip it.
        /// </summary>
        static int handle_broadcast(Vector3 pos, GOChecker checker, GOSender sender, Func<Transform, bool> filter = null)
        {

            // The returned count includes hits the filter skipped, so it is the number of
            // colliders found, not the number of messages sent.
            var count = checker.OnOverlapTest(pos, _tempColliders);

            for (int i = 0; i < count; ++i)
            {
                // An object with several colliders in range is visited once for each collider.
                var trans = _tempColliders[i].transform;

                if (filter != null && filter(trans))
                {
                    continue;
                }

                sender.OnSendMessage(trans);
            }
            return count;
        }



        public static BoxGOChecker GetBox(Vector3 halfSize, Quaternion rotation, int layer)
        {
            _boxGOChecker._halfSize = halfSize;
            _boxGOChecker._rotation = rotation;
            _boxGOChecker._layer = layer;

            return _boxGOChecker;
        }

        /// <summary>
        /// Same as the overload above, with no rotation (Quaternion.identity).
        /// </summary>
        public static BoxGOChecker GetBox(Vector3 halfSize, int layer)
        {
            _boxGOChecker._halfSize = halfSize;
            _boxGOChecker._rotation = Quaternion.identity;
            _boxGOChecker._layer = layer;

            return _boxGOChecker;
        }

        // 广播给盒子范围
        public static void BroadcastMessage(Vector3 pos, BoxGOChecker box, Func<Transform, bool> filter, string msg, params object[] args)
        {
            _msgGOSender._message = msg;
            _msgGOSender._args = args;

            handle_broadcast(pos, box, _msgGOSender, filter);
        }

        public static SphereGOChecker GetSphere(float radius, int layer)
        {
            _sphereGOChecker._radius = radius;
            _sphereGOChecker._layer = layer;

            return _sphereGOChecker;
        }

        public static void BroadcastMessage(Vector3 pos, SphereGOChecker sphere, Func<Transform, bool> filter, string msg, params object[] args)
        {
            _msgGOSender._message = msg;
            _msgGOSender._args = args;

            handle_broadcast(pos, sphere, _msgGOSender, filter);
        }

        public static CustomMessageGOSender GetCustomMessageSender(Action<Transform> handle)
        {
            _customMsgGOSender._onHandleMessage = handle;
            return _customMsgGOSender;
        }

        /// <summary>
        /// Lets any checker be paired with any sender, for example a GetSphere checker with a
        /// GetCustomMessageSender sender.
        /// </summary>
        public static void Broadcast(Vector3 pos, GOChecker checker, Func<Transform, bool> filter, GOSender sender)
        {
            handle_broadcast(pos, checker, sender, filter);
        }
    }
}

/*
 * Factory methods that instantiate the "Prefab/DebugCube" resource at a given scale. The parented
 * overloads also place the cube at the parent's origin.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SDebugCube
    {
        public static Transform CreateCube()
        {
            return CreateCube(new Vector3(1, 1, 1));
        }
        public static Transform CreateCube(Vector3 size)
        {
            var obj = SUtils.InstantiateResourcePrefab("Prefab/DebugCube");
            obj.transform.localScale = size;
            return obj.transform;
        }
        public static Transform CreateCube(Transform parent)
        {
            return CreateCube(parent, new Vector3(1, 1, 1));
        }
        public static Transform CreateCube(Transform parent, Vector3 size)
        {
            var obj = SUtils.InstantiateResourcePrefab("Prefab/DebugCube");
            obj.transform.localScale = size;
            // Setting parent keeps world position and scale. The local position and rotation reset
            // afterwards put the cube at the parent's origin. Scale is set again because parenting
            // under a parent with scale 2 would leave a localScale of size/2.
            obj.transform.parent = parent;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = size;
            obj.transform.localRotation = Quaternion.identity;
            return obj.transform;
        }
    }
}

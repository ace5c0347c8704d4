/*
 * On Start, clones _srcObject under this transform and lays the clones out on a grid. Grid columns
 * step toward negative x by cell_x, and rows step toward positive z by cell_y. The count decides
 * how many clones are made, and the loops over countX and countZ decide which ones get positions.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SYDENOR
{
    public class SceneObjectGenrator : MonoBehaviour
    {
        public GameObject _srcObject = null;
        public bool _removeCloneString = true;
        public float cell_x = 0.5f;
        public float cell_y = 0.5f;
        public int countX = 10;
        public int countZ = 10;
        /// <summary>
        /// Any value of 0 or more overrides countX * countZ; a negative value fills the whole grid.
        /// </summary>
        public int count = 1;

        // Use this for initialization
        void Start()
        {
            if (_srcObject == null)
                return;

            create_objects();
        }

        Transform createObject(GameObject src)
        {
            var newObj = GameObject.Instantiate(src, transform);
            if (_removeCloneString)
                SUtils.RemoveCloneString(newObj);
            return newObj.transform;
        }

        void create_objects()
        {
            List<Transform> instances = new List<Transform>();

            int total = countX * countZ;
            // Example: countX = countZ = 10 with count -1 gives 100 clones; count 5 gives 5, all
            // at x = 0 with z = 0, 0.5, 1, 1.5, 2.
            if (count >= 0)
                total = count;

            for (int i = 0; i < total; ++i)
            {
                instances.Add(createObject(_srcObject));
            }

            set_instances_pos(instances);
        }

        void set_instances_pos(List<Transform> instances)
        {
            int index = 0;
            for (int x = 0; x < countX; ++x)
            {
                for (int z = 0; z < countZ; ++z)
                {
                    // Clones beyond countX * countZ are created but not placed here.
                    if (index < instances.Count)
                    {
                        instances[index].localPosition = new Vector3(-x * cell_x, 0.0f, z * cell_y);
                        index++;
                    }
                }
            }
        }
    }
}

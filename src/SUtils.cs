/*
 * Static helpers for a Unity game. They cover vector and distance math in 3D and on the XZ plane,
 * downward and horizontal raycasts, and name-based lookups over loaded scenes and transform
 * hierarchies. They also load and instantiate prefabs and sprites, make random picks, and wrap an
 * event manager singleton. Loads through SAssetsManager block on WaitForCompletion, so they return
 * the finished object rather than a handle. The three instantiate helpers follow one sequence:
 * create the object, optionally parent it at the parent's origin, then optionally strip the clone
 * suffix from its name. The only shared mutable state is the scratch list that both RandomValues
 * overloads fill and clear.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace SYDENOR
{

	public static class SUtils
	{ 
        public const string TAG = "SUtils";

        public static bool IsComponentNull(Component comp)
        {
            // True when the reference is null, when Unity's overloaded == reports it as null, or
            // when its ToString yields the text "null".
            return comp == null || comp.ToString() == "null";
        }
        /// <summary>
        /// Returns a point dis units from targetPos along the horizontal line from the target
        /// toward the user, at the target's height. For example, user (0,5,10), target (0,0,0) and
        /// dis 3 give (0,0,3).
        /// </summary>
        public static Vector3 FarAwayFrom(Transform user, Vector3 targetPos, float dis)
        {
            Vector3 dirXZ = user.position - targetPos;
            // Zeroing y before normalizing keeps the offset horizontal. When user stands straight
            // above the target, the normalized vector is zero and targetPos comes back unchanged.
            dirXZ.y = 0;
            dirXZ = dirXZ.normalized;
            return targetPos + dirXZ * dis;
        }
        /// <summary>
        /// Casts straight down from t with no length limit against layerMask. It returns the hit
        /// distance, or -1 when nothing is hit, so callers must check for a negative value before
        /// using the result.
        /// </summary>
        public static float GetToGroundDistanceY(Transform t, int layerMask)
        {
            Ray r = new Ray(t.position, Vector3.down);
            RaycastHit hit;
            if (Physics.Raycast(r, out hit, Mathf.Infinity, layerMask))
            {
                return hit.distance;
            }

            return -1;
        }

        /// <summary>
        /// Component-wise product, for example (1,2,3) and (2,0,-1) give (2,0,-3).
        /// </summary>
        public static Vector3 A_sp_mul_B(Vector3 a, Vector3 b)
        {
            float x = a.x * b.x;
            float y = a.y * b.y;
            float z = a.z * b.z;
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Only x and y are replaced; the transform keeps its current z.
        /// </summary>
        public static void SetPositionV2(Transform target, Vector2 pos)
        {
            var pp = target.position;
            pp.x = pos.x;
            pp.y = pos.y;
            target.position = pp;
        }

        /// <summary>
        /// Lerps from src toward target, then caps how far each axis may move in this call. For
        /// example, src (0,0), target (10,0), t 0.5 and maxX 2 lerp to x 5; the step of 5 exceeds
        /// 2, so x becomes 2.
        /// </summary>
        public static Vector2 LerpV2(Vector2 src, Vector2 target, float t, float maxX = -1, float maxY = -1)
        {
            Vector2 pos = Vector2.Lerp(src, target, t);
            Vector2 d = pos - src;

            // A limit of zero or below, as with the default -1, leaves that axis unclamped. The
            // sign of d picks which side of src the cap applies to.
            if (maxX > 0)
            {
                if (d.x > 0)
                {
                    if (d.x > maxX)
                    {
                        pos.x = src.x + maxX;
                    }
                }
                else
                {
                    if (d.x < -maxX)
                    {
                        pos.x = src.x - maxX;
                    }
                }
            }
            if (maxY > 0)
            {
                if (d.y > 0)
                {
                    if (d.y > maxY)
                    {
                        pos.y = src.y + maxY;
                    }
                }
                else
                {
                    if (d.y < -maxY)
                    {
                        pos.y = src.y - maxY;
                    }
                }
            }

            return pos;
        }

        public static Vector2 RandomVector2(Vector2 start, Vector2 end)
        {
            // The float Random.Range includes both ends, so either bound can be returned on each
            // axis.
            float randomX = UnityEngine.Random.Range(start.x, end.x);
            float randomY = UnityEngine.Random.Range(start.y, end.y);
            return new Vector2(randomX, randomY);
        }

        public static float GetDistance(Transform t1, Transform t2)
        {
            return (t1.position - t2.position).magnitude;
        }

        /// <summary>
        /// Squared distance skips the square root; compare it against a squared threshold such as
        /// dis * dis.
        /// </summary>
        public static float GetDistance2(Transform t1, Transform t2)
        {
            return (t1.position - t2.position).sqrMagnitude;
        }
        public static float GetDistance2(Vector3 p1, Vector3 p2)
        {
            return (p1 - p2).sqrMagnitude;
        }

        //XZ平面
        public static float GetDistance_XZ(Transform t1, Transform t2)
        {
            // Dropping y measures only horizontal separation, so (0,10,3) against (0,0,0) gives 3.
            var t = (t1.position - t2.position);
            t.y = 0;
            return t.magnitude;
        }
        public static float GetDistance_XZ(Vector3 p1, Vector3 p2)
        {
            var t = (p1 - p2);
            t.y = 0;
            return t.magnitude;
        }
        public static float GetDistance2_XZ(Transform t1, Transform t2)
        {
            var t = (t1.position - t2.position);
            t.y = 0;
            return t.sqrMagnitude;
        }

        public static float GetDistance2_XZ(Vector3 t1, Vector3 t2)
        {
            var t = (t1 - t2);
            t.y = 0;
            return t.sqrMagnitude;
        }

        public static float GetDistance(Vector3 v1, Vector3 v2)
        {
            return (v1 - v2).magnitude;
        }

        /// <summary>
        /// Only x is compared, and the test is strict, so a gap exactly equal to dis returns false.
        /// </summary>
        public static bool CheckInDistanceX(Vector3 p1, Vector3 p2, float dis)
        {
            return Mathf.Abs(p1.x - p2.x) < dis;
        }

        public static bool CheckInDistanceX(Transform p1, float x, float dis)
        {
            return Mathf.Abs(p1.position.x - x) < dis;
        }

        /// <summary>
        /// True when des lies closer to src than one fixed-timestep move at speed velo. For
        /// example, velo 5 with a 0.02 s fixed step gives a radius of 0.1, which lets a mover stop
        /// on the point instead of stepping past it.
        /// </summary>
        public static bool CheckNearby_Velo(Vector3 des, Vector3 src, float velo)
        {
            Vector3 p = des - src;
            SLog.Print("fuck mantude = " + p.magnitude + " dis = " + velo * Time.deltaTime);
            if (p.magnitude < velo * Time.fixedDeltaTime)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when target.x is smaller than the user's x; equal x values give false.
        /// </summary>
        public static bool CheckLeft(Transform user, Vector3 target)
        {
            return user.position.x - target.x > 0;
        }

        public static bool CheckLeft(Vector3 user, Vector3 target)
        {
            return user.x - target.x > 0;
        }

        public static bool CheckNearby_Velo_XZ(Vector3 des, Vector3 src, float velo)
        {
            Vector3 p = des - src;
            p.y = 0;
            // Same test as CheckNearby_Velo but with height ignored, so a target directly above or
            // below counts as reached.
            if (p.magnitude < velo * Time.fixedDeltaTime)
            {
                return true;
            }

            return false;
        }

        public static bool CheckNearby_XZ(Vector3 des, Vector3 src, float dis)
        {
            Vector3 sub = des - src;
            sub.y = 0;
            // Strict comparison: a horizontal distance exactly equal to dis is not nearby.
            if (sub.magnitude < dis)
            {
                return true;
            }

            return false;
        }

        public static string GetCurrentSceneName()
        {
            return SceneManager.GetActiveScene().name;
        }

        public static Scene GetCurrentScene()
        {
            return SceneManager.GetActiveScene();
        }

        /// <summary>
        /// Walks every loaded scene in SceneManager order, logs each comparison, and returns the
        /// first scene whose name matches ignoring case. It returns null when none matches.
        /// </summary>
        public static Scene? GetCurrentSceneByName(string name)
        {
            int sceneCount = SceneManager.sceneCount;
            for (int i = 0; i < sceneCount; i++)
            {
                Scene s = SceneManager.GetSceneAt(i);
                SLog.Print($"{s.name} ?= {name}");
                if (s.name.ToLower() == name.ToLower())
                {
                    return s;
                }
            }

            return null;
        }

        public static Scene? GetCurrentSceneByCond(Func<string, bool> nameFilter)
        {
            int sceneCount = SceneManager.sceneCount;
            for (int i = 0; i < sceneCount; i++)
            {
                Scene s = SceneManager.GetSceneAt(i);
                // The filter always receives the lower-cased scene name, so its tests must be
                // written in lower case.
                string name = s.name.ToLower();
                if (nameFilter(name))
                {
                    return s;
                }
            }

            return null;
        }

        /// <summary>
        /// True if any loaded scene has exactly this name, case-sensitive. The scene does not have
        /// to be the active one, and the loop runs to the end even after a match.
        /// </summary>
        public static bool CheckSceneIsActive(string sceneName)
        {
            bool isSceneActive = false;
            int sceneCount = SceneManager.sceneCount;
            for (int i = 0; i < sceneCount; i++)
            {
                if (SceneManager.GetSceneAt(i).name == sceneName)
                {
                    isSceneActive = true;
                }   
            }
            return isSceneActive;
        }

        public static String RemoveCloneString(string src)
        {
            // Seven is the length of "(Clone)". Only one suffix is removed, so
            // "Enemy(Clone)(Clone)" becomes "Enemy(Clone)".
            if (src.EndsWith("(Clone)"))
            {
                src = src.Substring(0, src.Length - 7);
            }
            return src;
        }
        public static String RemoveCloneString(GameObject go)
        {
            // Renames the GameObject itself, then returns the new name.
            go.name = RemoveCloneString(go.name);
            return go.name;
        }


        public static GameObject LoadResourcePrefab(string path)
        {
            return Resources.Load<GameObject>(path);
        }

        public static GameObject LoadPrefabSrcAsset(string assetPath)
        {
            // Blocks until the asset manager's load handle finishes and returns the prefab asset
            // itself, not an instance.
            return SAssetsManager.Instance.LoadAsset<GameObject>(assetPath).WaitForCompletion();
        }

        /// <summary>
        /// Instantiation goes through the asset manager by address. The rest follows the same
        /// parenting and renaming steps as InstantiatePrefab.
        /// </summary>
        public static GameObject InstantiatePrefabAsset(string assetPath, Transform parent = null, bool removeCloneString = true)
        {
            GameObject go = SAssetsManager.Instance.Instantiate(assetPath);
            if (parent != null)
            {
                // Assigning parent keeps the world position, so localPosition is reset afterwards
                // to place the object at the parent's origin. Rotation and scale keep their world
                // values.
                go.transform.parent = parent;
                go.transform.localPosition = Vector3.zero;
            }
            if (removeCloneString)
            {
                SUtils.RemoveCloneString(go);
            }
            return go;
        }
        public static GameObject InstantiatePrefab(GameObject src, Transform parent = null, bool removeCloneString = true)
        {
            GameObject go = GameObject.Instantiate(src);
            if (parent != null)
            {
                // SetParent with its default argument also keeps world placement, so the same
                // local reset follows.
                go.transform.SetParent(parent);
                go.transform.localPosition = Vector3.zero;
            }
            if (removeCloneString)
            {
                SUtils.RemoveCloneString(go);
            }
            return go;
        }

        public static GameObject InstantiateResourcePrefab(string path, Transform parent = null, bool removeCloneString = true)
        {
            GameObject src = Resources.Load<GameObject>(path);
            // A missing Resources path raises a plain Exception whose message is the path, before
            // anything is instantiated.
            if (src == null)
            {
                throw new Exception(path);
            }
            GameObject go = GameObject.Instantiate(src);
            if (parent != null)
            {
                go.transform.parent = parent;
                go.transform.localPosition = Vector3.zero;
            }
            if (removeCloneString)
            {
                SUtils.RemoveCloneString(go);
            }
            return go;
        }

        /// <summary>
        /// C# % keeps the dividend's sign, so -30 stays -30 and then becomes 330, while 725 becomes
        /// 5. Results fall in [0, 360).
        /// </summary>
        public static float ToDeg360(float deg)
        {
            deg = deg % 360;
            if (deg < 0)
            {
                deg += 360;
            }
            return deg;
        }

        /// <summary>
        /// Atan2(x, z) gives the yaw in radians measured from +Z toward +X, within (-π, π]. A
        /// target straight along +X gives π/2. Height has no effect because dir.y is never read.
        /// </summary>
        public static float GetRadPlaneXZ(Transform self, Vector3 target)
        {
            Vector3 dir = target - self.position;
            return Mathf.Atan2(dir.x, dir.z);
        }
        public static float GetRadPlaneXZDeg(Transform self, Vector3 target)
        {
            return GetRadPlaneXZ(self, target) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Negative dot product with the target's forward axis means the point is behind it. A
        /// point exactly level with the target (dot 0) is not behind.
        /// </summary>
        public static bool PointBehindTarget(Vector3 point, Transform target)
        {
            return Vector3.Dot(point - target.position, target.forward) < 0;
        }

        /// <summary>
        /// The direction is flattened, but the ray starts at start's own height. offset moves the
        /// origin forward and shortens the length by the same amount, so the ray still ends above
        /// or below target. For example, start (0,0,0) and target (0,5,4) with offset 1 cast from
        /// (0,0,1) for 3 units. The default mask 1 covers only layer 0.
        /// </summary>
        public static bool RaycastXZ(Vector3 start, Vector3 target, int layerMask = 1, float offset = 0.0f)
        {
            Vector3 dir = target - start;
            dir.y = 0;
            float dis = dir.magnitude;
            dir = dir / dis;
            return Physics.Raycast(start + dir * offset, dir, dis - offset, layerMask);
        }

        /// <summary>
        /// Each pair prints as "[key, value]" followed by ", ", and the trailing separator is kept,
        /// giving for example "[a, 1], [b, 2], ".
        /// </summary>
        public static String GetDictionaryString<K, V>(Dictionary<K, V> dictionary)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in dictionary)
            {
                sb.Append(item.ToString()).Append(", ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Prefixes each item with its index. Without getStr, each item is followed by a comma,
        /// giving "[0]a,[1]b,". With getStr, no separator is added. An element that is not a T
        /// throws InvalidCastException from the foreach cast.
        /// </summary>
        public static String GetListString<T>(System.Collections.IEnumerable list, Func<T, string> getStr = null)
        {
            StringBuilder sb = new StringBuilder();
            int index = 0;
            foreach (T item in list)
            {
                sb.Append('[').Append(index++).Append(']');
                if (getStr != null)
                {
                    sb.Append(getStr(item));
                }
                else
                {
                    sb.Append(item.ToString()).Append(',');
                }
            }
            return sb.ToString();
        }


        public static T GetField<T>(object obj, string fieldName)
        {
            // Both field helpers forward directly to SReflectUtils.
            return SReflectUtils.GetField<T>(obj, fieldName);
        }

        public static void SetField<T>(object obj, string fieldName, T value)
        {
            SReflectUtils.SetField<T>(obj, fieldName, value);
        }




        /// <summary>
        /// Checks trans itself first, then climbs parent by parent. It returns the nearest match or
        /// null when the root is passed without one.
        /// </summary>
        public static Transform FindTransformParent(Transform trans, string name)
        {
            Transform result = null;
            if (trans.name == name)
            {
                return trans;
            }
            Transform curTrans = trans.parent;
            while (curTrans != null)
            {
                if (curTrans.name == name)
                {
                    result = curTrans;
                    break;
                }
                curTrans = curTrans.parent;
            }

            return result;
        }

        /// <summary>
        /// Depth-first preorder search: trans first, then each child by name before descending into
        /// it. It stops at the first match and returns null if none exists.
        /// </summary>
        public static Transform FindTransformRecurse(Transform trans, String name)
        {
            Transform result = null;
            if (trans.name == name)
            {
                return trans;
            }

            for (int i = 0; i < trans.childCount; i++)
            {
                var curTrans = trans.GetChild(i);
                if (curTrans.name == name)
                {
                    result = curTrans;
                    break;
                }
                else
                {
                    result = FindTransformRecurse(curTrans, name);
                    // Transform's implicit bool is false for null, so an empty subtree lets the
                    // loop try the next sibling.
                    if (result)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Appends every descendant's component of type T in depth-first preorder; trans itself is
        /// not checked here.
        /// </summary>
        static void find_components_recurse<T>(Transform trans, List<T> ret)
        {
            for (int i = 0; i < trans.childCount; i++)
            {
                var curTrans = trans.GetChild(i);
                T comp = curTrans.GetComponent<T>();
                // With an unconstrained T, != null is a plain reference test that bypasses Unity's
                // overloaded equality. The string test is what drops a result that reports itself
                // as "null".
                if (comp != null && comp.ToString() != "null")
                {
                    ret.Add(comp);
                }
                if (curTrans.childCount > 0)
                {
                    find_components_recurse<T>(curTrans, ret);
                }
            }
        }

        public static T[] FindComponentsRecurse<T>(Transform trans)
        {
            List<T> ret = new List<T>();

            // The root's own component comes first, followed by descendants in preorder.
            T comp = trans.GetComponent<T>();
            if (comp != null && comp.ToString() != "null")
            {
                ret.Add(comp);
            }

            find_components_recurse<T>(trans, ret);
            return ret.ToArray();
        }

        /// <summary>
        /// Exact, case-sensitive comparison. It returns the first matching index, or -1 when
        /// absent.
        /// </summary>
        public static int FindIndexOfStrings(string targetStr, string[] strArray)
        {
            for (int i = 0; i < strArray.Length; i++)
            {
                if (targetStr == strArray[i])
                    return i;
            }

            return -1;
        }


        /// <summary>
        /// Scales the sprite's full texture size by the smaller of the two ratios, so the result
        /// fits inside size and keeps the texture's aspect ratio. For example, a 200x100 texture in
        /// 100x100 gives rx 0.5 and ry 1, so the result is 100x50. A null sprite returns size
        /// unchanged.
        /// </summary>
        public static Vector2 SpriteFitSize(Sprite sprite, Vector2 size)
        {
            if (sprite == null) return size;
            float width = sprite.texture.width;
            float height = sprite.texture.height;
            float rx = size.x / width;
            float ry = size.y / height;
            Vector2 ret;
            if (rx < ry)
            {
                ret = new Vector2(width * rx, height * rx);
            }
            else
            {
                ret = new Vector2(width * ry, height * ry);
            }

            return ret;
        }

        public static GameObject FindInSceneRootNode(string name)
        {
            int sceneCount = SceneManager.sceneCount;
            GameObject target = null;
            for (int i = 0; i < sceneCount; i++)
            {
                // Scenes are searched in SceneManager order, and only root objects are matched,
                // not deeper children.
                target = FindInSceneRootNode(SceneManager.GetSceneAt(i), name);
                if (target != null)
                {
                    return target;
                }
            }

            return null;
        }

        public static T FindSceneComponent<T>(string name) where T : Component
        {
            int sceneCount = SceneManager.sceneCount;

            for (int i = 0; i < sceneCount; i++)
            {
                Scene sc = SceneManager.GetSceneAt(i);
                var rootNode = sc.GetRootGameObjects();

                for (int j = 0; j < rootNode.Length; j++)
                {
                    // Transform.Find searches below each root, accepting a slash-separated path,
                    // and never matches the root itself. The first found object that carries T
                    // wins.
                    Transform t = rootNode[j].transform.Find(name);
                    if (t)
                    {
                        var r = t.GetComponent<T>();
                        if (r != null) return r;
                    }
                }
            }

            return null;
        }

        public static GameObject FindSceneObject(string name)
        {
            int sceneCount = SceneManager.sceneCount;

            for (int i = 0; i < sceneCount; i++)
            {
                Scene sc = SceneManager.GetSceneAt(i);
                var rootNode = sc.GetRootGameObjects();

                for (int j = 0; j < rootNode.Length; j++)
                {
                    // Like FindSceneComponent, but it returns the first object found under any
                    // root, whatever its components.
                    Transform t = rootNode[j].transform.Find(name);
                    if (t) return t.gameObject;
                }
            }

            return null;
        }

        public static GameObject FindInSceneRootNode(string name1, string name2)
        {
            int sceneCount = SceneManager.sceneCount;
            GameObject target = null;
            for (int i = 0; i < sceneCount; i++)
            {
                // Only the first scene holding a root named name1 is used; name2 is then resolved
                // beneath that root with Transform.Find.
                target = FindInSceneRootNode(SceneManager.GetSceneAt(i), name1);
                if (target != null)
                {
                    return target.transform.Find(name2).gameObject;
                }
            }

            return null;
        }

        public static GameObject FindInSceneRootNode(Scene scene, string name)
        {
            var rootNode = scene.GetRootGameObjects();
            for (int i = 0; i < rootNode.Length; i++)
            {
                if (rootNode[i].name == name)
                {
                    return rootNode[i];
                }
            }

            return null;
        }

        public static void GetAllSceneRootNode(List<GameObject> output)
        {
            // Appends to output without clearing it, so repeated calls accumulate roots.
            int sceneCount = SceneManager.sceneCount;
            for (int i = 0; i < sceneCount; i++)
            {
                SUtils.GetInSceneRootNode(SceneManager.GetSceneAt(i), output);
            }
        }

        public static GameObject GetInSceneRootNode(Scene scene, List<GameObject> output)
        {
            var rootNode = scene.GetRootGameObjects();
            for (int i = 0; i < rootNode.Length; i++)
            {
                // Results reach the caller through output; the return value is null.
                output.Add(rootNode[i]);
            }

            return null;
        }

        public static Sprite LoadSprite(string spritePath)
        {
            // Blocks on the asset manager load, like LoadPrefabSrcAsset.
            return SAssetsManager.Instance.LoadAsset<Sprite>(spritePath).WaitForCompletion();
        }

        public static Sprite LoadSprite(string spritePath, string frameName)
        {
            // LoadAll returns every sprite stored at the Resources path, such as the slices of a
            // sheet. The first one named frameName is returned, or null.
            var arr = Resources.LoadAll<Sprite>(spritePath);
            for (int i = 0; i < arr.Length; i++) 
                if(arr[i].name == frameName) return arr[i];
            return null;
        }

        public static Sprite LoadSpriteAsset(string spritePath, string frameName)
        {
            // Builds the "address[subobject]" form that Addressables uses to reach one sprite
            // inside a sheet.
            string path = spritePath + "[" + frameName + "]";
            return SAssetsManager.Instance.LoadAsset<Sprite>(path).WaitForCompletion();
        }

        public static Sprite LoadSprite(string spritePath, int index)
        {
            var arr = Resources.LoadAll<Sprite>(spritePath);
            // The index follows the order LoadAll returns. An index outside it throws
            // IndexOutOfRangeException.
            return arr[index];
        }

        /// <summary>
        /// Each slot swaps with itself or a later slot (Fisher-Yates), so every order can come out.
        /// Arrays of length 0 or 1 are left as they are.
        /// </summary>
        public static void Shuffe<T>(ref T[] args)
        {
            int cnt = args.Length - 1;
            for(int i =0;i<cnt;i++)
            {
                // The int overload of Random.Range excludes its maximum, so randomSelect falls in
                // [i, Length-1].
                int randomSelect = UnityEngine.Random.Range(i, args.Length);
                T t = args[i];
                args[i] = args[randomSelect];
                args[randomSelect] = t;
            }
        }

        public static string RandomString(params string[] stringArray)
        {
            // An empty array has no valid index and throws.
            return stringArray[UnityEngine.Random.Range(0, stringArray.Length)];
        }

        /// <summary>
        /// Scratch list shared by both RandomValues overloads; each call clears it before and after
        /// use.
        /// </summary>
        static List<System.Object> _tempRandomList = new List<System.Object>();
        /// <summary>
        /// Picks up to N distinct elements without replacement by running only the first N steps of
        /// a Fisher-Yates pass over a copy. output is cleared first. For example, 5 sources and N 2
        /// yield 2 items, while N 9 yields all 5 in random order.
        /// </summary>
        public static void RandomValues<T>(IList<T> srcData, IList<T> output, int N)
        {
            output.Clear();
            _tempRandomList.Clear();
            if (N <= 0) return;
            for (int i = 0; i < srcData.Count; i++)
            {
                _tempRandomList.Add(srcData[i]);
            }
            int count = _tempRandomList.Count;
            for (int i = 0; i < N && i < count; i++)
            {
                int index = UnityEngine.Random.Range(i, count);
                object obj = _tempRandomList[index];
                // Slot i is never read again, so only the picked slot needs the unpicked value
                // moved into it; a full swap is not required.
                _tempRandomList[index] = _tempRandomList[i];
                output.Add((T)obj);
            }
            _tempRandomList.Clear();
        }

        public static void RandomValues<T>(T[] srcData, IList<T> output, int N)
        {
            output.Clear();
            _tempRandomList.Clear();
            for (int i = 0; i < srcData.Length; i++)
            {
                _tempRandomList.Add(srcData[i]);
            }

            // With N of zero or below, the loop never runs and output stays empty, matching the
            // IList overload.
            for (int i = 0; i < N && i < _tempRandomList.Count; i++)
            {
                int index = UnityEngine.Random.Range(i, _tempRandomList.Count);
                object obj = _tempRandomList[index];
                _tempRandomList[index] = _tempRandomList[i];
                output.Add((T)obj);
            }
            _tempRandomList.Clear();
        }
        //--------------eventmanager
        public static void Event(string ev, Action<object[]> handle, string key = null)
        {
            // Each event helper forwards unchanged to the SEventManager singleton; key is passed
            // through as given.
            SEventManager.Instance.AddEventListener(ev, handle, key);
        }
        public static void UnEvent(string ev, Action<object[]> handle)
        {
            SEventManager.Instance.RemoveEventListener(ev, handle);
        }
        public static void UnEventAll()
        {
            SEventManager.Instance.RemoveAllEventListener();
        }
        public static void Trigger(string ev)
        {
            // Handlers registered for ev receive null rather than an empty array.
            SEventManager.Instance.TriggerEvent(ev, null);
        }
        public static void Trigger(string ev, params System.Object[] args)
        {
            SEventManager.Instance.TriggerEvent(ev, args);
        }

        public static T RandomSelectFromArray<T>(List<T> list)
        {
            // An empty list throws ArgumentOutOfRangeException.
            int index = UnityEngine.Random.Range(0, list.Count);
            return list[index];
        }
        public static T RandomSelectFromArray<T>(T[] list)
        {
            int index = UnityEngine.Random.Range(0, list.Length);
            return list[index];
        }
        //按权重随机返回数组索引
        public static int RandomSelectByWeight(List<float> weights)
        {
            // Roulette selection: the total weight is summed first.
            float sum = 0.0f;
            for (int i = 0; i < weights.Count; i++)
            {
                float item = weights[i];
                sum += item;
            }

            // Random.value lies in [0, 1], so randomVal falls between 0 and the total. For
            // example, weights [1, 3] with value 0.5 give randomVal 2; the running sum is 1 at
            // index 0 (too small) and 4 at index 1, so 1 is returned. An empty list returns -1.
            float randomVal = UnityEngine.Random.value * sum;
            sum = 0.0f;
            for (int i = 0; i < weights.Count; i++)
            {
                sum += weights[i];
                if (randomVal <= sum)
                {
                    return i;
                }
            }

            //集合最后有一个是0
            return -1;
        }
        public static int RandomSelectByWeight(float[] weights)
        {
            float sum = 0.0f;
            for (int i = 0; i < weights.Length; i++)
            {
                float item = weights[i];
                sum += item;
            }

            // Same walk as the List overload; a heavier weight covers a wider slice of [0, sum].
            float randomVal = UnityEngine.Random.value * sum;
            sum = 0.0f;
            for (int i = 0; i < weights.Length; i++)
            {
                sum += weights[i];
                if (randomVal <= sum)
                {
                    return i;
                }
            }

            //集合最后有一个是0
            return -1;
        }

        public static bool CheckValueInRange(float v, Vector2 range)
        {
            // Half-open range: range.x is included, range.y is not, so 5 lies in (0,5) only if the
            // upper bound exceeds 5.
            return (v >= range.x) && (v < range.y);
        }
    }
}

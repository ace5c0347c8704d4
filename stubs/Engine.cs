// Stand-in for the Unity engine: THE HOST SIDE. Everything only a host does - advance a frame,
// press a key, click a GUI button, put an asset under a path, name a layer, reset between tests -
// sits in this one class. Nothing in src/ calls it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly HashSet<string> _pendingClicks = new HashSet<string>();
        static float _fixedTime;

        /// <summary>Advances one frame by a real delta (seconds).</summary>
        public static void Step(float delta = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = delta;
            Time.unscaledTime += delta;
            Time.deltaTime = Time.smoothDeltaTime = delta * Time.timeScale;
            Time.time += Time.deltaTime;
            GUI._clicked.UnionWith(_pendingClicks);
            _pendingClicks.Clear();

            StartPending();
            Time.deltaTime = Time.fixedDeltaTime;
            while (_fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                _fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.CheckTriggers();
            }
            Time.deltaTime = delta * Time.timeScale;
            StartPending();
            Broadcast("Update");
            Runtime.ResumeCoroutines();
            foreach (var c in Components<Component>())
            {
                if (c is Animator a) a.Step();
                else if (c is NavMeshAgent n) n.Step(Time.deltaTime);
            }
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            Gizmos._drawn.Clear();
            Broadcast("OnDrawGizmos");
            Runtime.FlushDestroy();
            Input._down.Clear(); Input._up.Clear(); Input._mouseDown.Clear();
            GUI._clicked.Clear();
        }

        public static void Run(int frames, float delta = 1f / 60f)
        {
            for (int i = 0; i < frames; i++) Step(delta);
        }

        static IEnumerable<T> Components<T>() where T : Component =>
            Runtime.Objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g._components.OfType<T>().ToArray());

        static bool Live(MonoBehaviour mb) => !mb._destroyed && mb.enabled && mb._go.activeInHierarchy;
        static List<MonoBehaviour> Live() => Components<MonoBehaviour>().Where(Live).ToList();

        static void StartPending()
        {
            foreach (var mb in Live())
                if (!mb._started && Live(mb)) { mb._started = true; Runtime.Call(mb, "Start"); }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in Live())
                if (Live(mb) && mb._started) Runtime.Call(mb, message);
        }

        /// <summary>Resets scenes, objects, time, input and registries so that a test starts clean.</summary>
        public static void Reset()
        {
            Runtime.Reset();
            SceneManagement.SceneManager.Reset();
            Resources._assets.Clear();
            AddressableAssets.Addressables._assets.Clear();
            LayerMask.Reset();
            Physics.Reset();
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.unscaledTime = Time.smoothDeltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            _fixedTime = 0;
            Input._held.Clear(); Input._down.Clear(); Input._up.Clear(); Input._mouseDown.Clear(); Input._axes.Clear();
            GUI._clicked.Clear(); _pendingClicks.Clear();
            Gizmos._drawn.Clear();
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
        }

        public static void PressKey(KeyCode key) { if (Input._held.Add(key)) Input._down.Add(key); }
        public static void ReleaseKey(KeyCode key) { if (Input._held.Remove(key)) Input._up.Add(key); }
        public static void SetAxis(string axis, float value) => Input._axes[axis] = value;
        public static void PressMouseButton(int button) => Input._mouseDown.Add(button);
        /// <summary>GUI.Button with this label returns true in the next frame's OnGUI.</summary>
        public static void ClickButton(string label) => _pendingClicks.Add(label);

        /// <summary>A GameObject held as an asset (a prefab): in no scene, never awake, copied by Instantiate.</summary>
        public static GameObject NewPrefab(string name) => new GameObject(name, Runtime.AssetScene);
        public static void PutResource(string path, Object asset)
        {
            if (!Resources._assets.TryGetValue(path, out var list)) Resources._assets[path] = list = new List<Object>();
            list.Add(asset);
        }
        public static void PutAddressable(string key, Object asset) => AddressableAssets.Addressables._assets[key] = asset;
        public static void NameLayer(int layer, string name) => LayerMask._names[layer] = name;

        /// <summary>Gives an animator's controller a layer: its states in order, with the behaviours on each.</summary>
        public static void AddAnimatorLayer(Animator animator, params (string state, StateMachineBehaviour[] behaviours)[] states)
        {
            var layer = new Animator.Layer();
            layer.states.AddRange(states);
            animator._layers.Add(layer);
        }

        /// <summary>The wire cubes drawn in the last frame's OnDrawGizmos.</summary>
        public static IReadOnlyList<(Color color, Vector3 center, Vector3 size)> GizmoDrawings => Gizmos._drawn;
    }
}

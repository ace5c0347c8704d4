// Stand-in for the Unity engine: animator, audio, rendering, gizmos, input, GUI and UI, each plain (see README).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string _name;
        public bool IsName(string name) => _name == name;
    }

    public class Animator : Behaviour
    {
        internal class Layer
        {
            public List<(string state, StateMachineBehaviour[] behaviours)> states = new List<(string, StateMachineBehaviour[])>();
            public string current, pending;
        }
        internal readonly List<Layer> _layers = new List<Layer>();

        public int layerCount => _layers.Count;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { _name = _layers[layerIndex].current };

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        /// <summary>
        /// normalizedTime is ignored here, and the state starts at the next Step. Unity starts the
        /// state at that fraction of its length.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (layer < 0) layer = Math.Max(0, _layers.FindIndex(l => l.states.Any(s => s.state == stateName)));
            if (layer >= _layers.Count || !_layers[layer].states.Any(s => s.state == stateName))
            {
                Debug.LogWarning($"Animator.GotoState: State could not be found: {stateName}");
                return;
            }
            _layers[layer].pending = stateName;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour =>
            _layers.SelectMany(l => l.states).SelectMany(s => s.behaviours).OfType<T>().ToArray();

        StateMachineBehaviour[] Behaviours(Layer l, string state) => l.states.First(s => s.state == state).behaviours;

        /// <summary>One animation step: the first state of each layer is entered; a Play switches state (exit old, enter new).</summary>
        internal void Step()
        {
            if (!isActiveAndEnabled) return;
            for (int i = 0; i < _layers.Count; i++)
            {
                var l = _layers[i];
                if (l.current == null && l.pending == null && l.states.Count > 0) l.pending = l.states[0].state;
                if (l.pending == null) continue;
                if (l.current != null)
                    foreach (var b in Behaviours(l, l.current)) b.OnStateExit(this, GetCurrentAnimatorStateInfo(i), i);
                l.current = l.pending;
                l.pending = null;
                foreach (var b in Behaviours(l, l.current)) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(i), i);
            }
        }
    }

    public sealed class AnimationClip : Object { }

    public sealed class AudioClip : Object
    {
        internal float length;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency == 0 ? 0 : (float)lengthSamples / frequency };
    }

    /// <summary>isPlaying from Play until the clip's length has passed in unscaled time, paused time not counted.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        float _endTime = float.NegativeInfinity, _pausedAt;
        bool _paused;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool isPlaying => !_paused && Time.unscaledTime < _endTime;

        void Begin(float length) { _paused = false; _endTime = Math.Max(_endTime, Time.unscaledTime + length); }
        public void Play() { Stop(); if (m_Clip != null) Begin(m_Clip.length); }
        /// <summary>
        /// volumeScale is ignored here, whereas Unity scales the one-shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { if (clip != null) Begin(clip.length); }
        public void Pause() { if (_paused || !isPlaying) return; _paused = true; _pausedAt = Time.unscaledTime; }
        public void UnPause() { if (!_paused) return; _paused = false; _endTime += Time.unscaledTime - _pausedAt; }
        public void Stop() { _paused = false; _endTime = float.NegativeInfinity; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Vector2 m_Size = new Vector2(1, 1);
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// pivot is dropped here, whereas Unity keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public sealed class Mesh : Object
    {
        readonly Dictionary<int, List<Vector2>> _uvs = new Dictionary<int, List<Vector2>>();
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; _uvs.Clear(); }
        public void GetUVs(int channel, List<Vector2> uvs)
        {
            uvs.Clear();
            if (_uvs.TryGetValue(channel, out var list)) uvs.AddRange(list);
        }
        public void SetUVs(int channel, List<Vector2> uvs) => _uvs[channel] = new List<Vector2>(uvs);
    }

    public sealed class Gizmos
    {
        /// <summary>What was drawn in the last frame's OnDrawGizmos: (colour, centre, size).</summary>
        internal static List<(Color color, Vector3 center, Vector3 size)> _drawn = new List<(Color, Vector3, Vector3)>();
        public static Color color { get; set; } = Color.white;
        public static void DrawWireCube(Vector3 center, Vector3 size) => _drawn.Add((color, center, size));
    }

    public sealed class Canvas : Behaviour { }

    public enum CursorLockMode { None, Locked, Confined }
    public class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public class Input
    {
        internal static HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        internal static HashSet<int> _mouseDown = new HashSet<int>();
        internal static Dictionary<string, float> _axes = new Dictionary<string, float>();
        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        /// <summary>
        /// An axis that was never set reads as 0 in this stub. Unity throws an ArgumentException
        /// for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out var v) ? v : 0;
        public static bool GetMouseButtonDown(int button) => _mouseDown.Contains(button);
    }

    public class GUI
    {
        internal static HashSet<string> _clicked = new HashSet<string>();
        /// <summary>True in the OnGUI of the frame where the host clicked the button with this label.</summary>
        public static bool Button(Rect position, string text) => _clicked.Remove(text);
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour { }
    public abstract class MaskableGraphic : Graphic { }
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }
    public class Selectable : EventSystems.UIBehaviour { }
    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public bool isFocused { get; private set; }
        /// <summary>
        /// Focus is set at once here, whereas Unity's ActivateInputField takes effect on a later
        /// update.
        /// </summary>
        public void ActivateInputField() => isFocused = true;
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// This stub has no members, while Unity's Assert holds checks such as IsTrue and AreEqual.
    /// </summary>
    public static class Assert { }
}

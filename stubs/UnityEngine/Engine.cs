// Stand-in for the Unity engine (UnityEngine): application, input, debug output, attributes, the camera,
// renderers (which draw nothing and keep their values), the animator and audio.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	[AttributeUsage(AttributeTargets.Field)]
	public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }

	public static class Debug
	{
		/// Where Debug.Log writes; the console unless the host says otherwise.
		public static TextWriter output = Console.Out;
		public static void Log(object message) { output.WriteLine(message); }
		public static void LogWarning(object message) { output.WriteLine("Warning: " + message); }
		public static void LogError(object message) { output.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { output.WriteLine(e); }
		/// <summary>
		/// The two Draw methods here draw nothing, while Unity draws the line or ray in the
		/// editor's Scene view.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
	}

	public static class Application
	{
		internal static bool quitRequested;
		public static bool isPlaying = true;
		public static int targetFrameRate = -1;
		/// The folder for saves: UNITY_PERSISTENT_DATA_PATH when set, else a folder under the user's profile.
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// Ends the host's loop: the host reads isQuitting.
		public static void Quit() { quitRequested = true; }
		public static bool isQuitting { get { return quitRequested; } }
	}

	public static class Cursor { public static bool visible = true; }

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
	}

	/// Unity's key state: the host sets which keys are held, and GetKeyDown is true in the frame a key
	/// went down.
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
		public static void SetKey(KeyCode key, bool down)
		{
			if (down && held.Add(key)) downFrame[key] = Host.frame + 1;
			if (!down) held.Remove(key);
		}
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { int f; return held.Contains(key) && downFrame.TryGetValue(key, out f) && f == Host.frame; }
		internal static void Reset() { held.Clear(); downFrame.Clear(); }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireSphere(Vector3 c, float r) { }
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawRay(Vector3 a, Vector3 d) { }
		public static void DrawWireCube(Vector3 c, Vector3 s) { }
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float aspect = 16f / 9f;
		public static Camera main
		{
			get
			{
				// When no object has the MainCamera tag, this falls back to an object named "Main
				// Camera"; Unity has no fallback by name.
				GameObject go = GameObject.FindWithTag("MainCamera") ?? GameObject.Find("Main Camera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}
		/// The world rectangle this camera sees.
		public Rect ViewRect()
		{
			Vector3 p = transform.position;
			float h = orthographicSize, w = orthographicSize * aspect;
			return new Rect(p.x - w, p.y - h, w * 2f, h * 2f);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			// Points map as if the view were orthographic and unrotated, whatever orthographic
			// holds, while Unity projects through the camera's rotation and, when not
			// orthographic, its perspective.
			Rect r = ViewRect();
			return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Rect r = ViewRect();
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
	}

	public class Texture : Object { public int width = 1, height = 1; }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class Sprite : Object
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public Texture2D texture;
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
	}
	public class Mesh : Object { public Vector3[] vertices = new Vector3[0]; }
	public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		public Color color = Color.white;
		public Material() { }
		public Material(Material source)
		{
			color = source.color;
			floats = new Dictionary<string, float>(source.floats);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetFloat(string name, float v) { floats[name] = v; }
		public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string name, Vector2 v) { offsets[name] = v; }
		public Vector2 GetTextureScale(string name) { Vector2 v; return scales.TryGetValue(name, out v) ? v : Vector2.one; }
		public void SetTextureScale(string name, Vector2 v) { scales[name] = v; }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
	}

	/// Draws nothing: keeps its values, and is visible while its bounds overlap the main camera's view.
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		[NonSerialized] Material instanceMaterial;
		public Material sharedMaterial;
		[NonSerialized] bool visible;
		public Vector2 size = Vector2.one;

		/// The renderer's own copy of its material, made on first use as Unity does.
		public Material material
		{
			get
			{
				if (instanceMaterial == null) instanceMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
				return instanceMaterial;
			}
			set { instanceMaterial = value; }
		}
		public bool isVisible { get { return visible; } }
		public virtual Bounds bounds
		{
			get
			{
				// The box comes from the size field times the scale, with zero depth, and not from
				// a sprite or mesh as in Unity.
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
			}
		}

		internal static void UpdateVisibility()
		{
			Camera cam = Camera.main;
			if (cam == null || !cam.gameObject.activeInHierarchy) return;
			Rect view = cam.ViewRect();
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					Renderer r = c as Renderer;
					if (r == null || r.destroyed) continue;
					Bounds b = r.bounds;
					bool now = r.enabled && view.Overlaps(new Rect(b.min.x, b.min.y, b.size.x, b.size.y));
					if (now == r.visible) continue;
					r.visible = now;
					Messages.Send(go, now ? "OnBecameVisible" : "OnBecameInvisible", null, true);
				}
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public Vector3[] positions = new Vector3[2];
		public float startWidth = 1f, endWidth = 1f;
		public int positionCount { get { return positions.Length; } set { Array.Resize(ref positions, value); } }
		public void SetPosition(int i, Vector3 p)
		{
			// An index past the end grows the line here, while Unity does not raise positionCount
			// for it.
			if (i >= positions.Length) positionCount = i + 1;
			positions[i] = p;
		}
		public Vector3 GetPosition(int i) { return positions[i]; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetVertexCount(int n) { positionCount = n; }
	}

	public class ParticleSystem : Component
	{
		public struct EmissionModule
		{
			internal ParticleSystem owner;
			public bool enabled { get { return owner.emitting; } set { owner.emitting = value; } }
			public float rateOverTimeMultiplier { get { return owner.rate; } set { owner.rate = value; } }
		}
		public struct ShapeModule
		{
			internal ParticleSystem owner;
			public float radius { get { return owner.shapeRadius; } set { owner.shapeRadius = value; } }
			public float arc { get { return owner.shapeArc; } set { owner.shapeArc = value; } }
			public Vector3 scale { get { return owner.shapeScale; } set { owner.shapeScale = value; } }
		}
		public bool emitting = true;
		public float rate = 10f, shapeRadius = 1f, shapeArc = 360f;
		public Vector3 shapeScale = Vector3.one;
		[NonSerialized] bool playing;
		public EmissionModule emission { get { return new EmissionModule { owner = this }; } }
		public ShapeModule shape { get { return new ShapeModule { owner = this }; } }
		/// <summary>
		/// This is 1 while playing and emitting and 0 otherwise, not a count of live particles as
		/// in Unity; Clear below likewise removes nothing.
		/// </summary>
		public int particleCount { get { return playing && emitting ? 1 : 0; } }
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Clear() { }
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;
		public float normalizedTime;
		public int shortNameHash { get { return Animator.StringToHash(stateName); } }
		public bool IsName(string name) { return stateName == name; }
	}

	/// Keeps its parameters; Play and SetTrigger restart the named state, whose normalized time grows by
	/// speed each second. Clips and their events are assets: the host calls the event methods.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly HashSet<string> triggers = new HashSet<string>();
		public float speed = 1f;
		public string state = "Idle";
		[NonSerialized] float stateStart = -1f;
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();

		public static int StringToHash(string name)
		{
			// Built on string.GetHashCode, so hashes differ from Unity's, and they can differ
			// between runs where string hashes are randomized.
			int h = name.GetHashCode();
			names[h] = name;
			return h;
		}
		float Elapsed { get { if (stateStart < 0f) stateStart = Time.time; return Time.time - stateStart; } }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			return new AnimatorStateInfo { stateName = state, normalizedTime = Elapsed * speed };
		}
		public void Play(string stateName) { Play(stateName, 0); }
		public void Play(string stateName, int layer) { state = stateName; stateStart = Time.time; }
		public void Play(int hash, int layer) { string n; Play(names.TryGetValue(hash, out n) ? n : hash.ToString(), layer); }
		/// <summary>
		/// Plays the state named like the trigger at once, while in Unity a trigger only feeds the
		/// controller's transitions.
		/// </summary>
		public void SetTrigger(string name) { triggers.Add(name); Play(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
		public bool GetTrigger(string name) { return triggers.Contains(name); }
		public void SetFloat(string name, float v) { floats[name] = v; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetInteger(string name, int v) { ints[name] = v; }
		public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
		public void SetBool(string name, bool v) { bools[name] = v; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
	}

	public class AudioClip : Object
	{
		public float length = 1f;
		public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
	}

	/// Plays a clip for its length (looping when told); no sound comes out.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, playOnAwake = true, mute;
		[NonSerialized] float startedAt = -1f;
		public bool isPlaying
		{
			get
			{
				if (startedAt < 0f || clip == null) return false;
				if (loop) return true;
				return Time.realtimeSinceStartup - startedAt < clip.length;
			}
		}
		public float time { get { return isPlaying ? Time.realtimeSinceStartup - startedAt : 0f; } }
		public void Play() { startedAt = Time.realtimeSinceStartup; }
		public void Stop() { startedAt = -1f; }
		/// <summary>
		/// Pause forgets the position just as Stop does, while Unity keeps it for UnPause;
		/// PlayOneShot below plays nothing.
		/// </summary>
		public void Pause() { startedAt = -1f; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}
}

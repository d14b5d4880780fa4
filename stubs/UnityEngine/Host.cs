// Stand-in for the Unity engine (UnityEngine): the frame loop that Unity's player runs. The host (the
// example, a test) calls Host.Step to run one frame: Time, Start, FixedUpdate with the physics step,
// Update, coroutines and Invokes, LateUpdate, visibility messages, then the destroys and a scene load.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		/// Length of one frame in unscaled seconds.
		public static float frameTime = 1f / 30f;
		internal static bool building;
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<KeyValuePair<float, Object>> timedDestroys = new List<KeyValuePair<float, Object>>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<MonoBehaviour.Invocation> invokes = new List<MonoBehaviour.Invocation>();
		internal static int frame;
		/// The number of the frame being run.
		public static int Frame { get { return frame; } }
		static float fixedAccumulator;

		/// Runs one frame.
		public static void Step()
		{
			frame++;
			Time.Advance(frameTime);
			RunStarts();
			fixedAccumulator += Time.deltaTime;
			float dt = Time.deltaTime;
			// No cap limits fixed steps per frame here, unlike Unity's Time.maximumDeltaTime, so a
			// long frameTime runs as many FixedUpdates as fit in it.
			while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Call("FixedUpdate");
				Physics2D.Simulate(Time.fixedDeltaTime);
				RunStarts();
			}
			Time.deltaTime = dt;
			RunStarts();
			Call("Update");
			RunInvokes();
			RunCoroutines();
			Call("LateUpdate");
			Renderer.UpdateVisibility();
			for (int i = timedDestroys.Count - 1; i >= 0; i--)
				if (timedDestroys[i].Key <= Time.time)
				{
					Object.Destroy(timedDestroys[i].Value);
					timedDestroys.RemoveAt(i);
				}
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				o.destroyQueued = false;
				Object.DestroyImmediate(o);
			}
			SceneManagement.SceneManager.LoadPending();
		}

		/// Runs frames for the given unscaled seconds.
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / frameTime));
			for (int i = 0; i < frames; i++) Step();
		}

		/// Ends every object, kept ones too, and sets time back to zero: a new run of the player.
		public static void Reset()
		{
			// the run ends as Unity's quit does: its scripts hear OnApplicationQuit first
			foreach (GameObject go in GameObject.all.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && !c.destroyed) Messages.Call(c, "OnApplicationQuit");
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.transform.parent == null) Object.DestroyImmediate(go);
			destroyQueue.Clear(); timedDestroys.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear();
			fixedAccumulator = 0; frame = 0; building = false;
			Time.Reset();
			Input.Reset();
			Application.quitRequested = false;
			SceneManagement.SceneManager.Reset();
			Rewired.ReInput.Reset();
		}

		/// Builds objects as a scene load does: their fields are set before any Awake runs.
		public static void Build(Action builder)
		{
			bool was = building;
			building = true;
			try { builder(); }
			finally { building = was; }
			if (was) return;
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.transform.parent == null) AwakeTree(go);
		}

		/// Makes an object a prefab: an asset outside the scene, never updated, found or unloaded,
		/// that Instantiate copies into the scene.
		public static GameObject Prefab(GameObject go)
		{
			foreach (GameObject d in GameObject.Descendants(go)) { GameObject.all.Remove(d); d.asset = true; }
			go.keepOnLoad = true;
			return go;
		}

		static void Call(string message)
		{
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.started && mb.enabled && !mb.destroyed && go.activeInHierarchy && mb.reenabledFrame != frame)
						Messages.Call(mb, message);
				}
			}
		}

		static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				MonoBehaviour[] list = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (MonoBehaviour mb in list)
				{
					if (mb.destroyed || mb.started) continue;
					if (!mb.enabled || !mb.gameObject.activeInHierarchy) continue;
					mb.started = true;
					Messages.Call(mb, "Start");
				}
			}
		}

		static void RunInvokes()
		{
			foreach (MonoBehaviour.Invocation inv in invokes.ToArray())
			{
				if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
				if (inv.time > Time.time || !invokes.Contains(inv)) continue;
				if (inv.repeat > 0) inv.time += inv.repeat; else invokes.Remove(inv);
				Messages.Call(inv.owner, inv.method);
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.lastFrame == frame) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
				if (co.Ready()) co.Resume();
			}
		}

		internal static void AwakeTree(GameObject root)
		{
			foreach (GameObject go in GameObject.Descendants(root))
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) Activate(c);
		}

		internal static void Activate(Component c)
		{
			if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is MonoBehaviour) Messages.Call(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !b.destroyed && c.gameObject.activeInHierarchy) Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			if (b.enabledCalled) return;
			b.enabledCalled = true;
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null) return;
			// a started behaviour enabled again waits for the next frame's updates
			if (mb.started) mb.reenabledFrame = frame;
			Messages.Call(mb, "OnEnable");
			if (!mb.started) pendingStart.Add(mb);
		}

		internal static void Disable(Behaviour b)
		{
			if (!b.enabledCalled) return;
			b.enabledCalled = false;
			if (b is MonoBehaviour) Messages.Call(b, "OnDisable");
		}

		internal static void Deactivate(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null) Disable(b);
			if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
		}

		internal static void Destroyed(Component c)
		{
			if (c.awoken && c is MonoBehaviour) Messages.Call(c, "OnDestroy");
			c.destroyed = true;
			if (c is MonoBehaviour)
			{
				((MonoBehaviour)c).StopAllCoroutines();
				invokes.RemoveAll(i => i.owner == c);
			}
		}

		internal static void HierarchyActivityChanged(GameObject go, bool before)
		{
			bool after = go.activeInHierarchy;
			if (before == after || building || go.asset) return;
			foreach (GameObject d in GameObject.Descendants(go))
			{
				if (!ActiveBelow(d, go)) continue;
				foreach (Component c in d.components.ToArray())
				{
					if (after) Activate(c); else Deactivate(c);
				}
			}
		}

		static bool ActiveBelow(GameObject d, GameObject top)
		{
			for (Transform t = d.transform; t != null && t.gameObject != top; t = t.parent)
				if (!t.gameObject.activeSelf) return false;
			return true;
		}
	}

	public static class Time
	{
		public static float deltaTime;
		public static float time;
		public static float unscaledDeltaTime;
		public static float unscaledTime;
		public static float realtimeSinceStartup;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount;
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		internal static float levelLoadTime;

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			// This advances by the stepped frame time, not by the wall clock as in Unity.
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			deltaTime = time = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = levelLoadTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForSecondsRealtime : YieldInstruction
	{
		internal float seconds;
		public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
	}
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int lastFrame;
		object waitOn;
		float until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		internal bool Ready()
		{
			if (waitOn is WaitForSeconds) return Time.time >= until;
			if (waitOn is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= until;
			if (waitOn is Coroutine) return ((Coroutine)waitOn).done;
			if (waitOn is AsyncOperation) return ((AsyncOperation)waitOn).isDone;
			// WaitForEndOfFrame, WaitForFixedUpdate and null all resume at the next frame's
			// coroutine pass here; Unity resumes the first at the end of the current frame and the
			// second after the next FixedUpdate.
			return true;
		}

		internal void Resume()
		{
			lastFrame = Host.frame;
			waitOn = null;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				if (!top.MoveNext())
				{
					stack.Pop();
					if (stack.Count == 0) { done = true; Host.coroutines.Remove(this); }
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator) { stack.Push((IEnumerator)cur); continue; }
				waitOn = cur;
				if (cur is WaitForSeconds) until = Time.time + ((WaitForSeconds)cur).seconds;
				if (cur is WaitForSecondsRealtime) until = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)cur).seconds;
				break;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float time, repeat;
		}

		public bool useGUILayout;
		[NonSerialized] internal int reenabledFrame = -1;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(this, routine);
			Host.coroutines.Add(co);
			co.Resume();
			return co;
		}
		public Coroutine StartCoroutine(string method)
		{
			IEnumerator routine = (IEnumerator)Messages.Find(GetType(), method).Invoke(this, null);
			return StartCoroutine(routine);
		}
		public void StopCoroutine(Coroutine co)
		{
			if (co == null) return;
			co.done = true;
			Host.coroutines.Remove(co);
		}
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in Host.coroutines.ToArray())
				if (co.routine == routine) StopCoroutine(co);
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Host.coroutines.ToArray())
				if (co.owner == this) StopCoroutine(co);
		}

		public void Invoke(string method, float time) { InvokeRepeating(method, time, 0f); }
		public void InvokeRepeating(string method, float time, float repeatRate)
		{
			Host.invokes.Add(new Invocation { owner = this, method = method, time = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { Host.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string method) { Host.invokes.RemoveAll(i => i.owner == this && i.method == method); }
		public bool IsInvoking(string method) { return Host.invokes.Exists(i => i.owner == this && i.method == method); }
		public bool IsInvoking() { return Host.invokes.Exists(i => i.owner == this); }

		public static void print(object message) { Debug.Log(message); }
	}
}

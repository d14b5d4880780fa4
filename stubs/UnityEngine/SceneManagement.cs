// Stand-in for the Unity engine: UnityEngine.SceneManagement. Scenes are built by builders that the
// host registers by build index; loading destroys what is not kept by DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// Progress of a background scene load: reaches 0.9 and waits there for allowSceneActivation.
	public class AsyncOperation : YieldInstruction
	{
		internal int scene;
		internal bool loaded;
		public bool allowSceneActivation = true;
		public float progress;
		public bool isDone { get { return loaded; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public int buildIndex;
		public string name;
	}

	public static class SceneManager
	{
		static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
		static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static int pending = -1;
		static int active = -1;
		/// How much of a background load each frame does.
		public static float asyncStep = 0.3f;

		/// Registers the builder of the scene with this build index.
		public static void Register(int buildIndex, Action builder) { builders[buildIndex] = builder; }
		public static Scene GetActiveScene() { return new Scene { buildIndex = active, name = "Scene" + active }; }
		public static int sceneCountInBuildSettings { get { return builders.Count; } }

		/// Loads at the end of the frame, as Unity does.
		public static void LoadScene(int buildIndex)
		{
			if (!builders.ContainsKey(buildIndex)) throw new ArgumentException("Scene " + buildIndex + " is not registered");
			pending = buildIndex;
		}
		public static AsyncOperation LoadSceneAsync(int buildIndex)
		{
			if (!builders.ContainsKey(buildIndex)) throw new ArgumentException("Scene " + buildIndex + " is not registered");
			AsyncOperation op = new AsyncOperation { scene = buildIndex };
			loads.Add(op);
			return op;
		}

		internal static void LoadPending()
		{
			foreach (AsyncOperation op in loads.ToArray())
			{
				op.progress = Mathf.Min(0.9f, op.progress + asyncStep);
				if (op.progress >= 0.9f && op.allowSceneActivation)
				{
					loads.Remove(op);
					Load(op.scene);
					op.progress = 1f;
					op.loaded = true;
				}
			}
			if (pending < 0) return;
			int index = pending;
			pending = -1;
			Load(index);
		}

		/// Loads a scene now: a host's first scene, or a test's.
		public static void Load(int buildIndex)
		{
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.transform.parent == null && !go.keepOnLoad) Object.DestroyImmediate(go);
			active = buildIndex;
			Time.levelLoadTime = Time.time;
			Host.Build(builders[buildIndex]);
		}

		internal static void Reset() { pending = -1; active = -1; loads.Clear(); }
	}
}

using System;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// What the tests share: a new run of the player with the example's scenes and the game's
/// persistent managers, key presses through the Rewired keyboard, and frames with the clips' events.
/// </summary>
public static class World
{
	/// A new run whose current scene holds only the camera and the persistent managers.
	public static void Start()
	{
		Host.Reset();
		// one sequence a test, so that each run plays the same
		UnityEngine.Random.seed = 1;
		Scenes.Register();
		Host.Build(() => { Scenes.MainCamera(); Scenes.Persistent(); });
		// as a level's CameraManager does
		GameManager.gManager.shake = GameManager.gManager.camara.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake>();
		GameManager.gManager.fx = GameManager.gManager.camara.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTransitionsFX>();
	}

	/// A new run, then the given scene of the example.
	public static void Start(int scene)
	{
		Start();
		SceneManager.Load(scene);
		Step();
	}

	public static void Step() { Clips.Step(); }

	public static void Run(float seconds)
	{
		for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Host.frameTime)); i++) Clips.Step();
	}

	public static void Hold(KeyCode key, bool down) { ReInput.controllers.Keyboard.SetKey(key, down); }

	/// Holds a key for the seconds given (one frame when none) and lets it go.
	public static void Press(KeyCode key, float seconds = 0f)
	{
		Hold(key, true);
		Run(seconds);
		Hold(key, false);
		Step();
	}

	/// A solid floor on the ground layer, its top at y = 0.
	public static GameObject Ground(float x = 0f, float width = 60f)
	{
		GameObject g = new GameObject("Ground");
		g.layer = LayerMask.NameToLayer("Ground");
		g.transform.position = new Vector3(x, -0.5f, 0f);
		g.AddComponent<BoxCollider2D>().size = new Vector2(width, 1f);
		return g;
	}

	public static PlayerData Saved(int id = 0) { return GameManager.gManager.savedPlayers[id]; }

	/// The shown text of that name.
	public static UnityEngine.UI.Text Shown(string name)
	{
		foreach (UnityEngine.UI.Text t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
			if (t.name == name) return t;
		return null;
	}
}

using System;
using System.Globalization;
using System.Text;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: plays Unity's part. Registers the scenes, loads the intro menu, then reads typed
/// commands (one a line), presses keys of the Rewired keyboard, steps the frames and prints what a
/// player would see.
/// </summary>
public static class Program
{
	static readonly System.Collections.Generic.Dictionary<string, KeyCode> keys = new System.Collections.Generic.Dictionary<string, KeyCode>
	{
		{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
		{ "accept", KeyCode.Return }, { "cancel", KeyCode.Backspace }, { "pause", KeyCode.Escape },
		{ "jump", KeyCode.Space }, { "shoot", KeyCode.X }, { "dash", KeyCode.C }, { "granade", KeyCode.G },
		{ "box", KeyCode.B }, { "weapon1", KeyCode.Alpha1 }, { "weapon2", KeyCode.Alpha2 }, { "spawn", KeyCode.P },
	};

	public static int Main(string[] args)
	{
		Host.Reset();
		Scenes.Register();
		SceneManager.Load(Scenes.Intro);
		Clips.Step();
		Print();
		string line;
		while (!Application.isQuitting && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			float seconds = 0f;
			bool timed = words.Length < 2 || float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
			Console.WriteLine("> " + line.Trim());
			if (words[0] == "quit") break;
			if (!timed) { Console.WriteLine("seconds are a number, such as 1.5"); continue; }
			if (words[0] == "wait") Run(seconds);
			else if (keys.ContainsKey(words[0])) Press(keys[words[0]], seconds);
			else { Console.WriteLine("commands: " + string.Join(", ", keys.Keys) + ", wait S, quit"); continue; }
			Print();
		}
		if (Application.isQuitting) Console.WriteLine("The game quit.");
		return 0;
	}

	static void Run(float seconds)
	{
		int frames = Math.Max(1, (int)Math.Round(seconds / Host.frameTime));
		for (int i = 0; i < frames && !Application.isQuitting; i++) Clips.Step();
	}

	/// Holds a key for the given seconds (a tap when none), then lets it go for a short while.
	static void Press(KeyCode key, float seconds)
	{
		ReInput.controllers.Keyboard.SetKey(key, true);
		Input.SetKey(key, true);
		Run(seconds);
		ReInput.controllers.Keyboard.SetKey(key, false);
		Input.SetKey(key, false);
		Run(0.2f);
	}

	static void Print()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("scene " + SceneManager.GetActiveScene().buildIndex + ", time " + Time.time.ToString("F1", CultureInfo.InvariantCulture));
		foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			if (!t.enabled || string.IsNullOrEmpty(t.text)) continue;
			sb.Append("  [" + t.name + "] " + t.text);
			if (t.color.a < 1f) sb.Append(" (alpha " + t.color.a.ToString("F1", CultureInfo.InvariantCulture) + ")");
			sb.AppendLine();
		}
		if (GameManager.gManager != null)
			foreach (BasicPlayer p in UnityEngine.Object.FindObjectsOfType<BasicPlayer>())
			{
				if (p.PlayerId >= GameManager.gManager.savedPlayers.Length) continue;
				PlayerData d = GameManager.gManager.savedPlayers[p.PlayerId];
				sb.AppendLine("  player " + (p.PlayerId + 1) + ": life " + d.life + ", weapon " + p.currentWeapon + ", ammo " + p.ammo + ", special " + d.special
					+ ", bounty " + d.tempCredits + ", at " + p.transform.position);
			}
		int shots = 0;
		if (BulletManager.bManager != null)
			foreach (BulletManager.BulletInstances b in BulletManager.bManager.bullets) shots += b.instances.FindAll(g => g.activeSelf).Count;
		if (shots > 0) sb.AppendLine("  shots flying: " + shots);
		int enemies = 0;
		foreach (BasicEntity e in UnityEngine.Object.FindObjectsOfType<BasicEntity>())
			if (!e.dead && e.life > 0) enemies++;
		if (enemies > 0 || UnityEngine.Object.FindObjectOfType<LevelGen>() != null) sb.AppendLine("  enemies alive: " + enemies);
		Console.Write(sb.ToString());
	}
}

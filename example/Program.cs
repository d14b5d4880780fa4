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

	/// Two gamepads, plugged in and not yet assigned to any player.
	static Joystick[] pads;

	public static int Main(string[] args)
	{
		Host.Reset();
		pads = new[] { ReInput.controllers.AddJoystick(false), ReInput.controllers.AddJoystick(false) };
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
			if (words[0] == "pad")
			{
				if (!PadPress(words)) Console.WriteLine("pad 1 or 2, then an element (" + string.Join(", ", Array.ConvertAll(InputSettings.joystickElements, PadName)) + "; -leftstickx for the axis' negative side), then seconds if held");
				else Print();
				continue;
			}
			if (!timed) { Console.WriteLine("seconds are a number, such as 1.5"); continue; }
			if (words[0] == "wait") Run(seconds);
			else if (keys.ContainsKey(words[0])) Press(keys[words[0]], seconds);
			else { Console.WriteLine("commands: " + string.Join(", ", keys.Keys) + ", pad N ELEMENT, wait S, quit"); continue; }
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

	/// "pad N ELEMENT [S]": presses a gamepad's button, or moves its axis (a leading "-" for the
	/// negative side), for the given seconds (a tap when none), then lets it go.
	static bool PadPress(string[] words)
	{
		int n;
		float seconds = 0f;
		if (words.Length < 3 || !int.TryParse(words[1], out n) || n < 1 || n > pads.Length
			|| (words.Length > 3 && !float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)))
			return false;
		int element = Array.FindIndex(InputSettings.joystickElements, e => PadName(e) == words[2].TrimStart('-'));
		if (element < 0) return false;
		pads[n - 1].SetAxis(element, words[2].StartsWith("-") ? -1f : 1f);
		Run(seconds);
		pads[n - 1].SetAxis(element, 0f);
		Run(0.2f);
		return true;
	}

	/// A gamepad element's name as typed: "Left Stick X" is leftstickx.
	static string PadName(string element) { return element.Replace(" ", "").ToLowerInvariant(); }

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

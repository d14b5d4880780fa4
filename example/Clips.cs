using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The animation clips' events: clips are assets, so the host calls the event methods that a clip
/// would call when its state starts. One table: the component on the animated object, the state,
/// and the events in order.
/// </summary>
public static class Clips
{
	struct ClipEvent
	{
		public System.Type owner;
		public string state, method;
		public object arg;
	}

	static readonly ClipEvent[] table =
	{
		new ClipEvent { owner = typeof(PlayerEvents), state = "Shoot", method = "FireProjectile", arg = Scenes.PlayerBullet },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Shoot", method = "playWeaponSound", arg = 0 },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Shoot", method = "endShoot" },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Granade", method = "throwGranade", arg = Scenes.PlayerGranade },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Granade", method = "useSpecial" },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Granade", method = "endShoot" },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Box", method = "throwAmmo" },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Box", method = "endShoot" },
		new ClipEvent { owner = typeof(Respawn), state = "Idle", method = "activatePlayer" },
		new ClipEvent { owner = typeof(Respawn), state = "Idle", method = "destroySelf" },
	};

	static readonly Dictionary<Animator, float> seen = new Dictionary<Animator, float>();

	/// Runs the events of every state that started since the last call.
	public static void Play()
	{
		foreach (Animator anim in Object.FindObjectsOfType<Animator>())
		{
			AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
			float last;
			bool started = !seen.TryGetValue(anim, out last) || info.normalizedTime < last;
			seen[anim] = info.normalizedTime;
			if (!started) continue;
			foreach (ClipEvent e in table)
				if (info.IsName(e.state) && anim.GetComponent(e.owner) != null)
					anim.gameObject.SendMessage(e.method, e.arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// Steps one frame of the game, then the clips' events.
	public static void Step()
	{
		Host.Step();
		Play();
	}
}

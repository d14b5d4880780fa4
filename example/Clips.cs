using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The animator controllers' part for the objects the example places: clips are assets, so the host
/// moves an animator to the state that a parameter's new value leads to, and calls the event methods
/// of each state's clip when the state's normalized time passes the event's time. Two tables: the
/// transitions and the events, each row naming the component on the animated object.
/// </summary>
public static class Clips
{
	struct Transition
	{
		public System.Type owner;
		public string parameter, state;
		public int value;
	}

	struct ClipEvent
	{
		public System.Type owner;
		public string state, method;
		public float time;
		public object arg;
		/// When set, the clip plays the event only while this int parameter holds value.
		public string parameter;
		public int value;
	}

	static Transition Action(int value, string state)
	{
		return new Transition { owner = typeof(FootEnemyActions), parameter = "Action", value = value, state = state };
	}

	/// The soldier's Action values whose clips it waits on or whose events it needs.
	static readonly Transition[] transitions =
	{
		Action(1, "Granade"), Action(4, "Pistol"), Action(5, "Melee"), Action(6, "Plunge"), Action(-1, "Land"),
		Action(8, "Alien_Climb"), Action(22, "ProneLand"), Action(24, "ProneGranade"), Action(25, "PronePistol"),
	};

	static readonly ClipEvent[] table =
	{
		new ClipEvent { owner = typeof(PlayerEvents), state = "Shoot", method = "FireProjectile", arg = Scenes.PlayerBullet },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Shoot", method = "playWeaponSound", arg = 0 },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Shoot", method = "endShoot" },
		// the sword's swing holds the player still until it ends
		new ClipEvent { owner = typeof(PlayerEvents), state = "Shoot", time = 0.5f, method = "endCombo", parameter = "Weapon", value = 1 },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Granade", method = "throwGranade", arg = Scenes.PlayerGranade },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Granade", method = "useSpecial" },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Granade", method = "endShoot" },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Box", method = "throwAmmo" },
		new ClipEvent { owner = typeof(PlayerEvents), state = "Box", method = "endShoot" },
		new ClipEvent { owner = typeof(Respawn), state = "Idle", method = "activatePlayer" },
		new ClipEvent { owner = typeof(Respawn), state = "Idle", method = "destroySelf" },
		new ClipEvent { owner = typeof(Bullet), state = "Hit", time = 0.3f, method = "DestroyProj" },
		new ClipEvent { owner = typeof(FootEnemyActions), state = "Pistol", time = 0.4f, method = "FireProjectile", arg = 0 },
		new ClipEvent { owner = typeof(FootEnemyActions), state = "PronePistol", time = 0.4f, method = "FireProjectile", arg = 0 },
		new ClipEvent { owner = typeof(FootEnemyActions), state = "Granade", time = 0.5f, method = "LaunchThrowable", arg = 1 },
		new ClipEvent { owner = typeof(FootEnemyActions), state = "ProneGranade", time = 0.5f, method = "LaunchThrowable", arg = 1 },
		new ClipEvent { owner = typeof(Preview), state = "Enter", time = 0.3f, method = "instantiateBullet" },
	};

	/// What the last look saw of an animator: its state, that state's time, its parameters' values.
	class Seen
	{
		public string state;
		public float time;
		public readonly Dictionary<string, int> values = new Dictionary<string, int>();
	}

	static readonly Dictionary<Animator, Seen> seen = new Dictionary<Animator, Seen>();

	/// Moves each animator on by its parameters, then runs the events its state's time passed since
	/// the last call.
	public static void Play()
	{
		foreach (Animator anim in Object.FindObjectsOfType<Animator>())
		{
			Seen last;
			if (!seen.TryGetValue(anim, out last)) seen[anim] = last = new Seen();
			Enter(anim, last);
			AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
			// a state that started since (another one, or the same again) plays from its beginning
			float from = info.IsName(last.state) && info.normalizedTime >= last.time ? last.time : -1f;
			last.state = anim.state;
			last.time = info.normalizedTime;
			foreach (ClipEvent e in table)
				if (info.IsName(e.state) && e.time > from && e.time <= info.normalizedTime && anim.GetComponent(e.owner) != null
					&& (e.parameter == null || anim.GetInteger(e.parameter) == e.value))
					anim.gameObject.SendMessage(e.method, e.arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// A parameter set to a new value leads to that value's state; a death plays on.
	static void Enter(Animator anim, Seen last)
	{
		foreach (Transition t in transitions)
		{
			int before, now = anim.GetInteger(t.parameter);
			if (now == t.value && (!last.values.TryGetValue(t.parameter, out before) || before != now)
				&& !anim.GetCurrentAnimatorStateInfo(0).IsName("Die") && anim.GetComponent(t.owner) != null)
				anim.Play(t.state);
		}
		foreach (Transition t in transitions) last.values[t.parameter] = anim.GetInteger(t.parameter);
	}

	/// Steps one frame of the game, then the clips.
	public static void Step()
	{
		Host.Step();
		Play();
	}
}

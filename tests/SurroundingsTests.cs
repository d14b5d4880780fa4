/*
 * Drives each scenery component through a fresh World run. Setup goes inside Host.Build,
 * World.Step, Run and Press advance frames or press keys, and the assertions read the game
 * manager's camera, audio source and saved players. PlayerOn is the shared helper: it spawns
 * player 0 just above a given ground object and lets it settle before a test checks it. Each test
 * starts its own run, so no state carries from one test to the next.
 */
using UnityEngine;
using Xunit;

/// Surroundings: parallax, signals, platforms, kill zones, music and sounds, debris.
public class SurroundingsTests
{
	static GameManager gm { get { return GameManager.gManager; } }

	/// <summary>
	/// Spawns at the ground's position plus 0.6 in y. World.Ground and the test platform are both
	/// centred at y = -0.5 with height 1, so the spawn lands 0.1 above their top at y = 0.
	/// </summary>
	static BasicPlayer PlayerOn(GameObject ground)
	{
		BasicPlayer player = null;
		Host.Build(() =>
		{
			GameObject spawn = new GameObject("Spawn");
			spawn.transform.position = ground.transform.position + new Vector3(0f, 0.6f, 0f);
			player = Scenes.Player(0, spawn.transform);
		});
		// Half a second of frames lets the player land and settle before the caller asserts on it.
		World.Run(0.5f);
		return player;
	}

	[Fact]
	public void BackgroundsScrollTheirTextureOrDriftAgainstTheCamera()
	{
		World.Start();
		Background repeat = null, still = null;
		Host.Build(() =>
		{
			repeat = new GameObject("Repeat").AddComponent<Background>();
			repeat.gameObject.AddComponent<SpriteRenderer>();
			still = new GameObject("Still").AddComponent<Background>();
			still.gameObject.AddComponent<SpriteRenderer>();
			still.repeatOnX = still.repeatOnY = false;
			still.damping = 0.5f;
		});
		World.Step();
		// After one frame the repeating background has been parented to the camera.
		Assert.Same(gm.camara.transform, repeat.transform.parent);
		gm.camara.transform.position += new Vector3(100f, 0f, 0f);
		World.Step();
		// After a 100 unit camera move, the repeating texture's offset is 1 in x. The
		// non-repeating one, with damping 0.5, falls more than 40 units behind in local space.
		Assert.Equal(1f, repeat.GetComponent<Renderer>().material.mainTextureOffset.x, 3);
		Assert.True(still.transform.localPosition.x < -40f);
	}

	[Fact]
	public void ASignalNearTheCameraShowsItsEffectWithinTheViewUntilPassed()
	{
		World.Start();
		Signal near = null, far = null;
		Host.Build(() =>
		{
			near = new GameObject("Near").AddComponent<Signal>();
			near.transform.position = new Vector3(5f, 0f, 0f);
			near.position = new Vector2(20f, 0f);
			near.maxDistanceAllowed = 10f;
			near.waitTime = 0.5f;
			near.rect = new Vector2(2f, 2f);
			near.condition = Signal.Condition.OnLeft;
			far = new GameObject("Far").AddComponent<Signal>();
			far.transform.position = new Vector3(50f, 0f, 0f);
			far.maxDistanceAllowed = 10f;
		});
		// The near signal waits 0.5 s, so nothing is shown at 0.3 s. By 0.7 s its effect is active
		// and placed one unit inside the right edge of the camera's screen rect.
		World.Run(0.3f);
		Assert.DoesNotContain(gm.GetComponentsInChildren<Effect>(), e => e.gameObject.activeSelf);
		World.Run(0.4f);
		Effect shown = System.Array.Find(gm.GetComponentsInChildren<Effect>(), e => e.gameObject.activeSelf);
		Assert.NotNull(shown);
		Assert.Equal(gm.camara.screenRect.xMax - 1f, shown.transform.position.x, 2);

		// Moving the camera to x = 6 passes the near signal at x = 5, which disables it, while the
		// far one at x = 50 stays enabled.
		gm.camara.transform.position = new Vector3(6f, 0f, -10f);
		World.Step();
		Assert.False(near.enabled);
		Assert.True(far.enabled);
	}

	[Fact]
	public void APlatformCarriesAPlayerUntilItJumpsAndMakesItRun()
	{
		World.Start();
		GameObject platform = null;
		MovingEntity moving = null;
		Host.Build(() =>
		{
			platform = new GameObject("Platform");
			platform.layer = LayerMask.NameToLayer("Ground");
			platform.transform.position = new Vector3(0f, -0.5f, 0f);
			platform.AddComponent<BoxCollider2D>().size = new Vector2(6f, 1f);
			moving = platform.AddComponent<MovingEntity>();
			moving.setRunning = true;
			moving.runRight = false;
		});
		// The platform runs leftwards (runRight false), so the player standing on it is parented
		// to it, marked running and flipped.
		BasicPlayer player = PlayerOn(platform);
		Assert.Same(platform.transform, player.transform.parent);
		Assert.True(player.anim.GetBool("Running"));
		Assert.True(player.flipped);

		// A parent's move carries the child at once, so no frame is needed: the player spawned at
		// x = 0 is now at x = 3.
		platform.transform.position += new Vector3(3f, 0f, 0f);
		Assert.Equal(3f, player.transform.position.x, 2);
		// A jump detaches the player and clears its running flag.
		World.Press(KeyCode.Space);
		World.Step();
		Assert.Null(player.transform.parent);
		Assert.False(player.anim.GetBool("Running"));
	}

	[Fact]
	public void AKillZoneHurtsWhatStaysInIt()
	{
		World.Start();
		GameObject floor = null;
		Host.Build(() =>
		{
			floor = World.Ground();
			GameObject zone = new GameObject("Zone");
			zone.transform.position = new Vector3(0f, 1f, 0f);
			zone.AddComponent<BoxCollider2D>().isTrigger = true;
			// The trigger is a default 1 by 1 box centred at y = 1 and kills only the Player
			// layer. After the half-second settle, saved player 0 is dead with life -1.
			zone.AddComponent<DieZone>().kills = LayerMask.GetMask("Player");
		});
		PlayerOn(floor);
		Assert.True(World.Saved().dead);
		Assert.Equal(-1, World.Saved().life);
	}

	[Fact]
	public void MusicFadesOutThenTheNewClipFadesIn()
	{
		World.Start();
		AudioSource source = gm.GetComponent<AudioSource>();
		source.clip = AudioClip.Create("old", 100f);
		source.volume = gm.maxVolume;
		source.Play();
		MusicChanger changer = null;
		Host.Build(() =>
		{
			changer = new GameObject("Music").AddComponent<MusicChanger>();
			changer.newClip = AudioClip.Create("new", 100f);
		});
		// The old clip fades first: at 0.5 s it is still playing more quietly, and by 1.1 s the
		// new clip has taken over. After 1.2 s more it is back at full volume and the changer is
		// disabled.
		changer.startMusicChange();
		World.Run(0.5f);
		Assert.Equal("old", source.clip.name);
		Assert.True(source.volume < gm.maxVolume);
		World.Run(0.6f);
		Assert.Equal("new", source.clip.name);
		World.Run(1.2f);
		Assert.Equal(gm.maxVolume, source.volume, 3);
		Assert.False(changer.enabled);

		MusicChanger silence = null;
		// A changer with no clip fades the music down to silence.
		Host.Build(() => silence = new GameObject("Silence").AddComponent<MusicChanger>());
		silence.startMusicChange();
		World.Run(1.2f);
		Assert.Equal(0f, source.volume);

		MusicChanger first = null;
		Host.Build(() =>
		{
			first = new GameObject("Level").AddComponent<MusicChanger>();
			// AtBegining starts on the first frame without a call to startMusicChange and sets
			// full volume right away.
			first.startType = MusicChanger.StartType.AtBegining;
			first.newClip = AudioClip.Create("level", 100f);
		});
		World.Step();
		Assert.Equal("level", source.clip.name);
		Assert.Equal(gm.maxVolume, source.volume);
	}

	[Fact]
	public void SoundPlayersPlayTheirClipsAndTheLoopFollowsVisibility()
	{
		World.Start();
		SoundPlayer one = null;
		SoundPlayerRandom random = null;
		SoundPlayerLoop loop = null;
		Host.Build(() =>
		{
			one = new GameObject("One").AddComponent<SoundPlayer>();
			one.audioClips = new[] { AudioClip.Create("a", 1f) };
			random = new GameObject("Random").AddComponent<SoundPlayerRandom>();
			random.rSounds = new[] { new SoundPlayerRandom.RSound { rSounds = new[] { AudioClip.Create("r1", 1f), AudioClip.Create("r2", 1f) } } };
			loop = new GameObject("Loop").AddComponent<SoundPlayerLoop>();
			loop.spr = loop.gameObject.AddComponent<SpriteRenderer>();
			loop.sound = AudioClip.Create("engine", 0.5f);
		});
		// Counts the playing sources under the audio manager whose clip name starts with the given
		// prefix, so r1 and r2 both count for "r".
		System.Func<string, int> playing = n =>
			System.Array.FindAll(AudioManager.aManager.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip.name.StartsWith(n)).Length;
		// Index 3 is past the single clip, and only the clip at index 0 ends up playing.
		one.SendMessage("PlaySound", 3);
		one.SendMessage("PlaySound", 0);
		random.SendMessage("PlayRandomSound", 0);
		Assert.Equal(1, playing("a"));
		Assert.Equal(1, playing("r"));

		// The loop plays while its sprite is in view and stops once the sprite is moved to x =
		// 100.
		World.Run(0.2f);
		Assert.Equal(1, playing("engine"));
		loop.transform.position = new Vector3(100f, 0f, 0f);
		World.Run(0.2f);
		Assert.Equal(0, playing("engine"));
	}

	[Fact]
	public void DebrisSpinsInTheAirThenFadesAfterLanding()
	{
		World.Start();
		DisposableObject debris = null;
		Host.Build(() =>
		{
			World.Ground();
			GameObject go = new GameObject("Debris");
			go.transform.position = new Vector3(0f, 3f, 0f);
			debris = go.AddComponent<DisposableObject>();
			debris.rigid = go.AddComponent<Rigidbody2D>();
			debris.box = go.AddComponent<BoxCollider2D>();
			debris.box.size = new Vector2(0.3f, 0.3f);
			debris.spriteRenderer = go.AddComponent<SpriteRenderer>();
			// The debris is set to spin for 10 frames at rotationVel 45 and to launch at (1, 2)
			// from y = 3, while the body's own rotation is frozen.
			debris.rotationFrames = 10;
			debris.rotationVel = 45f;
			debris.dissapearTime = 1f;
			debris.directionVel = new Vector2(1f, 2f);
			debris.rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
		});
		World.Run(0.25f);
		Assert.NotEqual(0f, debris.transform.eulerAngles.z);
		Assert.True(debris.transform.position.x > 0.1f);
		// Landing lifts the freeze and starts the fade. A second later the object is destroyed,
		// which Unity's overloaded equality reports as null.
		World.Run(1.2f);
		Assert.Equal(RigidbodyConstraints2D.None, debris.rigid.constraints);
		Assert.True(debris.spriteRenderer.color.a < 1f);
		World.Run(1f);
		Assert.True(debris == null);
	}
}

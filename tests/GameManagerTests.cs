using System;
using System.IO;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using Xunit;

/// Saved progress and the game manager.
public class GameManagerTests
{
	static GameManager gm { get { return GameManager.gManager; } }

	[Fact]
	public void SaveAndLoadBringBackWeaponsSpecialsMaxLifeAndCreditsOnly()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-saves-" + Guid.NewGuid().ToString("N"));
		// This redirects the persistent data path to a fresh temporary folder; the finally block
		// undoes it and deletes the folder.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		try
		{
			World.Start();
			PlayerData d = World.Saved();
			PlayerWeapon w = d.weaponUpdates[3];
			w.ammoUpgrade = 2;
			d.weaponUpdates[3] = w;
			d.specialValue = new[] { 3, 1 };
			d.maxLife = 14;
			d.credits = 250;
			d.life = 4;
			d.score = 700;
			gm.Save("slot", d);

			// Life 9 and score 5 are set before the load and must come through it unchanged; only
			// weapons, specials, max life and credits come from the file.
			gm.savedPlayers[0] = new PlayerData { life = 9, score = 5 };
			gm.Load("slot", 0);
			PlayerData back = World.Saved();
			Assert.Equal(2, back.getWeaponUpgrades(w.id).ammoUpgrade);
			Assert.Equal(new[] { 3, 1 }, back.specialValue);
			Assert.Equal(14, back.maxLife);
			Assert.Equal(250, back.credits);
			Assert.Equal(9, back.life);
			Assert.Equal(5, back.score);

			PlayerData before = World.Saved();
			// Loading a slot that does not exist leaves the same PlayerData object in place.
			gm.Load("missing", 0);
			Assert.Same(before, World.Saved());
			Assert.Equal(250, before.credits);
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void OneSeedGivesOneSequenceOfRangesAndValues()
	{
		World.Start();
		// Writing newSeedUsed reseeds the generator. The extra Random.Range call between the two
		// runs shows that resetting the seed replays the sequence.
		gm.newSeedUsed = 1234;
		int a = gm.getRange(0, 100);
		float b = gm.getRange(0f, 1f);
		float c = gm.getValue();
		int after = gm.newSeedUsed;
		UnityEngine.Random.Range(0, 100);
		gm.newSeedUsed = 1234;
		Assert.Equal(a, gm.getRange(0, 100));
		Assert.Equal(b, gm.getRange(0f, 1f));
		Assert.Equal(c, gm.getValue());
		Assert.Equal(after, gm.newSeedUsed);
		// The integer range excludes its top, so 0..100 gives at most 99.
		Assert.InRange(a, 0, 99);

		gm.setNewSeed();
		// setNewSeed records the current seed, and getUsedSeed writes it back into Random.seed.
		Assert.Equal(UnityEngine.Random.seed, gm.newSeedUsed);
		UnityEngine.Random.seed = 7;
		gm.getUsedSeed();
		Assert.Equal(gm.newSeedUsed, UnityEngine.Random.seed);
	}

	[Fact]
	public void TheCaptainAppearsAtMostOnceForItsWaitAndAlertsResetByTimeAndChunks()
	{
		World.Start();
		gm.probCapSyveren = 0f;
		Assert.True(gm.probCapAppears());
		gm.probCapSyveren = 1000f;
		World.Run(0.5f);
		int hits = 0;
		// Once it has appeared, the captain does not appear again while it waits: at most one hit
		// in 20 tries.
		for (int i = 0; i < 20; i++) if (gm.probCapAppears()) hits++;
		Assert.True(hits <= 1);

		// With numberResetAlert 2, it takes two clears to drop the alert; after the first it stays
		// true.
		gm.numberResetAlert = 2;
		gm.timeResetAlert = 1f;
		gm.enemiesAlerted = true;
		Assert.True(gm.enemiesAlerted);
		gm.enemiesAlerted = false;
		Assert.True(gm.enemiesAlerted);
		gm.enemiesAlerted = false;
		Assert.False(gm.enemiesAlerted);

		gm.enemiesAlerted = true;
		gm.enemiesAlerted = false;
		gm.enemiesAlerted = false;
		Assert.True(gm.enemiesAlerted);
		// timeResetAlert 1 also clears it once 1.2 seconds have passed.
		World.Run(1.2f);
		Assert.False(gm.enemiesAlerted);
		gm.loading = true;
		// While loading, raising the alert has no effect.
		gm.enemiesAlerted = true;
		Assert.False(gm.enemiesAlerted);
	}

	[Fact]
	public void ShakesSetTheCameraShakeAndRepeatEveryHalfSecond()
	{
		World.Start();
		ProCamera2DShake shake = gm.camara.GetComponent<ProCamera2DShake>();
		gm.setShake(new Vector2(0.5f, 0.2f), 0.3f, 8, 0.1f, 0.2f);
		Assert.Equal(new Vector2(0.5f, 0.2f), shake.Strength);
		Assert.Equal(8, shake.Vibrato);
		// Without an angle the shake uses a random initial angle; passing 45 turns that off.
		Assert.True(shake.UseRandomInitialAngle);
		gm.setShake(new Vector2(0.5f, 0.2f), 0.3f, 8, 0.1f, 0.2f, 45f);
		Assert.False(shake.UseRandomInitialAngle);
		Assert.Equal(45f, shake.InitialAngle);

		int firstShake = -1;
		for (int i = 0; i < 20 && firstShake < 0; i++)
		{
			Host.Step();
			gm.ShakeCamera();
			if (shake.IsShaking) firstShake = i;
		}
		// The first shake lands on the 16th call; the calls before it do nothing.
		Assert.Equal(15, firstShake);
		Vector3 still = gm.camara.transform.position;
		Host.Step();
		Assert.NotEqual(still, gm.camara.transform.position);

		gm.forceShake(new Vector2(2f, 2f));
		Assert.Equal(new Vector2(2f, 2f), shake.Strength);
		Assert.True(shake.IsShaking);
	}

	[Fact]
	public void PlayersAreCameraTargetsAndOneBeyondTheSavedIsHidden()
	{
		World.Start(Scenes.Level);
		BasicPlayer one = GameObject.Find("Player1").GetComponent<BasicPlayer>();
		// The players array is private, so it is read through reflection.
		BasicPlayer two = ((BasicPlayer[])typeof(GameManager).GetField("players", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gm))[1];
		Assert.NotNull(gm.camara.GetCameraTarget(one.transform));
		Assert.False(two.gameObject.activeSelf);
		Assert.Null(gm.camara.GetCameraTarget(two.transform));

		gm.activateSecondPlayer(true);
		World.Step();
		Assert.True(two.gameObject.activeSelf);
		Assert.Equal(2, gm.savedPlayers.Length);
		gm.setPlayerY(2f);
		Rect r = gm.camara.screenRect;
		// Two players sit at one third and two thirds of the screen width, and setPlayerY puts
		// them 2 above its bottom edge.
		Assert.Equal(r.xMin + r.width / 3f, one.transform.position.x, 3);
		Assert.Equal(r.xMin + r.width * 2f / 3f, two.transform.position.x, 3);
		Assert.Equal(r.yMin + 2f, two.transform.position.y, 3);

		gm.Victory();
		Assert.True(one.anim.GetCurrentAnimatorStateInfo(0).IsName("Victory"));
		Assert.Equal(0f, two.anim.GetFloat("Horizontal"));

		gm.activateSecondPlayer(false);
		Assert.Single(gm.savedPlayers);
		Assert.False(two.gameObject.activeSelf);
		// Turning the second player off twice still leaves one saved player.
		gm.activateSecondPlayer(false);
		Assert.Single(gm.savedPlayers);
	}

	[Fact]
	public void EnemFuncFindsPlayersAndMovesObjects()
	{
		World.Start();
		gm.savedPlayers = new[] { new PlayerData { position = new Vector3(5f, 2f, 0f) }, new PlayerData { position = new Vector3(-3f, -1f, 0f), dead = true } };
		// DetectPlayer compares horizontal distance and counts the player flagged dead: that one
		// is 3 away in x, so range 3 hits and 2.9 misses.
		Assert.True(EnemFunc.DetectPlayer(Vector3.zero, 3f));
		Assert.False(EnemFunc.DetectPlayer(Vector3.zero, 2.9f));
		// DetectPlayerXY uses the full distance, √(3² + 1²) ≈ 3.16, which lies between 3.1 and
		// 3.2.
		Assert.False(EnemFunc.DetectPlayerXY(Vector3.zero, 3.1f));
		Assert.True(EnemFunc.DetectPlayerXY(Vector3.zero, 3.2f));
		// The x part comes back unsigned (3, not -3) and the y part keeps its sign.
		Assert.Equal(new Vector2(3f, -1f), EnemFunc.GetNearestPlayerDistance(Vector3.zero));
		Assert.Same(gm.savedPlayers[1], EnemFunc.GetNearestPlayer(Vector3.zero));
		Assert.False(EnemFunc.arePlayersDead());
		gm.savedPlayers[0].dead = true;
		Assert.True(EnemFunc.arePlayersDead());
		gm.loading = true;
		Assert.False(EnemFunc.DetectPlayer(Vector3.zero, 100f));

		Transform t = new GameObject("Moved").transform;
		EnemFunc.moveObject(t, Vector3.zero, new Vector3(10f, 0f, 0f), 0.3f);
		// A fraction of 0.3 on the way from 0 to 10 gives 3.
		Assert.Equal(3f, t.position.x, 3);
		EnemFunc.moveObject_M(t, Vector3.zero, new Vector3(10f, 0f, 0f), 2f);
		// 5 is 3 plus the step 2. The Y move to -1 shows that a step of 2 stops at its target.
		Assert.Equal(5f, t.position.x, 3);
		EnemFunc.moveObjectY_M(t, 0f, -1f, 2f);
		Assert.Equal(-1f, t.position.y, 3);
		Rect r = gm.camara.screenRect;
		EnemFunc.moveObjectToCamX(t, t.position.x, true);
		Assert.Equal(r.xMax, t.position.x, 3);
		Assert.True(EnemFunc.onCameraRight(t.position));
		Assert.False(EnemFunc.inCamera(t.position));
		Assert.True(EnemFunc.awayFromCamera(new Vector3(31f, 0f, 0f)));
		Assert.False(EnemFunc.awayFromCamera(new Vector3(30f, 0f, 0f)));
	}
}

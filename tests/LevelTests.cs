using Action = System.Action<LevelGen>;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using Xunit;

/// Level generation and the chunks.
public class LevelTests
{
	/// <summary>
	/// Read through the getter on every access, so after World.Start it returns whatever
	/// GameManager.gManager holds at that moment.
	/// </summary>
	static GameManager gm { get { return GameManager.gManager; } }

	static LevelGen Generate(LevelPool pool, int seed, Action setup = null)
	{
		// The seed is set before the generator is built, so one seed gives one chunk list; the end
		// of the first test compares seed 99 twice and against 100.
		gm.newSeedUsed = seed;
		LevelGen gen = null;
		Host.Build(() =>
		{
			gen = new GameObject("LevelGen").AddComponent<LevelGen>();
			gen.pool = pool;
			gen.initialPoint = new GameObject("Initial");
			// The first chunk's entry point is asserted to sit exactly here, at (-3, 1, 0).
			gen.initialPoint.transform.position = new Vector3(-3f, 1f, 0f);
			gen.forcedChunks = new List<int>();
			// Runs last, so it can replace forcedChunks or set any field the defaults above leave
			// alone.
			if (setup != null) setup(gen);
		});
		World.Step();
		return gen;
	}

	static string Names(List<ChunkRef> chunks)
	{
		List<string> names = new List<string>();
		// A missing chunk shows as "-" so a gap still counts in the joined string, and comparing
		// two strings compares the whole order.
		foreach (ChunkRef c in chunks) names.Add(c == null ? "-" : c.gameObject.name);
		return string.Join(",", names);
	}

	[Fact]
	public void OneSeedGivesOneLevelJoinedEntryToExitUnderItsBackgrounds()
	{
		World.Start();
		LevelGen gen = Generate(Scenes.Pool(), 99);
		// Fifteen path chunks plus the zone's final chunk at index 15.
		Assert.Equal(16, gen.chunks.Count);
		Assert.Equal("Final(Clone)", gen.chunks[15].gameObject.name);
		Assert.Equal(new Vector3(-3f, 1f, 0f), gen.chunks[0].ini.position);
		for (int i = 1; i < gen.chunks.Count; i++)
		{
			Assert.Equal(gen.chunks[i - 1].fin.position, gen.chunks[i].ini.position);
			// Neighbours on the path never share a prefab; the final chunk is compared with "" so
			// it is exempt.
			Assert.NotEqual(gen.chunks[i - 1].gameObject.name, i < 15 ? gen.chunks[i].gameObject.name : "");
		}
		Assert.Equal(2, gm.camara.GetComponentsInChildren<Background>().Length);
		Assert.Same(gen.transform, gen.normalPathContainer.transform.parent);
		Assert.Same(gen, gm.levelGenerator);
		string first = Names(gen.chunks);

		// a rebuild replaces the path and keeps the generator
		GameObject oldPath = gen.normalPathContainer;
		gen.generarChunks();
		// Unity's overloaded == reports a destroyed object as null, while Assert.Null would only
		// see the C# reference.
		Assert.True(oldPath == null);
		Assert.True(gen != null);
		Assert.Equal(16, gen.chunks.Count);
		Assert.All(gen.chunks, c => Assert.True(c.gameObject != null));

		World.Start();
		Assert.Equal(first, Names(Generate(Scenes.Pool(), 99).chunks));
		World.Start();
		Assert.NotEqual(first, Names(Generate(Scenes.Pool(), 100).chunks));
	}

	[Fact]
	public void ForcedChunksComeFirstAndABossAtTheBeginningLeavesOnlyTheFinal()
	{
		World.Start();
		// Forced indices pick from the zone list in the given order and may repeat: 2, 0, 2 gives
		// Pass, Plain, Pass.
		LevelGen gen = Generate(Scenes.Pool(), 5, g => g.forcedChunks = new List<int> { 2, 0, 2 });
		Assert.StartsWith("Pass(Clone),Plain(Clone),Pass(Clone),", Names(gen.chunks));

		World.Start();
		gen = Generate(Scenes.Pool(), 5, g => g.bossAtBegining = true);
		// With the boss at the beginning nothing but the final chunk is laid.
		Assert.Equal("Final(Clone)", Names(gen.chunks));

		// a zone of one chunk lays it again and again
		World.Start();
		LevelPool single = Scenes.Pool();
		single.zones[0].chuncks = new[] { single.zones[0].chuncks[0] };
		gen = Generate(single, 5);
		Assert.Equal(16, gen.chunks.Count);
		// The no-repeat rule gives way when the zone offers one chunk: 15 Plain, then the final.
		Assert.Equal(15, gen.chunks.FindAll(c => c.gameObject.name == "Plain(Clone)").Count);
	}

	[Fact]
	public void ZoneChangesAfterItsCountAndTheUpperPathJoinsWhereTheMainOneConnects()
	{
		World.Start();
		LevelPool pool = Scenes.Pool();
		GameObject connecting = Scenes.ChunkPrefab("Connecting", 10f, 0);
		connecting.GetComponent<Chunk>().hasConnectionUp = true;
		LevelPool.Zone first = pool.zones[0];
		first.chuncks = new[] { first.chuncks[0], first.chuncks[1] };
		first.canChangeZone = true;
		// Min equal to max fixes the zone's length instead of drawing it.
		first.changeZoneMin = first.changeZoneMax = 3;
		// newZone indexes pool.zones, so 1 is the zone built below.
		first.zoneChangers = new[] { new LevelPool.ZoneChanger { chunk = Scenes.ChunkPrefab("Gate", 10f, 0), chunkRequired = 1, newZone = 1 } };
		LevelPool.Zone second = new LevelPool.Zone
		{
			chuncks = new[] { connecting, Scenes.ChunkPrefab("Cave", 10f, 0) },
			finalChunk = Scenes.ChunkPrefab("CaveEnd", 10f, 0),
			hasUpperZone = true,
			UpperChunks = new[] { Scenes.ChunkPrefab("Roof", 10f, 0) },
			UpperConnections = new[] { Scenes.ChunkPrefab("RoofDoor", 10f, 0) },
			finalChunkUp = Scenes.ChunkPrefab("RoofEnd", 10f, 0),
			maxSpecialChunks = 2,
			zoneChangers = new LevelPool.ZoneChanger[0],
		};
		pool.zones = new[] { first, second };

		LevelGen gen = Generate(pool, 3);
		int gate = gen.chunks.FindIndex(c => c.gameObject.name == "Gate(Clone)");
		Assert.InRange(gate, 1, 3);
		Assert.Equal(1, gen.zone);
		for (int i = 0; i < gate; i++) Assert.Contains(gen.chunks[i].gameObject.name, new[] { "Plain(Clone)", "Settlement(Clone)" });
		// After the gate only second-zone chunks appear, up to the final at 15.
		for (int i = gate + 1; i < 15; i++) Assert.Contains(gen.chunks[i].gameObject.name, new[] { "Connecting(Clone)", "Cave(Clone)" });
		Assert.Equal("CaveEnd(Clone)", gen.chunks[15].gameObject.name);

		int door = -1;
		// The door is the first main chunk that offers a way up.
		for (int i = 0; i < 15 && door < 0; i++) if (gen.chunks[i].gameObject.GetComponent<Chunk>().hasConnectionUp) door = i;
		Transform upper = gen.upperPathContainer.transform;
		// The upper path is built but left inactive.
		Assert.False(gen.upperPathContainer.activeSelf);
		// The upper path runs from the door's place to index 14 and adds its end: with the door at
		// 5, 10 chunks plus RoofEnd make 11 children.
		Assert.Equal(15 - door + 1, upper.childCount);
		Assert.Equal("RoofDoor(Clone)", upper.GetChild(0).name);
		Assert.Equal("RoofEnd(Clone)", upper.GetChild(upper.childCount - 1).name);
		Assert.Equal(0, gen.getChunkUpPos(upper.GetChild(0).GetComponent<Chunk>()) - door);
		for (int i = 2; i < upper.childCount; i++)
			Assert.Equal(upper.GetChild(i - 1).GetComponent<Chunk>().finPoint.position, upper.GetChild(i).GetComponent<Chunk>().iniPoint.position);
	}

	// ---- chunks ----

	static T Chunk<T>(int groups, float x, System.Action<GameObject> setup = null) where T : Chunk
	{
		GameObject go = null;
		Host.Build(() =>
		{
			go = new GameObject("Chunk");
			go.transform.position = new Vector3(x, 0f, 0f);
			for (int g = 0; g < groups; g++)
			{
				GameObject group = new GameObject("Group" + g);
				group.transform.SetParent(go.transform, false);
				for (int i = 0; i < 2; i++)
				{
					SpawnPoint sp = new GameObject("Sp").AddComponent<SpawnPoint>();
					sp.transform.SetParent(group.transform, false);
					// Points sit 3 apart within a group and groups 6 apart: group 1 holds x = 6
					// and 9.
					sp.transform.localPosition = new Vector3(3f * i + 6f * g, 1f, 0f);
					sp.typeCategory = SceneObjectDatabase.TypeCategory.Ground;
					sp.biomeCategory = SceneObjectDatabase.BiomeCategory.Forest;
					sp.placeCategory = SceneObjectDatabase.PlaceCategory.Plain;
					sp.width = 10;
				}
			}
			// The level sums below depend on this multiplier: 4 * 16 / 32 is 2 in integer maths.
			go.AddComponent<T>().multiplier = 16;
			if (setup != null) setup(go);
		});
		World.Step();
		return go.GetComponent<T>();
	}

	static int Levels(Chunk c)
	{
		int sum = 0;
		foreach (SpawnPoint sp in c.spawnPoints) sum += sp.lvl;
		return sum;
	}

	[Fact]
	public void AChunkScalesItsGroupsBeginsOnceAndBlocksTheCamera()
	{
		CameraManager cm = Foes.Stage(30f);
		Chunk chunk = Chunk<Chunk>(2, 0f);
		Assert.Equal(2, chunk.spawnGroup.Count);
		Assert.Equal(4, chunk.spawnPoints.Count);
		// Two groups of 4 + 2, so the four points sum to 12.
		Assert.Equal(2 * (4 + 4 * 16 / 32), Levels(chunk));

		// Only the flagged sides clamp to the screen; the right boundary keeps its 0.
		chunk.left = true;
		chunk.up = true;
		ProCamera2DNumericBoundaries b = gm.camara.GetComponent<ProCamera2DNumericBoundaries>();
		chunk.BeginCol();
		World.Step();
		Assert.True(chunk.endSpawn);
		Assert.Equal(gm.camara.screenRect.xMin, b.LeftBoundary, 3);
		Assert.Equal(gm.camara.screenRect.yMax, b.TopBoundary, 3);
		Assert.Equal(0f, b.RightBoundary);
		int spawned = cm.enemies.Count;
		Assert.True(spawned >= 4);
		// A second BeginCol spawns nothing, because the chunk begins only once.
		chunk.BeginCol();
		World.Step();
		Assert.Equal(spawned, cm.enemies.Count);
	}

	[Fact]
	public void ABattleLocksTheCameraRunsItsWavesWithinTheLimitThenSignals()
	{
		CameraManager cm = Foes.Stage(30f);
		gm.enemiesLimit = 3;
		GameObject influence = null;
		BattleChunk battle = Chunk<BattleChunk>(1, 20f, go =>
		{
			influence = new GameObject("Influence");
			influence.AddComponent<ProCamera2DTriggerInfluence>();
			influence.transform.SetParent(go.transform, false);
			BattleChunk b = go.GetComponent<BattleChunk>();
			b.signal = new GameObject("Signal").AddComponent<Signal>();
			b.signal.enabled = false;
			b.numberOfBattles = 2;
			b.CanSpawnCaptain = false;
		});
		// The battle points the camera influence at itself during setup.
		Assert.Same(battle.gameObject, influence.GetComponent<ProCamera2DTriggerInfluence>().receiverObject);

		GameObject target = new GameObject("Target");
		gm.camara.AddCameraTarget(target.transform);
		target.transform.position = new Vector3(20f, 0f, 0f);
		World.Run(0.2f);
		Assert.True(cm.encloseEnemies);
		Assert.True(gm.enemiesAlerted);
		Assert.Equal(20f, gm.camara.transform.position.x, 1);
		// Moving the target away shows the lock: the camera stays at 20 until the battles end,
		// then reaches 40.
		target.transform.position = new Vector3(40f, 0f, 0f);

		// Destroyed enemies stay in cm.enemies as Unity-null entries, so only the non-null ones
		// are live.
		System.Func<int> live = () => cm.enemies.FindAll(e => e != null).Count;
		World.Run(1f);
		int firstWave = cm.enemies.Count;
		Assert.True(live() >= gm.enemiesLimit);
		World.Run(1f);
		// While the first wave stands, no more enemies are added.
		Assert.Equal(firstWave, cm.enemies.Count);
		foreach (GameObject e in cm.enemies) if (e != null) Object.Destroy(e);
		// each wave waits a second after the last one is cleared
		World.Run(0.5f);
		Assert.Equal(firstWave, cm.enemies.Count);
		// 0.5 + 0.7 = 1.2 s passes the one-second wait, so the second wave arrives.
		World.Run(0.7f);
		Assert.True(cm.enemies.Count > firstWave);
		Assert.False(battle.endSpawn);
		Assert.Equal(20f, gm.camara.transform.position.x, 1);
		foreach (GameObject e in cm.enemies) if (e != null) Object.Destroy(e);
		// Clearing the second of numberOfBattles = 2 ends the fight after the same wait, enables
		// the signal and turns off the influence.
		World.Run(1.2f);
		Assert.True(battle.endSpawn);
		Assert.True(battle.signal.enabled);
		Assert.False(influence.activeSelf);
		Assert.False(cm.encloseEnemies);
		World.Run(0.2f);
		Assert.Equal(40f, gm.camara.transform.position.x, 1);
	}

	[Fact]
	public void ABlockFightEndsWhenItsBlockersAreGone()
	{
		CameraManager cm = Foes.Stage(30f);
		BlockChunk block = Chunk<BlockChunk>(1, 0f);
		SceneObject blockers = Scenes.Group("Blockers", Scenes.Enemies(), 1, 1);
		Host.Build(() =>
		{
			block.influence = new GameObject("Influence").AddComponent<ProCamera2DTriggerInfluence>();
			blockers.transform.position = new Vector3(5f, 1f, 0f);
		});
		block.spawnBlockingObject = blockers;
		block.CanSpawnCaptain = false;

		// the camera's edge box calls BeginCol every frame while it touches the chunk
		System.Action frames = () => { for (int i = 0; i < 15; i++) { ((Chunk)block).BeginCol(); World.Step(); } };
		frames();
		// The blocking object yields two Gosniguh walls, and the fight lasts until both are gone.
		Gosniguh[] walls = Object.FindObjectsOfType<Gosniguh>();
		Assert.Equal(2, walls.Length);
		Assert.False(block.endSpawn);

		// Begin starts the waves; the standing walls alone keep endSpawn false.
		block.Begin();
		World.Run(2f);
		Assert.False(block.endSpawn);
		Assert.True(gm.enemiesAlerted);
		Assert.True(cm.enemies.Count > 0, "waves come while a blocker stands");
		foreach (GameObject e in cm.enemies) if (e != null) Object.Destroy(e);
		Object.Destroy(walls[0].gameObject);
		Object.Destroy(walls[1].gameObject);
		int spawned = cm.enemies.Count;
		frames();
		Assert.True(block.endSpawn);
		// Ending spawns nothing more.
		Assert.Equal(spawned, cm.enemies.Count);
		Assert.False(block.influence.gameObject.activeSelf);
		Assert.False(cm.encloseEnemies);
	}

	/// A scroll chunk whose rail has a point every gap metres, one for each type given.
	static ScrollChunk Scroll(float gap, System.Action<ScrollChunk> setup, params ScrollChunk.ScrollType[] types)
	{
		Foes.Stage(30f);
		ScrollChunk scroll = null;
		Host.Build(() =>
		{
			GameObject go = new GameObject("Scroll");
			scroll = go.AddComponent<ScrollChunk>();
			scroll.influence = new GameObject("Influence").AddComponent<ProCamera2DTriggerInfluence>();
			scroll.influence.transform.position = new Vector3(0f, 0f, 0f);
			scroll.influence.receiverObject = go;
			// The influence calls Begin on the chunk by that name.
			scroll.influence.message = "Begin";
			for (int i = 0; i < types.Length; i++)
			{
				Transform p = new GameObject("Rail" + i).transform;
				// Points fall at gap, 2 * gap and onward: gap 10 with three types gives 10, 20,
				// 30.
				p.position = new Vector3(gap * (i + 1), 0f, 0f);
				scroll.cameraRail.Add(p);
				scroll.scrollType.Add(types[i]);
				scroll.value.Add(1f);
				scroll.velocity.Add(10f);
				scroll.spawnList.Add(new ScrollChunk.SpawnList());
			}
			scroll.container = new GameObject("Container");
			setup(scroll);
		});
		GameObject target = new GameObject("Target");
		gm.camara.AddCameraTarget(target.transform);
		return scroll;
	}

	[Fact]
	public void AScrollChunkCarriesTheCameraAlongItsRail()
	{
		var none = ScrollChunk.ScrollType.NoRepeats;
		ScrollChunk scroll = Scroll(10f, s =>
		{
			s.ScrollObject = new GameObject("Carried");
			s.multiplier = 16;
			GameObject spawns = new GameObject("Spawns");
			spawns.transform.SetParent(s.transform, false);
			new GameObject("FromDatabase").AddComponent<SpawnPoint>().transform.SetParent(spawns.transform, false);
		}, none, none, none);
		World.Run(0.1f);
		// One spawn point: 4 + 64 / 32 = 6.
		Assert.Equal(4 + 4 * 16 / 32, Levels(scroll));
		scroll.Begin();
		World.Run(1f);
		// At velocity 10 for one second the camera is near the first point, at 10.
		Assert.InRange(gm.camara.transform.position.x, 8f, 12f);
		Assert.Equal(scroll.influence.transform.position.x, scroll.ScrollObject.transform.position.x, 3);
		World.Run(2.5f);
		Assert.True(scroll.endSpawn);
		// Unity-null again: the influence is destroyed when the scroll ends.
		Assert.True(scroll.influence == null);

		// a battle point replays its stretch while its own enemies stand
		SpawnPoint point = null;
		scroll = Scroll(20f, s =>
		{
			point = new GameObject("Point").AddComponent<SpawnPoint>();
			// Placed at 40, the second rail point, whose type is Battles.
			point.transform.position = new Vector3(40f, 1f, 0f);
			point.typeCategory = SceneObjectDatabase.TypeCategory.Ground;
			point.biomeCategory = SceneObjectDatabase.BiomeCategory.Forest;
			point.placeCategory = SceneObjectDatabase.PlaceCategory.Plain;
			point.width = 10;
			point.lvl = 3;
			s.spawnList[1].spawnPoints.Add(point);
		}, none, ScrollChunk.ScrollType.Battles, none, none);
		World.Run(5.5f);
		Assert.True(point.areEnemiesAlive());
		// The container holds at 20 while the battle point's enemies live.
		Assert.Equal(20f, scroll.container.transform.position.x);

		// turning back and forth just past the first point, which repeats
		scroll = Scroll(20f, s => { }, ScrollChunk.ScrollType.Infinite, none, none);
		World.Run(3f);
		scroll.setVel(-1f);
		scroll.setVel(1f);
		World.Run(5f);
		Assert.True(scroll.endSpawn);
		// The repeats end with the container at 0.
		Assert.Equal(0f, scroll.container.transform.position.x);
	}
}

/*
 * Drives enemy spawning through the game manager's databases and the scene helpers. It covers a
 * group's spawnEnemies and sequential updates, spawn points that pick a group by category and
 * level, weighted picks, a vine, a door and the key-driven spawner. Most tests reset the world
 * with Foes.Stage or World.Start, assemble objects in Host.Build, then advance with World.Run,
 * World.Step or Host.Step. Spawned enemies are counted through CameraManager.enemies, which
 * together with the scene's objects is the state the assertions read.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Spawning: groups, spawn points, the databases' picks, vines, doors and the P spawner.
public class SpawnTests
{
	/// <summary>
	/// The getter re-reads GameManager.gManager on each access, so it follows whatever manager the
	/// latest reset made.
	/// </summary>
	static GameManager gm { get { return GameManager.gManager; } }

	/// <summary>
	/// Builds a group with one entry per kind, each kind an index into Scenes.Enemies().
	/// </summary>
	static SceneObject Group(params int[] kinds)
	{
		SceneObject so = null;
		Host.Build(() => so = Scenes.Group("Group", Scenes.Enemies(), kinds));
		return so;
	}

	[Fact]
	public void AGroupSpawnsItsEnemiesWithFacingOrderActionAndAlert()
	{
		Foes.Stage(30f);
		SceneObject so = Group(0, 0);
		so.objects[0].changeLayerOrder = true;
		so.objects[0].layer = 7;
		so.objects[0].selectedAction = 2;
		so.objects[1].ignorePlayer = true;

		// Entry 0 keeps its facing while entry 1 comes out flipped with a negative x scale. Layer
		// 7 shows up as entry 0's sorting order, and action 2 shows as RandomIdle 2 with Chatting
		// set.
		List<GameObject> spawned = so.spawnEnemies();
		FootEnemy a = spawned[0].GetComponent<FootEnemy>(), b = spawned[1].GetComponent<FootEnemy>();
		Assert.False(a.flipped);
		Assert.True(b.flipped);
		Assert.True(b.transform.localScale.x < 0f);
		Assert.Equal(7, a.GetComponentInChildren<SpriteRenderer>().sortingOrder);
		// ignorePlayer on entry 1 clears its canDetectEnemy; the group's lvl comes out as 2 for
		// these two entries.
		Assert.True(a.canDetectEnemy);
		Assert.False(b.canDetectEnemy);
		Assert.True(a.GetComponentInChildren<Animator>().GetBool("Chatting"));
		Assert.Equal(2, a.GetComponentInChildren<Animator>().GetInteger("RandomIdle"));
		Assert.Equal(so.objects[1].spawner.position, b.transform.position);
		Assert.Equal(2, so.lvl);

		// Once enemies are alerted, ignorePlayer no longer stops detection and spawned enemies
		// stop chatting.
		gm.enemiesAlerted = true;
		FootEnemy c = so.spawnEnemies()[1].GetComponent<FootEnemy>();
		Assert.True(c.canDetectEnemy);
		Assert.False(so.spawnEnemies()[0].GetComponentInChildren<Animator>().GetBool("Chatting"));
	}

	[Fact]
	public void SequentialGroupsSpawnOneEnemyPerWaitAndSpawnPointsTrackThem()
	{
		CameraManager cm = Foes.Stage(30f);
		SceneObject so = Group(0, 1, 0);
		so.Begin();
		Assert.True(so.isUpdating());
		List<int> frames = new List<int>();
		// Host.Step advances one frame per pass, and UpdateSequential returns non-null on the
		// frames that spawn. Three entries give three spawns, 5 to 7 frames apart, after which the
		// group stops updating.
		for (int f = 0; f < 40 && so.isUpdating(); f++)
		{
			Host.Step();
			if (so.UpdateSequential() != null) frames.Add(f);
		}
		Assert.Equal(3, frames.Count);
		Assert.InRange(frames[1] - frames[0], 5, 7);
		Assert.False(so.isUpdating());
		Assert.Null(so.UpdateSequential());
		Assert.Empty(new SceneObject { objects = new SceneObject.StructObj[0] }.spawnEnemies());

		SpawnPoint point = null;
		Host.Build(() =>
		{
			point = new GameObject("Point").AddComponent<SpawnPoint>();
			point.typeCategory = SceneObjectDatabase.TypeCategory.Ground;
			point.biomeCategory = SceneObjectDatabase.BiomeCategory.Forest;
			point.placeCategory = SceneObjectDatabase.PlaceCategory.Plain;
			point.width = 10;
			point.lvl = 3;
			point.multiplier = 1;
			point.spawnType = SpawnPoint.SpawnType.sequential;
		});
		// Before Begin the point reports finished. After Begin it asks the database for a Ground,
		// Forest, Plain group of width 10 and level 3, which the test first confirms exists.
		World.Step();
		Assert.True(point.isFinish());
		point.Begin(false, 0);
		Assert.False(point.isFinish());
		int n = gm.sceneObjectsDatabase.getSceneObject(point.typeCategory, point.biomeCategory, point.placeCategory, 10, 3) != null ? 1 : 0;
		Assert.Equal(1, n);
		// After 1.5 s at least two enemies are out, each counted both by the point and by the
		// camera manager's list; destroying them makes areEnemiesAlive false.
		World.Run(1.5f);
		Assert.True(point.enemyCount >= 2);
		Assert.True(point.isFinish());
		Assert.True(point.areEnemiesAlive());
		Assert.Equal(point.enemyCount, cm.enemies.Count);
		foreach (GameObject e in point.spawnedObjects) Object.Destroy(e);
		World.Run(0.2f);
		Assert.False(point.areEnemiesAlive());

		// no group of level 0: the point ends with nothing
		point.lvl = 0;
		point.Begin(false, 0);
		Assert.True(point.isFinish());
		World.Run(0.2f);
		Assert.Equal(0, point.enemyCount);
	}

	[Fact]
	public void TheDatabasesPickByWeightAndGiveNullWhenNothingFits()
	{
		World.Start();
		SceneObjectDatabase db = gm.sceneObjectsDatabase;
		var t = SceneObjectDatabase.TypeCategory.Ground;
		var b = SceneObjectDatabase.BiomeCategory.Forest;
		var p = SceneObjectDatabase.PlaceCategory.Plain;
		// An Air category, a width of 1 or a level of 0 matches nothing and gives null. Over 50
		// draws, level 3 yields groups of levels 1 to 3 and level 2 yields levels 1 and 2.
		Assert.Null(db.getSceneObject(SceneObjectDatabase.TypeCategory.Air, b, p, 10, 3));
		Assert.Null(db.getSceneObject(t, b, p, 1, 3));
		Assert.Null(db.getSceneObject(t, b, p, 10, 0));
		HashSet<int> levels = new HashSet<int>(), low = new HashSet<int>();
		for (int i = 0; i < 50; i++)
		{
			levels.Add(db.getSceneObject(t, b, p, 10, 3).lvl);
			low.Add(db.getSceneObject(t, b, p, 10, 2).lvl);
		}
		Assert.Equal(new HashSet<int> { 1, 2, 3 }, levels);
		Assert.Equal(new HashSet<int> { 1, 2 }, low);

		// more than four groups near the level: the pick is among them, not among the lowest
		SceneObject five = null;
		Host.Build(() => five = Host.Prefab(Scenes.Group("Five", Scenes.Enemies(), 0, 0, 0, 0, 0).gameObject).GetComponent<SceneObject>());
		// Five level-5 groups are added to the first category, so a request at level 5 must always
		// return one of them.
		for (int i = 0; i < 5; i++)
			db.categories[0].sceneObjects.Add(new SceneObjectDatabase.SceneObjectInfo { sceneObject = five, typeCategory = t, biomeCategory = b, placeCategory = p });
		for (int i = 0; i < 20; i++) Assert.Equal(5, db.getSceneObject(t, b, p, 10, 5).lvl);

		EnemiesDatabase enemies = Scenes.Enemies();
		// With a range multiplier of 5 to 10, level 4 finds no enemy of type 0 while level 10
		// does.
		enemies.enemyTypes[0].enemies[0].rangeMultiplier = new Vector2(5, 10);
		Assert.Null(enemies.getEnemy(0, 4));
		Assert.NotNull(enemies.getEnemy(0, 10));
		Assert.Null(enemies.getSpecialSyveren());
		GameObject rare = new GameObject("Rare"), common = new GameObject("Common");
		// Weights 1 and 9 make the rare pick about 1 in 10, so around 40 of 400 draws, checked
		// within 15 to 80. With both weights at zero, nothing is picked.
		enemies.specialGokhans = new[] { new EnemiesDatabase.SpecialSyveren { syveren = rare, prob = 1f }, new EnemiesDatabase.SpecialSyveren { syveren = common, prob = 9f } };
		int rares = 0;
		for (int i = 0; i < 400; i++) if (enemies.getSpecialSyveren() == rare) rares++;
		Assert.InRange(rares, 15, 80);
		enemies.specialGokhans[0].prob = enemies.specialGokhans[1].prob = 0f;
		Assert.Null(enemies.getSpecialSyveren());
	}

	[Fact]
	public void AVineReleasesItsEnemiesWhenAPlayerComesNearThenGoes()
	{
		CameraManager cm = Foes.Stage(30f);
		Vine vine = null;
		Host.Build(() =>
		{
			GameObject go = new GameObject("Vine");
			go.transform.position = new Vector3(10f, 0f, 0f);
			vine = go.AddComponent<Vine>();
			vine.anim = go.AddComponent<Animator>();
			vine.spr = go.AddComponent<SpriteRenderer>();
			vine.spawner = go;
			vine.pool = Scenes.Enemies();
			vine.SyverenId = 1;
			vine.distance = 4f;
			vine.numberOfSpawns = 2;
			vine.delay = 0.5f;
		});
		World.Run(0.5f);
		Assert.False(vine.anim.GetCurrentAnimatorStateInfo(0).IsName("Spawn"));
		// The player moves to 3 units from the vine, inside its distance of 4, and on the next
		// steps it enters Spawn.
		World.Saved().position = new Vector3(7f, 0f, 0f);
		World.Run(0.1f);
		Assert.True(vine.anim.GetCurrentAnimatorStateInfo(0).IsName("Spawn"));
		for (int i = 0; i < 2; i++)
		{
			// SpawnEnemy and finishSpawn are sent by hand once per spawn, waiting past the 0.5 s
			// delay each time. Two Gosniguh enemies end up counted, and the vine is gone
			// afterwards.
			vine.SendMessage("SpawnEnemy");
			vine.SendMessage("finishSpawn");
			World.Run(0.6f);
		}
		Assert.Equal(2, cm.enemies.Count);
		Assert.NotNull(cm.enemies[0].GetComponent<Gosniguh>());
		World.Run(1.2f);
		Assert.True(vine == null);
	}

	[Fact]
	public void ADoorOnCameraOpensSpawnsBehindItsShadowThenHandsTheEnemiesOver()
	{
		Foes.Stage(30f);
		GoFunka_door door = null;
		SceneObject so = Group(0, 0);
		so.objects[0].ignorePlayer = true;
		Host.Build(() =>
		{
			GameObject go = new GameObject("Door");
			go.AddComponent<Animator>();
			go.AddComponent<SpriteRenderer>();
			door = go.AddComponent<GoFunka_door>();
			door.sombraFrontal = new GameObject("Shadow").AddComponent<SpriteRenderer>();
			door.sceneObject = so;
			door.esperaSpawn = 1f;
			door.transSombra = 0.5f;
		});
		Animator anim = door.GetComponent<Animator>();
		// With a spawn wait of 1 s, the door is not yet open at 0.9 s but is by 1.2 s.
		World.Run(0.9f);
		Assert.False(anim.GetCurrentAnimatorStateInfo(0).IsName("Open"));
		World.Run(0.3f);
		Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Open"));

		// Both enemies spawn unable to detect and drawn at order -11, behind the shadow. Over the
		// 0.5 s shadow transition the alpha passes through mid values, then the door closes with
		// the shadow at full alpha.
		door.SendMessage("spawnEnemy");
		FootEnemy[] enemies = Object.FindObjectsOfType<FootEnemy>();
		Assert.Equal(2, enemies.Length);
		Assert.All(enemies, e => Assert.False(e.canDetectEnemy));
		Assert.Equal(-11, enemies[0].GetComponentInChildren<SpriteRenderer>().sortingOrder);
		World.Run(0.25f);
		Assert.InRange(door.sombraFrontal.color.a, 0.3f, 0.7f);
		World.Run(0.35f);
		Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Close"));
		Assert.Equal(1f, door.sombraFrontal.color.a);
		// At the handover the sorting order returns to 0. Only entry 1 detects, because entry 0
		// was set to ignore the player.
		Assert.Equal(0, enemies[0].GetComponentInChildren<SpriteRenderer>().sortingOrder);
		Assert.False(enemies[0].canDetectEnemy);
		Assert.True(enemies[1].canDetectEnemy);
	}

	[Fact]
	public void PSpawnsAnEnemyAtARandomOffset()
	{
		World.Start();
		EnemySpawner spawner = null;
		Host.Build(() =>
		{
			spawner = new GameObject("Spawner").AddComponent<EnemySpawner>();
			spawner.transform.position = new Vector3(2f, 3f, 0f);
			spawner.g = new GameObject("Thing");
			spawner.range = new Vector2(-1f, 1f);
		});
		World.Step();
		// A single P press and release spawns one clone. Its x lies within the range of -1 to 1
		// around the spawner's 2, and its y stays at 3.
		Input.SetKey(KeyCode.P, true);
		World.Step();
		Input.SetKey(KeyCode.P, false);
		World.Step();
		List<GameObject> things = new List<GameObject>();
		foreach (Transform t in Object.FindObjectsOfType<Transform>()) if (t.name == "Thing(Clone)") things.Add(t.gameObject);
		Assert.Single(things);
		Assert.InRange(things[0].transform.position.x, 1f, 3f);
		Assert.Equal(3f, things[0].transform.position.y);
	}
}

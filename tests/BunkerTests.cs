/*
 * Builds small bunker databases and turret clusters from plain GameObjects, then checks three
 * things: how a Bunker stacks its tower, how a dying part passes death to the parts mounted on it
 * and leaves rubble, and how a TurretCluster times its turrets. Each fixture starts a fresh world
 * with World.Start and creates its objects inside Host.Build. It then takes one World.Step so the
 * components initialise before the test reads them. The Fired helper turns animator readings into
 * shot counts by remembering each turret's last normalized time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Bunkers and turrets.
public class BunkerTests
{
	/// <summary>
	/// Makes a 2x2 sprite prefab carrying a BunkerPart with two life. The points are read as
	/// alternating pairs of a BunkerPartType and a Vector2 local offset, and integer division drops
	/// a trailing odd argument. For example, Part("Top", TOWERTOP, TURRET, (0,1)) yields one TURRET
	/// point one unit above the origin.
	/// </summary>
	static GameObject Part(string name, BunkerPartType type, params object[] points)
	{
		GameObject go = Host.Prefab(new GameObject(name));
		go.AddComponent<SpriteRenderer>().size = new Vector2(2f, 2f);
		BunkerPart part = go.AddComponent<BunkerPart>();
		part.type = type;
		part.life = 2;
		part.renderers = new[] { go.GetComponent<SpriteRenderer>() };
		// The particle system sits on a child with emitting off, so the death test can tell when a
		// dying part switches its emission on.
		GameObject fire = new GameObject("Explosions");
		fire.transform.SetParent(go.transform, false);
		part.explosions = fire.AddComponent<ParticleSystem>();
		part.explosions.emitting = false;
		part.points = new BunkerPart.BunkerPoint[points.Length / 2];
		for (int i = 0; i < part.points.Length; i++)
		{
			Transform p = new GameObject("Point" + i).transform;
			p.SetParent(go.transform, false);
			// Odd-indexed arguments are cast straight to Vector2, so anything else there throws.
			p.localPosition = (Vector2)points[2 * i + 1];
			// Every point gets pointLayer 3, which the stacking test expects back as the mounted
			// part's sortingOrder.
			part.points[i] = new BunkerPart.BunkerPoint { pointType = (BunkerPartType)points[2 * i], point = p, pointLayer = 3 };
		}
		return go;
	}

	static Bunker Tower(int size = 4)
	{
		World.Start();
		Bunker bunker = null;
		Host.Build(() =>
		{
			BunkerDatabase db = ScriptableObject.CreateInstance<BunkerDatabase>();
			// The base carries a floor two units up and a base turret. Each floor carries another
			// floor two units up, a side and a turret, and the top carries only a turret.
			db.towerBases = new[] { Part("Base", BunkerPartType.TOWERBASE, BunkerPartType.TOWERPART, new Vector2(0f, 2f), BunkerPartType.BASETURRET, new Vector2(1f, 0f)) };
			db.towerParts = new[] { Part("Floor", BunkerPartType.TOWERPART, BunkerPartType.TOWERPART, new Vector2(0f, 2f), BunkerPartType.SIDE, new Vector2(1f, 1f), BunkerPartType.TURRET, new Vector2(0f, 1f)) };
			db.towerTops = new[] { Part("Top", BunkerPartType.TOWERTOP, BunkerPartType.TURRET, new Vector2(0f, 1f)) };
			db.sides = new[] { Part("Side", BunkerPartType.SIDE) };
			db.turrets = new[] { Part("Turret", BunkerPartType.TURRET) };
			db.baseTurrets = new[] { Part("BaseTurret", BunkerPartType.BASETURRET) };
			// Only the floor prefab leaves debris, and its sprite is named Rubble so the death
			// test can find it among all renderers.
			GameObject debris = db.towerParts[0];
			debris.GetComponent<BunkerPart>().leavesDebris = true;
			debris.GetComponent<BunkerPart>().Debris = new Sprite { name = "Rubble" };
			bunker = new GameObject("Bunker").AddComponent<Bunker>();
			bunker.transform.position = new Vector3(0f, -4f, 0f);
			bunker.database = db;
			bunker.towerSize = size;
			// Spawn rates of 100 are what let the test expect every side and turret slot to be
			// filled.
			bunker.sideSpawnRate = 100;
			bunker.weaponSpawnRate = 100;
		});
		World.Step();
		return bunker;
	}

	/// <summary>
	/// Lists part names in bunkerParts order; instantiated copies carry Unity's "(Clone)" suffix.
	/// </summary>
	static List<string> Names(Bunker b)
	{
		List<string> names = new List<string>();
		foreach (BunkerPart p in b.bunkerParts) names.Add(p.name);
		return names;
	}

	[Fact]
	public void ABunkerStacksItsTowerAndMountsSidesAndTurrets()
	{
		Bunker bunker = Tower();
		// The expected order is the base, then each floor followed by its side, then the top, then
		// the three turrets last; the base turret is not in this list.
		Assert.Equal(new List<string> { "Base(Clone)", "Floor(Clone)", "Side(Clone)", "Floor(Clone)", "Side(Clone)", "Top(Clone)", "Turret(Clone)", "Turret(Clone)", "Turret(Clone)" }, Names(bunker));
		Assert.All(bunker.bunkerParts, p => Assert.Same(bunker, p.bunk));
		// The bunker sits at y -4 and each floor point is two units up, so the parts land at -2, 0
		// and 2.
		Assert.Equal(new Vector3(0f, -2f, 0f), bunker.bunkerParts[1].transform.position);
		Assert.Equal(new Vector3(0f, 0f, 0f), bunker.bunkerParts[3].transform.position);
		Assert.Equal(new Vector3(0f, 2f, 0f), bunker.bunkerParts[5].transform.position);
		// Each side hangs from the SIDE point, index 1, of the floor below it.
		Assert.Same(bunker.bunkerParts[1].points[1].point, bunker.bunkerParts[2].transform.parent);
		Assert.Equal(3, bunker.bunkerParts[2].renderers[0].sortingOrder);
		// Exactly one BunkerPart in the scene is not in bunkerParts; the death test later finds
		// the base turret by name among all parts.
		Assert.Equal(1, Object.FindObjectsOfType<BunkerPart>().Length - bunker.bunkerParts.Length);

		// a tower of two: the top sits on the base
		bunker = Tower(2);
		Assert.Equal(new List<string> { "Base(Clone)", "Top(Clone)", "Turret(Clone)" }, Names(bunker));
		Assert.Equal(new Vector3(0f, -2f, 0f), bunker.bunkerParts[1].transform.position);
	}

	[Fact]
	public void ADyingPartPassesDieToWhatItCarriesAndLeavesDebris()
	{
		Bunker bunker = Tower();
		// Indices 3, 4 and 7 are the second floor, its side, and the turret on that floor's TURRET
		// point, as the next assertion confirms.
		BunkerPart floor = bunker.bunkerParts[3], side = bunker.bunkerParts[4], turret = bunker.bunkerParts[7];
		Assert.Same(floor.points[2].point, turret.transform.parent);
		World.Step();
		floor.score = 100;
		floor.SendMessage("setDamageId", 0);
		// Two damage equals the part's life, so the floor dies and takes its turret and side with
		// it, while the floor below survives.
		floor.SendMessage("Damage", 2);
		Assert.True(floor.dead);
		Assert.True(turret.dead);
		Assert.True(side.dead);
		Assert.False(bunker.bunkerParts[1].dead);
		// Damaging the dead floor again must not add to the score, which stays at the 100 credited
		// once.
		floor.SendMessage("Damage", 2);
		Assert.Equal(100, World.Saved().score);
		BunkerPart baseTurret = System.Array.Find(Object.FindObjectsOfType<BunkerPart>(), p => p.name == "BaseTurret(Clone)");
		// Killing the base also kills the base turret mounted on it.
		bunker.bunkerParts[0].SendMessage("Damage", 2);
		Assert.True(baseTurret.dead);
		Assert.True(floor.explosions.emission.enabled);
		// After 1.2 s the floor and side are destroyed (Unity's == null), and the rubble is left
		// at the floor's position on the Buildings layer.
		World.Run(1.2f);
		Assert.True(floor == null);
		Assert.True(side == null);
		SpriteRenderer rubble = null;
		foreach (SpriteRenderer r in Object.FindObjectsOfType<SpriteRenderer>()) if (r.sprite != null && r.sprite.name == "Rubble") rubble = r;
		Assert.NotNull(rubble);
		Assert.Equal(new Vector3(0f, 0f, 0f), rubble.transform.position);
		Assert.Equal("Buildings", rubble.sortingLayerName);
	}

	/// <summary>
	/// Three turrets at x -2, 0 and 2, each with an Animator and one muzzle turned 30 degrees,
	/// under a cluster that waits 1 s.
	/// </summary>
	static TurretCluster Cluster(TurretCluster.Type type)
	{
		World.Start();
		TurretCluster cluster = null;
		Host.Build(() =>
		{
			cluster = new GameObject("Cluster").AddComponent<TurretCluster>();
			cluster.type = type;
			cluster.waitTime = 1f;
			cluster.turrets = new Turret[3];
			for (int i = 0; i < 3; i++)
			{
				GameObject go = new GameObject("Turret" + i);
				go.transform.position = new Vector3(i * 2f - 2f, 0f, 0f);
				go.AddComponent<Animator>();
				Turret t = go.AddComponent<Turret>();
				t.trigger = "Fire";
				t.velocity = 4f;
				GameObject muzzle = new GameObject("Muzzle");
				muzzle.transform.SetParent(go.transform, false);
				muzzle.transform.localEulerAngles = new Vector3(0f, 0f, 30f);
				t.shooters = new[] { muzzle };
				cluster.turrets[i] = t;
			}
		});
		World.Step();
		return cluster;
	}

	/// <summary>
	/// Counts a shot when the turret is in Fire and either is read for the first time or its
	/// normalizedTime fell below the last reading. For example, readings of 0.8 then 0.1 mean the
	/// clip restarted. The reading is stored every step, whatever the state.
	/// </summary>
	static int Fired(Turret t, Dictionary<Turret, float> last)
	{
		float n = t.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;
		bool fired = t.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Fire") && (!last.ContainsKey(t) || n < last[t]);
		last[t] = n;
		return fired ? 1 : 0;
	}

	[Fact]
	public void TurretsFireTogetherInTurnOrEachOnItsOwnPeriod()
	{
		TurretCluster together = Cluster(TurretCluster.Type.AllTogether);
		// 1.05 s is just past the 1 s waitTime.
		World.Run(1.05f);
		Assert.All(together.turrets, t => Assert.True(t.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Fire")));

		TurretCluster sync = Cluster(TurretCluster.Type.Sync);
		Dictionary<Turret, float> last = new Dictionary<Turret, float>();
		List<int> order = new List<int>();
		for (int f = 0; f < 120; f++)
		{
			World.Step();
			for (int i = 0; i < 3; i++) if (Fired(sync.turrets[i], last) == 1) order.Add(i);
		}
		// Sync mode fires the turrets one at a time in index order and then wraps around.
		Assert.Equal(new List<int> { 0, 1, 2, 0 }, order.GetRange(0, 4));

		TurretCluster random = Cluster(TurretCluster.Type.Random);
		last.Clear();
		int[] shots = new int[3];
		for (int f = 0; f < 180; f++)
		{
			World.Step();
			for (int i = 0; i < 3; i++) shots[i] += Fired(random.turrets[i], last);
		}
		// Random mode must give each turret between 2 and 6 shots over 180 steps.
		Assert.All(shots, n => Assert.InRange(n, 2, 6));
	}

	[Fact]
	public void ATurretOffScreenStaysQuietAndItsShotMirrorsWhenFlipped()
	{
		TurretCluster cluster = Cluster(TurretCluster.Type.AllTogether);
		Turret t = cluster.turrets[0];
		// Moved far off screen, this turret must not fire when the others do.
		t.transform.position = new Vector3(100f, 0f, 0f);
		World.Run(1.05f);
		Assert.False(t.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Fire"));

		Turret shooter = cluster.turrets[1];
		shooter.flipped = true;
		// With flipped set, the 30 degree muzzle gives a bullet at 330 degrees that heads
		// downward; the bullet is found as the first active instance in the pool.
		shooter.SendMessage("shoot", Scenes.EnemyBullet);
		GameObject bullet = BulletManager.bManager.bullets[Scenes.EnemyBullet].instances.Find(b => b.activeSelf);
		Assert.NotNull(bullet);
		Assert.Equal(330f, bullet.transform.eulerAngles.z, 1);
		Assert.True(bullet.GetComponent<Rigidbody2D>().velocity.y < 0f);
	}
}

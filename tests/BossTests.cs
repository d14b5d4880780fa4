/*
 * Builds the boss with every part it references, two players on the ground, a scroll chunk and a
 * pool of five missiles. It then drives the boss by the world clock from its entrance through its
 * first attack to its death. The current attack is read from a private field by reflection. Each
 * stepping loop has a cap, so a boss stuck in one state fails an assertion instead of hanging the
 * test.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using Xunit;

/// Gakhen_Smekyar, the boss.
public class BossTests
{
	static GameManager gm { get { return GameManager.gManager; } }

	/// <summary>
	/// Parenting uses worldPositionStays false and the local position is set afterwards, so x and y
	/// are offsets from the parent; with a null parent they are world coordinates.
	/// </summary>
	static GameObject Part(string name, Transform parent, float x, float y)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	/// <summary>
	/// The cluster gets one turret, placed on the given section and with no shooters, and it starts
	/// disabled.
	/// </summary>
	static TurretCluster Cluster(string name, GameObject section)
	{
		TurretCluster c = new GameObject(name).AddComponent<TurretCluster>();
		Turret t = Part("Turret", section.transform, 0f, 0f).AddComponent<Turret>();
		t.gameObject.AddComponent<Animator>();
		t.trigger = "Fire";
		t.shooters = new GameObject[0];
		c.turrets = new[] { t };
		c.waitTime = 1f;
		c.enabled = false;
		return c;
	}

	static Gakhen_Smekyar Boss()
	{
		World.Start();
		Gakhen_Smekyar boss = null;
		Host.Build(() =>
		{
			World.Ground(0f, 200f);
			GameObject spawn = new GameObject("Spawn");
			Scenes.Player(0, spawn.transform);
			Scenes.Player(1, spawn.transform);

			GameObject go = new GameObject("Boss");
			go.transform.position = new Vector3(-20f, 1f, 0f);
			boss = go.AddComponent<Gakhen_Smekyar>();
			boss.anim = go.AddComponent<Animator>();
			boss.life = 10;
			boss.graphics = Part("Graphics", go.transform, 0f, 0f);
			boss.boxHit = new[] { Part("Hit", go.transform, 0f, 0f).AddComponent<BoxCollider2D>() };
			boss.boxWalk = Part("Walk", go.transform, 0f, 0f).AddComponent<BoxCollider2D>();
			boss.frontBoxLimit = Part("FrontLimit", go.transform, 2f, 0f);
			boss.backBoxLimit = Part("BackLimit", go.transform, -6f, 0f);
			boss.shooter = Part("Shooter", go.transform, 1f, 1f);
			boss.headPoint = Part("Head", go.transform, 2f, 0f).transform;
			boss.tailPoint = Part("Tail", go.transform, -6f, 0f).transform;
			boss.backPoint = Part("Back", go.transform, -5f, 0f).transform;
			boss.frontSections = new[] { Part("S0", go.transform, 0f, 0f), Part("S1", go.transform, -2f, 0f), Part("S2", go.transform, -3f, 0f) };
			boss.frontEnd = Part("End", go.transform, -4f, 0f);
			boss.frontParticleSystem = Part("FrontDust", go.transform, 0f, 0f).AddComponent<ParticleSystem>();
			boss.clusterFront = Cluster("FrontTurrets", boss.frontSections[1]);

			GameObject back = new GameObject("Background");
			back.transform.SetParent(go.transform, false);
			back.transform.position = new Vector3(15f, 4f, 0f);
			back.AddComponent<Animator>().enabled = false;
			boss.backgroundPart = back;
			boss.backgroundSections = new[] { Part("B0", back.transform, 0f, 0f), Part("B1", back.transform, 2f, 0f), Part("B2", back.transform, 3f, 0f) };
			boss.backgroundEnd = Part("BEnd", back.transform, 4f, 0f);
			boss.backHeadPoint = Part("BHead", back.transform, 0f, 0f).transform;
			boss.backTailPoint = Part("BTail", back.transform, 6f, 0f).transform;
			boss.backParticleSystem = Part("BackDust", back.transform, 0f, 0f).AddComponent<ParticleSystem>();
			boss.clusterBack = Cluster("BackTurrets", boss.backgroundSections[1]);

			boss.numberOfSections = 3;
			boss.velocity = 3f;
			boss.fixWait = 0.5f;
			boss.chargeWait = 1000f;
			boss.clip = AudioClip.Create("engine", 1f);
			boss.mov = new GameObject("Platform").AddComponent<MovingEntity>();
			boss.dieZone = new GameObject("DieZone").AddComponent<DieZone>();
			// Five targets match the five pooled missile instances, which the test later pairs
			// with them by index.
			boss.missilesTarget = new GameObject[5];
			for (int i = 0; i < 5; i++) boss.missilesTarget[i] = new GameObject("Target" + i);

			ScrollChunk scroll = new GameObject("Scroll").AddComponent<ScrollChunk>();
			scroll.influence = new GameObject("Influence").AddComponent<ProCamera2DTriggerInfluence>();
			for (int i = 0; i < 2; i++)
			{
				scroll.cameraRail.Add(Part("Rail" + i, null, 0f, 0f).transform);
				scroll.scrollType.Add(ScrollChunk.ScrollType.NoRepeats);
				scroll.value.Add(0f);
				scroll.velocity.Add(0f);
				scroll.spawnList.Add(new ScrollChunk.SpawnList());
			}
			scroll.CanSpawnCaptain = false;
			boss.scrollChunk = scroll;

			// The missile is a kinematic trigger body registered as a prefab. Its ToTargetBullet
			// treats the Player layer as enemies, and the database keeps five instances of it.
			GameObject missile = Host.Prefab(new GameObject("Missile"));
			missile.AddComponent<Rigidbody2D>().isKinematic = true;
			missile.AddComponent<BoxCollider2D>().isTrigger = true;
			ToTargetBullet tb = missile.AddComponent<ToTargetBullet>();
			tb.anim = missile.AddComponent<Animator>();
			tb.enemies = LayerMask.GetMask("Player");
			BulletsDatabase db = ScriptableObject.CreateInstance<BulletsDatabase>();
			db.bulletsList = new[] { new BulletsDatabase.BulletList { bullet = missile, numberOfInstances = 5 } };
			Scenes.Set(new GameObject("Missiles").AddComponent<BulletManager>(), "database", db);
		});
		World.Step();
		return boss;
	}

	static string Attack(Gakhen_Smekyar boss)
	{
		// Reads the private field att and compares its string form, so renaming that field or its
		// values breaks these tests.
		return typeof(Gakhen_Smekyar).GetField("att", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(boss).ToString();
	}

	[Fact]
	public void TheBossEntersAttacksWithMissilesAtItsTargetsAndDiesIntoTheScore()
	{
		Gakhen_Smekyar boss = Boss();
		Assert.False(boss.graphics.activeSelf);
		boss.Begin();
		Assert.Equal("Enter", Attack(boss));
		// The graphics stay hidden for the first two seconds after Begin and must be shown by the
		// fourth second.
		World.Run(2f);
		Assert.False(boss.graphics.activeSelf);
		World.Run(2f);
		Assert.True(boss.graphics.activeSelf);
		// At most 300 steps are spent waiting for the entrance to end, and the boss's back point
		// must then lie on screen.
		for (int i = 0; i < 300 && Attack(boss) == "Enter"; i++) World.Step();
		Assert.Equal("Idle", Attack(boss));
		Assert.True(gm.camara.screenRect.Contains(boss.backPoint.position));

		for (int i = 0; i < 100 && Attack(boss) == "Idle"; i++) World.Step();
		Assert.NotEqual("Idle", Attack(boss));
		Assert.True(Foes.State(boss, "BeginAction"));

		// Each call must fire one missile from pool entry 0, and instance i must aim at
		// missilesTarget[i].
		for (int i = 0; i < 5; i++) boss.SendMessage("shootPurpleBullet", 0);
		Assert.Equal(5, Foes.Shots(0));
		for (int i = 0; i < 5; i++)
			Assert.Same(boss.missilesTarget[i].transform, BulletManager.bManager.bullets[0].instances[i].GetComponent<ToTargetBullet>().target);
		Rect r = gm.camara.screenRect;
		foreach (GameObject t in boss.missilesTarget) Assert.True(t.transform.position.x > r.xMin && t.transform.position.x < r.xMax);
		boss.SendMessage("endAttack");
		Assert.Equal("Idle", Attack(boss));

		boss.backgroundPart.transform.position = new Vector3(r.xMin - 20f, 4f, 0f);
		// A blow of 100 against a life of 10 kills the boss, which must set cancelMovement and
		// start the fx exit.
		boss.Damage(100);
		Assert.True(boss.dead);
		Assert.True(gm.cancelMovement);
		Assert.True(gm.fx.IsExiting);
		// After 6.5 seconds the boss must compare equal to null, as a destroyed object does, and
		// the score must be showing while the fx enters.
		World.Run(6.5f);
		Assert.True(boss == null);
		Assert.True(gm.isShowScore);
		Assert.True(gm.fx.IsEntering);
	}
}

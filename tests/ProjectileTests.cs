/*
 * Exercises pooled bullets and the other damage sources in a simulated world: throwables, homing
 * missiles, plain shots, boomerangs, falling and ground-following shots, lasers, explosions, melee
 * hits and a breakable shield. Most tests reset the world with World.Start, build objects inside
 * Host.Build, then advance time with World.Run or World.Step. After that they check positions,
 * velocities, animator states and the damage each Target recorded. Pool and Manager fill a
 * BulletsDatabase and give it to a new BulletManager; the firing helpers in EnemFunc and the
 * assertions then go through BulletManager.bManager. Calling Manager again builds a new pool,
 * which the shots fired after it come from.
 */
using UnityEngine;
using Xunit;

public class ProjectileTests
{
	/// <summary>
	/// Builds a bullet prefab of type T with a trigger box, a sprite, an animator assigned to the
	/// bullet, the Player layer as its enemies, and speed 5. Passing gravity as false makes the
	/// body kinematic, so only the bullet's own velocity moves it.
	/// </summary>
	static GameObject Projectile<T>(string name, bool gravity) where T : Bullet
	{
		GameObject go = Host.Prefab(new GameObject(name));
		Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
		// The throwable pool passes true here, so its arc in the first test comes from physics
		// gravity acting on a dynamic body.
		rb.isKinematic = !gravity;
		go.AddComponent<BoxCollider2D>().isTrigger = true;
		go.AddComponent<SpriteRenderer>();
		T b = go.AddComponent<T>();
		b.anim = go.AddComponent<Animator>();
		b.enemies = LayerMask.GetMask("Player");
		b.velocity = 5f;
		return go;
	}

	/// A bullet manager whose ids 0 and 1 are a throwable and a bullet that flies to its target.
	static void Pool()
	{
		World.Start();
		Host.Build(() =>
		{
			BulletsDatabase db = ScriptableObject.CreateInstance<BulletsDatabase>();
			// Id 0 gets two throwable copies, so both launches in the first test get one and a
			// third request comes back null; id 1 has a single missile.
			db.bulletsList = new[]
			{
				new BulletsDatabase.BulletList { bullet = Projectile<Throwable>("Throwable", true), numberOfInstances = 2 },
				new BulletsDatabase.BulletList { bullet = Projectile<ToTargetBullet>("Missile", false), numberOfInstances = 1 },
			};
			Scenes.Set(new GameObject("Bullets").AddComponent<BulletManager>(), "database", db);
		});
	}

	[Fact]
	public void AThrowableRisesAndFallsTheWayItsFlipAndAngleSay()
	{
		Pool();
		// Both throwables leave the origin at speed 6 and angle 60 and differ only in the flip
		// argument. The test then reads the pool by index: instance 0 reports flipped and is
		// expected to head left.
		EnemFunc.LaunchThrowable(0, new Vector3(0f, 0f, 0f), false, 6f, 60f);
		EnemFunc.LaunchThrowable(0, new Vector3(0f, 0f, 0f), true, 6f, 60f);
		GameObject toLeft = BulletManager.bManager.bullets[0].instances[0];
		GameObject toRight = BulletManager.bManager.bullets[0].instances[1];
		Assert.True(toLeft.GetComponent<Throwable>().flipped);

		// After 0.4 s the left copy is above y 1 and still rising. After 1 s in total it is
		// falling, and both copies share a height to 3 decimals because the flip only mirrors x.
		World.Run(0.4f);
		Assert.True(toLeft.transform.position.y > 1f);
		Assert.True(toLeft.transform.position.x < -0.5f);
		Assert.True(toRight.transform.position.x > 0.5f);
		Assert.True(toLeft.GetComponent<Rigidbody2D>().velocity.y > 0f);

		World.Run(0.6f);
		Assert.True(toLeft.GetComponent<Rigidbody2D>().velocity.y < 0f);
		Assert.Equal(toLeft.transform.position.y, toRight.transform.position.y, 3);
		// Both throwable copies are still out, so id 0 has nothing free to hand out.
		Assert.Null(BulletManager.bManager.getBullet(0, Vector3.zero, 0f, false));
	}

	[Fact]
	public void AToTargetBulletReachesItsTarget()
	{
		Pool();
		Transform target = new GameObject("Target").transform;
		target.position = new Vector3(3f, -2f, 0f);
		// The target is set only after firing. By 0.3 s the missile must already be moving right
		// and down toward (3, -2).
		ToTargetBullet missile = EnemFunc.FireProjectile(1, Vector3.zero, false, 5f, 0f).GetComponent<ToTargetBullet>();
		missile.target = target;

		World.Run(0.3f);
		Vector2 gone = missile.transform.position;
		Assert.True(gone.x > 0.5f && gone.y < -0.3f);
		World.Run(1f);
		// a hit jitters the bullet by up to 0.12
		Assert.InRange(missile.transform.position.x, 2.85f, 3.15f);
		Assert.InRange(missile.transform.position.y, -2.15f, -1.85f);
		// its Hit clip put it back in the pool
		Assert.False(missile.gameObject.activeSelf);
	}

	[Fact]
	public void AShieldThatLosesItsLifeGoesAndItsOwnerTransforms()
	{
		// The shield has 3 life and the enemy has 5. A 1-point hit should only play ShieldHit,
		// while the 2 further points break the shield, set Transform and leave the enemy's own
		// life untouched.
		World.Start();
		ShieldSyveren enemy = null;
		Shield shield = null;
		Host.Build(() =>
		{
			World.Ground();
			GameObject go = new GameObject("ShieldSyveren");
			go.transform.position = new Vector3(5f, 1f, 0f);
			go.AddComponent<BoxCollider2D>();
			enemy = go.AddComponent<ShieldSyveren>();
			enemy.rigid = go.AddComponent<Rigidbody2D>();
			enemy.anim = go.AddComponent<Animator>();
			enemy.life = 5;
			GameObject s = new GameObject("Shield");
			s.transform.SetParent(go.transform, false);
			shield = s.AddComponent<Shield>();
			shield.life = 3;
			enemy.shield = shield;
			GameObject debris = Foes.Debris("Debris");
			// The foot enemy and the same debris prefab twice are listed, and all three spawn at
			// the enemy's own transform; after the shield breaks the test expects exactly two
			// DisposableObject components in the scene.
			enemy.prefabs = new[] { Scenes.FootEnemyPrefab(), debris, debris };
			enemy.spawnPoints = new[] { go.transform, go.transform, go.transform };
		});
		// A single step lets the new components start before any damage message arrives.
		World.Step();

		shield.SendMessage("Damage", 1);
		World.Step();
		Assert.True(enemy.anim.GetCurrentAnimatorStateInfo(0).IsName("ShieldHit"));
		Assert.False(enemy.anim.GetBool("Transform"));

		shield.SendMessage("Damage", 2);
		// Two steps are taken because a Unity Destroy only takes effect at the end of a frame.
		World.Step();
		World.Step();
		// Unity's overloaded == reports a destroyed object as null, which Assert.Null would not
		// see.
		Assert.True(shield == null);
		Assert.True(enemy.anim.GetBool("Transform"));
		Assert.Equal(2, Object.FindObjectsOfType<DisposableObject>().Length);
		Assert.Equal(5, enemy.life);
	}

	/// <summary>
	/// Each prefab becomes pool id equal to its index, with three instances apiece.
	/// </summary>
	static BulletManager Manager(params GameObject[] prefabs)
	{
		World.Start();
		BulletManager manager = null;
		Host.Build(() =>
		{
			BulletsDatabase db = ScriptableObject.CreateInstance<BulletsDatabase>();
			db.bulletsList = new BulletsDatabase.BulletList[prefabs.Length];
			for (int i = 0; i < prefabs.Length; i++) db.bulletsList[i] = new BulletsDatabase.BulletList { bullet = prefabs[i], numberOfInstances = 3 };
			manager = new GameObject("Bullets").AddComponent<BulletManager>();
			Scenes.Set(manager, "database", db);
		});
		return manager;
	}

	/// <summary>
	/// A plain kinematic Bullet at speed 10 that hits the given layer, with its damage set through
	/// the "damage" member name.
	/// </summary>
	static GameObject Shot(string hits, int damage)
	{
		GameObject go = Projectile<Bullet>("Shot", false);
		Bullet b = go.GetComponent<Bullet>();
		b.enemies = LayerMask.GetMask(hits);
		b.velocity = 10f;
		Scenes.Set(b, "damage", damage);
		return go;
	}

	[Fact]
	public void ThePoolHandsOutFreeCopiesAndNothingWhenNoneIsLeftOrTheIdIsUnknown()
	{
		BulletManager manager = Manager(Shot("Enemy", 1));
		// Copy a is placed at (1, 2) with angle 30 and flip true, which must show both in getFlip
		// and as a negative x scale. The pool has three copies, so a fourth request and any
		// request for the unknown id 1 give null.
		GameObject a = manager.getBullet(0, new Vector3(1f, 2f, 0f), 30f, true);
		GameObject b = manager.getBullet(0, Vector3.zero, 0f, false);
		Assert.NotSame(a, b);
		Assert.NotNull(manager.getBullet(0, Vector3.zero, 0f, false));
		Assert.True(a.activeSelf);
		Assert.Equal(new Vector3(1f, 2f, 0f), a.transform.position);
		Assert.Equal(30f, a.transform.eulerAngles.z, 2);
		Assert.True(a.GetComponent<Bullet>().getFlip());
		Assert.True(a.transform.localScale.x < 0f);
		Assert.Null(manager.getBullet(0, Vector3.zero, 0f, false));
		Assert.Null(manager.getBullet(1, Vector3.zero, 0f, false));

		// After 1.5 s all three shots are back in the pool, and the first copy, a, is the one
		// handed out again.
		World.Run(1.5f);
		Assert.False(a.activeSelf);
		Assert.Same(a, manager.getBullet(0, Vector3.zero, 0f, false));
	}

	[Fact]
	public void ABulletFliesByItsAngleAndFlipAndHitsWithItsShootersId()
	{
		Manager(Shot("Enemy", 3));
		Target enemy = null, shielded = null;
		Host.Build(() =>
		{
			enemy = Target.Make("Enemy", new Vector3(4f, 0f, 0f));
			shielded = Target.Make("Enemy", new Vector3(-4f, 0f, 0f));
			// This target's tag means the first left shot, which is untagged, must not hurt it;
			// the second one, fired after setting its tag to Player, does for 3.
			shielded.tag = "OnlyDamagedByPlayer";
		});
		GameObject right = EnemFunc.FireProjectile(0, Vector3.zero, false, 10f, 0f);
		// The id sent here is what the right-hand target records, next to damage 3 and a type of
		// 1.
		right.SendMessage("setPlayerId", 1);
		GameObject left = EnemFunc.FireProjectile(0, Vector3.zero, true, 10f, 0f);
		Assert.True(right.GetComponent<Rigidbody2D>().velocity.x > 0f);
		Assert.True(left.GetComponent<Rigidbody2D>().velocity.x < 0f);
		World.Run(0.5f);

		Assert.Equal(new[] { 3 }, enemy.damages.ToArray());
		Assert.Equal(new[] { 1 }, enemy.types.ToArray());
		Assert.Equal(new[] { 1 }, enemy.ids.ToArray());
		Assert.True(right.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hit"));
		Assert.Empty(shielded.damages);

		left = EnemFunc.FireProjectile(0, Vector3.zero, true, 10f, 0f);
		left.tag = "Player";
		World.Run(0.5f);
		Assert.Equal(new[] { 3 }, shielded.damages.ToArray());
	}

	[Fact]
	public void ABoomerangGoesOutAndComesBackToItsThrower()
	{
		// The prototype settings are copied into the pool: speed 8, 0.3 s of outward travel, a 3 s
		// limit and removal once it is back near its thrower.
		GameObject prefab = Projectile<Boomerang>("Boomerang", false);
		Boomerang proto = prefab.GetComponent<Boomerang>();
		proto.enemies = LayerMask.GetMask("Enemy");
		proto.velocity = 8f;
		proto.rotationSpeed = 400f;
		proto.advanceTime = 0.3f;
		proto.limitTime = 3f;
		proto.destroyNearTarget = true;
		Manager(prefab);
		Transform thrower = new GameObject("Thrower").transform;
		Boomerang b = EnemFunc.FireProjectile(0, Vector3.zero, false, 8f, 0f).GetComponent<Boomerang>();
		b.setReturnTarget(thrower);
		b.setMovementUp(true);

		// At 0.3 s, roughly 8 × 0.3 = 2.4 units out, the boomerang must be past x 1.5. After a
		// further 1.5 s it is within 1 unit of the thrower at the origin and already inactive.
		World.Run(0.3f);
		float far = b.transform.position.x;
		Assert.True(far > 1.5f);
		World.Run(1.5f);
		Assert.True(Vector2.Distance(b.transform.position, thrower.position) < 1f);
		Assert.False(b.gameObject.activeSelf);

		// past its time limit it hits once, and the hit goes back to the pool
		proto.limitTime = 0.5f;
		// The prototype is changed before the new pool is built, so its fresh copy carries the 0.5
		// s limit and does not vanish near the thrower.
		proto.destroyNearTarget = false;
		Manager(prefab);
		b = EnemFunc.FireProjectile(0, Vector3.zero, false, 8f, 0f).GetComponent<Boomerang>();
		b.setReturnTarget(new GameObject("Thrower").transform);
		World.Run(1.2f);
		Assert.False(b.gameObject.activeSelf);
	}

	[Fact]
	public void AFallingBulletLeavesUpwardWaitsAndComesDown()
	{
		GameObject prefab = Projectile<FallingBullet>("Falling", false);
		FallingBullet proto = prefab.GetComponent<FallingBullet>();
		// The bullet leaves upward at 20, then falls at 5. At 0.5 s it is above y 5 and at rest,
		// and by 1.2 s it is moving down faster than 4 and pointing at 270 degrees.
		proto.prevVel = 20f;
		proto.posVel = 5f;
		Manager(prefab);
		GameObject go = BulletManager.bManager.getBullet(0, new Vector3(2f, 0f, 0f), 0f, false);
		FallingBullet f = go.GetComponent<FallingBullet>();
		World.Run(0.5f);
		Assert.True(go.transform.position.y > 5f);
		Assert.Equal(0f, go.GetComponent<Rigidbody2D>().velocity.magnitude, 3);
		World.Run(0.7f);
		Assert.True(go.GetComponent<Rigidbody2D>().velocity.y < -4f);
		Assert.Equal(270f, go.transform.eulerAngles.z, 1);
		// leaving the view on the way down returns it to the pool
		World.Run(3f);
		Assert.False(go.activeSelf);
	}

	[Fact]
	public void AFollowGroundShotRunsAlongTheGroundAndHits()
	{
		World.Start();
		GameObject prefab = null;
		Host.Build(() =>
		{
			// The crawler prefab keeps its own box, sized 0.4 by 0.4, and its ground mask, with
			// which it follows the Ground layer; it deals 2 to the Player layer.
			prefab = Host.Prefab(new GameObject("Crawler"));
			Rigidbody2D rb = prefab.AddComponent<Rigidbody2D>();
			rb.isKinematic = true;
			FollowGroundBullet fg = prefab.AddComponent<FollowGroundBullet>();
			fg.rigid = rb;
			fg.box = prefab.AddComponent<BoxCollider2D>();
			fg.box.isTrigger = true;
			fg.box.size = new Vector2(0.4f, 0.4f);
			fg.anim = prefab.AddComponent<Animator>();
			fg.GroundMask = LayerMask.GetMask("Ground");
			fg.enemies = LayerMask.GetMask("Player");
			fg.damage = 2;
		});
		Manager(prefab);
		Target player = null;
		Host.Build(() =>
		{
			World.Ground(0f, 40f);
			player = Target.Make("Player", new Vector3(-5f, 0.5f, 0f));
		});
		// Fired flipped from (2, 0.3) at speed 4 over ground from x 0 spanning 40, it must move
		// left while staying between y 0.1 and 0.5, then hit the player at x -5 once for 2.
		EnemFunc.FireFollow(0, new Vector3(2f, 0.3f, 0f), true, 4f, 0f);
		World.Run(0.3f);
		GameObject crawler = BulletManager.bManager.bullets[0].instances.Find(b => b.activeSelf);
		Assert.True(crawler.transform.position.x < 1.5f);
		Assert.InRange(crawler.transform.position.y, 0.1f, 0.5f);
		World.Run(2f);
		Assert.Equal(new[] { 2 }, player.damages.ToArray());
		Assert.True(crawler.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hit"));

		// over a ledge's edge it turns down a quarter and goes on below
		Manager(prefab);
		Host.Build(() =>
		{
			// A 7-wide, 2-high ledge at y -1 ends near x 2.5, with lower ground at y -2.5. The
			// player waits at x -5, y -1.5, so only a shot that turns down past the edge can reach
			// him.
			GameObject ledge = World.Ground(2.5f, 7f);
			ledge.transform.position = new Vector3(2.5f, -1f, 0f);
			ledge.GetComponent<BoxCollider2D>().size = new Vector2(7f, 2f);
			World.Ground(-10f, 20f).transform.position = new Vector3(-10f, -2.5f, 0f);
			player = Target.Make("Player", new Vector3(-5f, -1.5f, 0f));
		});
		EnemFunc.FireFollow(0, new Vector3(2f, 0.3f, 0f), true, 4f, 0f);
		World.Run(3f);
		Assert.Equal(new[] { 2 }, player.damages.ToArray());
	}

	[Fact]
	public void ALaserStopsAtWhatBlocksItAndDamagesAtItsRate()
	{
		World.Start();
		Laser laser = null;
		Target near = null, far = null;
		Host.Build(() =>
		{
			near = Target.Make("Enemy", new Vector3(3f, 0f, 0f));
			far = Target.Make("Enemy", new Vector3(6f, 0f, 0f));
			laser = new GameObject("Laser").AddComponent<Laser>();
			// The beam is cut by both Enemy and Ground, up to 10 units long.
			laser.collide = LayerMask.GetMask("Enemy", "Ground");
			laser.distance = 10f;
			laser.Width = 0.2f;
			laser.laser = new Material();
			laser.framerate = 10f;
			laser.frameQuantity = 1;
			laser.damage = true;
			laser.totalDamage = 2f;
			laser.hitsPerSecond = 4f;
			laser.damageType = (int)Damages.BURN;
		});
		World.Run(1f);
		LineRenderer line = laser.GetComponent<LineRenderer>();
		// The beam ends at x 2.5, where it meets the near target centred at 3. At 4 hits per
		// second over 1 s, that target records 4 or 5 hits of 2 each, while the far one gets none.
		Assert.Equal(2.5f, line.GetPosition(1).x, 1);
		Assert.InRange(near.damages.Count, 4, 5);
		Assert.All(near.damages, d => Assert.Equal(2, d));
		Assert.Empty(far.damages);
		// With the near target gone, the beam reaches x 5.5 at the far target, which now records
		// the BURN type.
		Object.Destroy(near.gameObject);
		World.Run(0.2f);
		Assert.Equal(5.5f, line.GetPosition(1).x, 1);
		Assert.Equal((int)Damages.BURN, far.types[0]);

		// an uncutted beam passes through what it hits and keeps its whole length
		laser.uncutted = true;
		World.Run(0.2f);
		Assert.Equal(10f, line.GetPosition(1).x, 1);

		// a slow beam grows, then after its seconds its origin runs to its end and it goes
		World.Start();
		Host.Build(() =>
		{
			laser = new GameObject("Slow").AddComponent<Laser>();
			laser.distance = 10f;
			laser.laser = new Material();
			laser.framerate = 10f;
			laser.slowMovement = true;
			laser.slowVelocity = 4f;
			laser.secondsToStop = 1f;
		});
		// Growing at 4 units per second, the slow beam's end is near x 4 after 1 s. By 2.5 s it
		// has stopped, run its origin to its end and destroyed itself.
		World.Run(1f);
		Assert.InRange(laser.GetComponent<LineRenderer>().GetPosition(1).x, 3.5f, 4.5f);
		World.Run(1.5f);
		Assert.True(laser == null);
	}

	[Fact]
	public void AnExplosionHitsEachTargetOnceInnerWithoutKnockbackOuterWithIt()
	{
		World.Start();
		Explosion ex = null;
		Target close = null, away = null;
		Host.Build(() =>
		{
			// The close target at x 0.5 lies inside the 2 by 2 inner box. The one at 2.5 lies only
			// inside the 6 by 6 outer box.
			close = Target.Make("Enemy", new Vector3(0.5f, 0f, 0f), 0.5f);
			away = Target.Make("Enemy", new Vector3(2.5f, 0f, 0f), 0.5f);
			GameObject go = new GameObject("Explosion");
			ex = go.AddComponent<Explosion>();
			ex.outwards = go.AddComponent<BoxCollider2D>();
			ex.outwards.size = new Vector2(6f, 6f);
			ex.outwards.isTrigger = true;
			GameObject inner = new GameObject("Inner");
			inner.transform.SetParent(go.transform, false);
			ex.inner = inner.AddComponent<BoxCollider2D>();
			ex.inner.size = new Vector2(2f, 2f);
			ex.inner.isTrigger = true;
			ex.enemies = LayerMask.GetMask("Enemy");
			ex.damage = 5;
			ex.knockback = new Vector2(3f, 4f);
			ex.setPlayerId(0);
		});
		World.Run(0.5f);
		// Each target takes 5 exactly once. The inner hit records type -2 and no knockback; the
		// outer one records -3, knockback (3, 4) and shooter id 0.
		Assert.Equal(new[] { 5 }, close.damages.ToArray());
		Assert.Equal(new[] { 5 }, away.damages.ToArray());
		Assert.Contains(-2, close.types);
		Assert.Empty(close.knockbacks);
		Assert.Equal(new[] { -3 }, away.types.ToArray());
		Assert.Equal(new Vector2(3f, 4f), away.knockbacks[0]);
		Assert.Equal(0, away.ids[0]);

		// Turning the explosion off and on again makes it able to hit again, so the outer target's
		// hit count rises to 2.
		ex.gameObject.SetActive(false);
		World.Step();
		ex.gameObject.SetActive(true);
		World.Run(0.2f);
		Assert.Equal(2, away.damages.Count);
	}

	[Fact]
	public void AMeleeAttackHitsOnceThenAgainAtItsRate()
	{
		World.Start();
		Attack attack = null;
		Target enemy = null;
		Host.Build(() =>
		{
			enemy = Target.Make("Enemy", new Vector3(0.5f, 0f, 0f));
			GameObject go = new GameObject("Sword");
			attack = go.AddComponent<Attack>();
			attack.box = go.AddComponent<BoxCollider2D>();
			attack.box.isTrigger = true;
			attack.enemies = LayerMask.GetMask("Enemy");
			attack.damage = 2;
			attack.damageType = (int)Damages.DIRECT;
			attack.playerID = 1;
		});
		// With the default rate the sword hits only once in a full second, recording damage 2 and
		// player id 1.
		World.Run(1f);
		Assert.Equal(new[] { 2 }, enemy.damages.ToArray());
		Assert.Equal(1, enemy.ids[0]);
		// Rate 2 lets it hit again: two more hits in 1.2 s bring the count to 3.
		attack.rate = 2;
		World.Run(1.2f);
		Assert.Equal(3, enemy.damages.Count);
	}
}

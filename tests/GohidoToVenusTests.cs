using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Gohido, Gosesh, Gosniguh, Grahsider, Kohtni, ProhSyveren, ShieldSyveren, TankEnemy and
/// Venus.
public class GohidoToVenusTests
{
	static GameManager gm { get { return GameManager.gManager; } }

	[Fact]
	public void AGohidoPicksAPointBesideThePlayerShootsCoolsDownFlipsAndFalls()
	{
		Foes.Stage(0f);
		Gohido g = Foes.Make<Gohido>(6f, e =>
		{
			e.box = e.gameObject.AddComponent<PolygonCollider2D>();
			e.rigid.isKinematic = true;
			e.detectRange = 10f;
			e.distanceFromGround = new Vector2(3f, 3f);
			e.distanceFromSides = new Vector2(2f, 2f);
			e.velocity = 2f;
			e.cooldown = new Vector2(0.3f, 0.3f);
			e.Grounds = LayerMask.GetMask("Ground");
			e.shooter = e.transform;
			e.projectiles = new[] { new EnemProj { id = Scenes.EnemyBullet, velocity = 4f, angle = -45f } };
			// Only the polygon collider is left enabled as the Gohido's box.
			e.GetComponent<BoxCollider2D>().enabled = false;
		}, 4f);
		World.Saved().savedPoint = new Vector2(0f, 0.8f);
		World.Run(0.2f);
		Assert.Contains(Foes.Now(g), new[] { "MoveToPoint", "startShooting", "Shooting" });
		for (int i = 0; i < 200 && Foes.Now(g) != "Shooting"; i++) World.Step();
		// It settles distanceFromSides 2 to one side of savedPoint x 0 and distanceFromGround 3
		// above y 0.8, i.e. |x| ≈ 2 and y ≈ 3.8.
		Assert.InRange(Mathf.Abs(g.transform.position.x), 1.8f, 2.2f);
		Assert.InRange(g.transform.position.y, 3.7f, 3.9f);
		// Action 2 means shooting; death sets -2, and -3 follows after the fall.
		Assert.Equal(2, g.anim.GetInteger("Action"));
		g.SendMessage("FireProjectile", 0);
		Assert.Equal(1, Foes.Shots(Scenes.EnemyBullet));
		// It flips exactly when it sits left of the player.
		Assert.Equal(g.transform.position.x < 0f, g.flipped);

		g.Damage(10);
		Assert.True(g.dead);
		// On death the body stops being kinematic so it can fall.
		Assert.False(g.rigid.isKinematic);
		Assert.Equal(-2, g.anim.GetInteger("Action"));
		World.Run(1.5f);
		Assert.Equal(-3, g.anim.GetInteger("Action"));
		g.SendMessage("DestroyItself");
		World.Step();
		Assert.True(g == null);
	}

	[Fact]
	public void ABomberFliesOverThePlayerDropsAThrowableAndLeaves()
	{
		Foes.Stage(2f);
		Host.Build(() =>
		{
			GameObject bomb = Host.Prefab(new GameObject("Bomb"));
			bomb.AddComponent<Rigidbody2D>();
			bomb.AddComponent<BoxCollider2D>().isTrigger = true;
			Throwable t = bomb.AddComponent<Throwable>();
			t.anim = bomb.AddComponent<Animator>();
			t.enemies = LayerMask.GetMask("Player");
			BulletsDatabase db = ScriptableObject.CreateInstance<BulletsDatabase>();
			// The bomb pool has two instances, and projectileId 0 below picks this entry.
			db.bulletsList = new[] { new BulletsDatabase.BulletList { bullet = bomb, numberOfInstances = 2 } };
			// The manager's database field is private, so it is set by name.
			Scenes.Set(new GameObject("Bombs").AddComponent<BulletManager>(), "database", db);
		});
		Gosesh bomber = Foes.Make<Gosesh>(-6f, e =>
		{
			e.rigid.isKinematic = true;
			e.bombHeight = 3f;
			e.velocity = 6f;
			e.attackDelay = 0.5f;
			e.projectileId = 0;
		}, 4f);
		Gosesh liner = Foes.Make<Gosesh>(-6f, e => { e.rigid.isKinematic = true; e.type = Gosesh.GoseshType.LINER; }, 2f);
		for (int i = 0; i < 120 && Foes.Now(bomber) != "bombing"; i++) World.Step();
		// It bombs from bombHeight 3 over y 0.8 at the player's x 2, so (2, 3.8) within 0.06.
		Assert.True(Vector3.Distance(new Vector3(2f, 3.8f, 0f), bomber.transform.position) < 0.06f);
		Assert.Equal(1, bomber.anim.GetInteger("State"));
		bomber.SendMessage("ReleaseBomb");
		GameObject bomb = BulletManager.bManager.bullets[0].instances.Find(b => b.activeSelf);
		World.Run(0.3f);
		Assert.True(bomb.GetComponent<Rigidbody2D>().velocity.y < -3f);
		// The bomb drops straight down and keeps x 2.
		Assert.Equal(2f, bomb.transform.position.x, 2);
		World.Run(1.5f);
		Assert.True(bomber == null);
		// The LINER never leaves its spot or its decider state in this time.
		Assert.Equal(new Vector3(-6f, 2f, 0f), liner.transform.position);
		Assert.Equal("decider", Foes.Now(liner));
	}

	[Fact]
	public void AGosniguhWalksTheWayItsFlipMultiplierSays()
	{
		Foes.Stage(20f);
		Gosniguh a = Foes.Make<Gosniguh>(0f, e => e.speed = 2f), b = Foes.Make<Gosniguh>(10f, e => { e.speed = 2f; e.flipMultiplier = -1; });
		World.Run(1f);
		// Speed 2 for one second moves each walker 2 units: with flipMultiplier 1 it goes left to
		// about -2, and with -1 it goes right to about 12.
		Assert.InRange(a.transform.position.x, -2.3f, -1.7f);
		Assert.InRange(b.transform.position.x, 11.7f, 12.3f);
		gm.paused = true;
		float x = a.transform.position.x;
		// Once paused, zeroing the velocity must keep it zero, so it stays put.
		a.rigid.velocity = Vector2.zero;
		World.Run(0.5f);
		Assert.Equal(x, a.transform.position.x, 3);
	}

	[Fact]
	public void AGrahsiderWalksWaitsAndActsThenItsEventsResumeIt()
	{
		Foes.Stage(-3f);
		Grahsider g = null;
		GrahSider_events events = null;
		Host.Build(() =>
		{
			GameObject root = new GameObject("GrahsiderRoot");
			root.transform.position = new Vector3(12f, 1f, 0f);
			root.layer = LayerMask.NameToLayer("Enemy");
			Rigidbody2D rb = root.AddComponent<Rigidbody2D>();
			BoxCollider2D box = root.AddComponent<BoxCollider2D>();
			box.size = new Vector2(2f, 2f);
			GameObject body = new GameObject("Body");
			body.transform.SetParent(root.transform, false);
			g = body.AddComponent<Grahsider>();
			g.rigid = rb;
			g.parentBox = box;
			GameObject sprite = new GameObject("Sprite");
			sprite.transform.SetParent(body.transform, false);
			g.anim = sprite.AddComponent<Animator>();
			g.groundLayer = LayerMask.GetMask("Ground");
			g.shooter = new GameObject("Shooter");
			g.shooter.transform.SetParent(body.transform, false);
			// The muzzle sits one unit to the left of the body.
			g.shooter.transform.localPosition = new Vector3(-1f, 0f, 0f);
			g.velocity = 3f;
			g.jumpVelocity = new Vector2(2f, 5f);
			g.walkTime = 0.5f;
			g.waitTime = 0.3f;
			events = sprite.AddComponent<GrahSider_events>();
			events.enemy = g;
		});
		World.Step();
		g.Begin();
		World.Run(0.5f);
		Assert.True(g.rigid.velocity.x < 0f, "walks into the view");
		HashSet<string> seen = new HashSet<string>();
		string now = Foes.Now(g, "currentAction");
		for (int i = 0; i < 200 && now != null; i++) { World.Step(); now = Foes.Now(g, "currentAction"); if (now != null) seen.Add(now); }
		// A null currentAction means it is waiting for an animation event; the loop stops there.
		Assert.Null(now);
		Assert.Contains("Walk", seen);
		Assert.Contains("Wait", seen);
		Assert.True(Foes.State(g, "Shoot") || Foes.State(g, "Jump") || Foes.State(g, "Turn"));

		events.SendMessage("ToWalk");
		// ToWalk first sets Wait; endTurn later moves it on to Walk.
		Assert.Equal("Wait", Foes.Now(g, "currentAction"));
		g.anim.Play("BeginTurn");
		Vector3 muzzle = g.shooter.transform.position;
		events.SendMessage("Flip");
		Assert.True(g.flipped);
		// Flipping must leave the muzzle's world x where it was.
		Assert.Equal(muzzle.x, g.shooter.transform.position.x, 3);
		g.anim.Play("EndTurn");
		events.SendMessage("endTurn");
		Assert.Equal("Walk", Foes.Now(g, "currentAction"));
		events.SendMessage("Elevate");
		// Elevate sets Descending with an upward velocity; Land follows and clears the action.
		Assert.Equal("Descending", Foes.Now(g, "currentAction"));
		Assert.True(g.rigid.velocity.y > 0f);
		World.Run(1.5f);
		Assert.True(Foes.State(g, "Land"));
		Assert.Null(Foes.Now(g, "currentAction"));
	}

	[Fact]
	public void AKohtniWaitsThenShootsThrowsWalksOrWaitsAndStrafesWhenClose()
	{
		Foes.Stage(30f);
		Kohtni k = Foes.Make<Kohtni>(0f, e =>
		{
			e.shooter = e.gameObject;
			e.proj = new EnemProj { id = Scenes.EnemyBullet, velocity = 4f };
			e.detectionRange = 8f;
			e.granadeRange = 3f;
			e.attackRange = 5f;
			e.moveVelocity = 2f;
			e.strafeVelocity = 1f;
			e.strafeTimeR = new Vector2(0.3f, 0.4f);
		});
		KohtniActions relay = null;
		Host.Build(() => { relay = k.gameObject.AddComponent<KohtniActions>(); relay.enemy = k; });
		World.Run(0.3f);
		Assert.Equal("idling", Foes.Now(k));
		World.Saved().position = new Vector3(-4f, 0.8f, 0f);
		World.Step();
		Assert.True(Foes.State(k, "StartEngage"));
		HashSet<string> picks = new HashSet<string>();
		for (int i = 0; i < 600 && !(picks.Contains("Shoot") && picks.Count >= 3); i++)
		{
			World.Step();
			string now = Foes.Now(k);
			// A null action is waiting on animation events, so the test sends fireBullet and
			// toChoose itself.
			if (now == null)
			{
				picks.Add(Foes.State(k, "Shoot") ? "Shoot" : "Granade");
				relay.SendMessage("fireBullet");
				relay.SendMessage("toChoose");
			}
			else if (now == "Moving" || now == "Wait" || now == "Strafing") picks.Add(now);
		}
		Assert.Contains("Shoot", picks);
		Assert.True(Foes.Shots(Scenes.EnemyBullet) > 0);

		// At 20 units the player is beyond detectionRange 8. Once it moves, the player is set 4
		// away, inside attackRange 5 but outside granadeRange 3, which should lead to strafing.
		World.Saved().position = new Vector3(k.transform.position.x - 20f, 0.8f, 0f);
		bool strafed = false;
		for (int i = 0; i < 400 && !strafed; i++)
		{
			World.Step();
			if (Foes.Now(k) == null) relay.SendMessage("toChoose");
			if (Foes.Now(k) == "Moving") World.Saved().position = new Vector3(k.transform.position.x - 4f, 0.8f, 0f);
			strafed = Foes.Now(k) == "Strafing";
		}
		Assert.True(strafed);
		k.Damage(10);
		Assert.True(Foes.State(k, "Die"));
	}

	[Fact]
	public void TheGrenadeFloatsUpThenHeadsForThePlayer()
	{
		Foes.Stage(4f);
		KohtniGranade g = null;
		Host.Build(() =>
		{
			GameObject go = new GameObject("Granade");
			go.transform.position = new Vector3(0f, 2f, 0f);
			Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
			rb.gravityScale = 0f;
			g = go.AddComponent<KohtniGranade>();
			Scenes.Set(g, "rigid", rb);
			g.upVelocity = 2f;
			g.floatTime = 0.5f;
			g.followVelocity = 3f;
		});
		World.Run(0.4f);
		Assert.Equal(0f, g.transform.position.x, 3);
		// Rising at upVelocity 2 for 0.4 s lifts it about 0.8, from y 2 to 2.8, with no sideways
		// drift.
		Assert.True(g.transform.position.y > 2.5f);
		World.Run(0.5f);
		Rigidbody2D body = g.GetComponent<Rigidbody2D>();
		Assert.True(body.velocity.x > 0f && body.velocity.y < 0f);
		// After floatTime it heads right and down towards the player at followVelocity 3.
		Assert.Equal(3f, body.velocity.magnitude, 2);
	}

	[Fact]
	public void AProhSyverenClimbsOutComesBackTwoChunksAheadAndTracksThePlayer()
	{
		World.Start(Scenes.Level);
		World.Saved().position = new Vector3(0f, 0.8f, 0f);
		ProhSyveren p = Foes.Make<ProhSyveren>(2f, e =>
		{
			GameObject aim = new GameObject("Aim");
			aim.AddComponent<Animator>();
			// These fields are private, so they are set by name.
			Scenes.Set(e, "aim", aim);
			GameObject ui = new GameObject("UI");
			Scenes.Set(e, "UI", ui);
			Scenes.Set(e, "UIBox", ui.AddComponent<BoxCollider2D>());
			Scenes.Set(e, "UIAnim", ui.AddComponent<Animator>());
			e.escapeVelocity = 8f;
			e.aimVelocity = 6f;
			e.shootDelay = 0.3f;
			e.totalTimeWait = 0.3f;
			e.startEscape = e.startTracking = e.aimLock = AudioClip.Create("beep", 0.2f);
			e.chunkId = 0;
		}, 3f);
		World.Run(0.2f);
		Assert.True(Foes.State(p, "Escape"));
		p.SendMessage("StartEscape");
		p.SendMessage("playEscape");
		World.Run(1.5f);
		// Chunk index 2 is two chunks past chunkId 0, and it comes back out at one of that chunk's
		// spawn points.
		Chunk third = gm.levelGenerator.chunks[2].gameObject.GetComponent<Chunk>();
		Assert.Contains(third.spawnPoints, sp => Mathf.Abs(sp.transform.position.x - p.transform.position.x) < 0.01f);
		p.transform.position = new Vector3(gm.camara.transform.position.x + 3f, 2f, 0f);
		GameObject aimer = (GameObject)typeof(ProhSyveren).GetField("aim", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(p);
		for (int i = 0; i < 200 && Foes.Now(p) != "aimingWait"; i++) World.Step();
		Assert.True(aimer.activeSelf);
		// The aim sits within half a unit of the player.
		Assert.True(Vector2.Distance(aimer.transform.position, GameObject.Find("Player1").transform.position) < 0.5f);
		Assert.True(p.transform.Find("UI") == null);
		World.Run(0.4f);
		Assert.True(Foes.State(p, "Shoot"));
		p.Damage(100);
		World.Step();
		// Killing it also destroys the aim object.
		Assert.True(aimer == null);
	}

	[Fact]
	public void AShieldSyverenAdvancesBehindItsShieldAndLeavesASoldierWhenItDies()
	{
		Foes.Stage(-10f);
		ShieldSyveren s = Foes.Make<ShieldSyveren>(0f, e =>
		{
			e.detectionRange = 12f;
			e.engageRange = 4f;
			e.moveVelocity = 2f;
			e.flipTime = 0.2f;
			// drawn facing left: flipMultiplier points where it faces
			e.flipMultiplier = -1;
			Shield shield = new GameObject("Shield").AddComponent<Shield>();
			shield.transform.SetParent(e.transform, false);
			shield.life = 50;
			e.shield = shield;
			e.prefabs = new[] { Scenes.FootEnemyPrefab() };
			e.spawnPoints = new[] { e.transform };
		});
		World.Run(0.5f);
		Assert.True(s.rigid.velocity.x < 0f, "advances on the player");
		s.AttackPos(new Vector3(-5f, 0f, 0f));
		s.Damage(2);
		s.AttackPos(new Vector3(-5f, 0f, 0f));
		Assert.Equal(3, s.life);
		s.Damage(2);
		s.AttackPos(new Vector3(5f, 0f, 0f));
		Assert.Equal(1, s.life);
		s.Damage(5);
		World.Step();
		Assert.True(s == null || s.dead);
		World.Step();
		Assert.True(s == null);
		// Its death leaves a dead FootEnemy from its prefabs.
		Assert.Contains(Object.FindObjectsOfType<FootEnemy>(), f => f.dead);
	}

	[Fact]
	public void ATankWakesTurnsThroughItsFlipDrivesIntoRangeShootsAndFades()
	{
		Foes.Stage(30f);
		TankEnemy tank = Foes.Make<TankEnemy>(0f, t =>
		{
			t.detectionDistance = 8f;
			t.projectilsId = new[] { Scenes.EnemyBullet };
			t.projectileVelocity = 4f;
			t.velocityX = 2f;
			t.shooter = t.transform;
			t.shootTime = 0.5f;
			t.shootDistance = 4f;
			t.sounds = new AudioClip[5];
			for (int i = 0; i < 5; i++) t.sounds[i] = AudioClip.Create("tank" + i, 1f);
		});
		World.Step();
		// The fifth clip is the hover loop, at full volume while the tank is near the camera.
		AudioSource hover = System.Array.Find(AudioManager.aManager.GetComponentsInChildren<AudioSource>(), a => a.isPlaying && a.clip.name == "tank4");
		Assert.NotNull(hover);
		Assert.Equal(1f, hover.volume, 2);
		World.Run(0.5f);
		Assert.Equal(0f, tank.rigid.velocity.x);

		// The player is 7 units to the right, inside detectionDistance 8, so the tank turns first.
		World.Saved().position = new Vector3(7f, 0.8f, 0f);
		World.Run(0.1f);
		Assert.True(Foes.State(tank, "Flip"));
		tank.SendMessage("Flip");
		Assert.True(tank.flipped);
		World.Step();
		Assert.True(tank.rigid.velocity.x > 0f);
		tank.SendMessage("CameraEnter", false);
		World.Run(2f);
		// It stops once it is within shootDistance 4 and starts shooting.
		Assert.Equal(0f, tank.rigid.velocity.x);
		Assert.True(tank.anim.GetBool("Shooting"));
		tank.SendMessage("FireProjectile", 0);
		Assert.Equal(1, Foes.Shots(Scenes.EnemyBullet));
		tank.SendMessage("endShooting");
		Assert.False(tank.anim.GetBool("Shooting"));

		gm.camara.transform.position = new Vector3(-20f, 0f, -10f);
		World.Step();
		// With the camera 20 units away, the hover volume drops below half.
		Assert.True(hover.volume < 0.5f);
		tank.Damage(100);
		Assert.False(hover.isPlaying);
		World.Run(4f);
		Assert.True(tank == null);
	}

	[Fact]
	public void AVenusWalksStrafesOrJumpsThenAttacksAndFalls()
	{
		Foes.Stage(30f);
		Venus v = Foes.Make<Venus>(0f, e =>
		{
			e.detectRange = 8f;
			e.attackRange = 2f;
			e.velocity = 3f;
			e.strafeVelocity = 2f;
			e.jumpVelocity = new Vector2(2f, 5f);
			e.fixedWait = 0.3f;
			e.raycastDistance = 0.1f;
			e.groundLayer = LayerMask.GetMask("Ground");
		});
		World.Run(0.5f);
		Assert.Equal("Idle", Foes.Now(v, "currentAction"));
		World.Saved().position = new Vector3(-6f, 0.8f, 0f);
		HashSet<string> seen = new HashSet<string>();
		bool attacked = false;
		for (int i = 0; i < 600 && !(attacked && seen.Contains("fall")); i++)
		{
			World.Step();
			string now = Foes.Now(v, "currentAction");
			seen.Add(now);
			// Wait follows an attack. The test ends that attack and moves the player 6 units off
			// so it has to close in again.
			if (now == "wait")
			{
				attacked = true;
				Assert.True(Foes.State(v, "Attack"));
				v.SendMessage("endAttack");
				World.Saved().position = new Vector3(v.transform.position.x - 6f, 0.8f, 0f);
			}
		}
		Assert.True(attacked);
		Assert.Contains("walk", seen);
		Assert.Contains("fall", seen);
		// a jump heads for the player, here on the left
		v.SendMessage("jump");
		Assert.True(v.rigid.velocity.x < 0f);
		v.Damage(10);
		// Taking damage sets its action to wait.
		Assert.Equal("wait", Foes.Now(v, "currentAction"));
		v.SendMessage("destroySelf");
		World.Step();
		Assert.True(v == null);
	}
}

/*
 * Drives the CapSyveren, Derkha, Gatlah, GoSmekyah and Gogouhnja enemies through their states. The
 * tests move the saved player position, step the world, and send by hand the animation-event
 * messages that the enemy clips or relay components would deliver. Foes.Stage and Foes.Make set up
 * the scene and the enemy. Foes.Now reads the enemy's current state name and Foes.State checks its
 * animator state, so each test alternates placing the player and checking those two. Relay objects
 * of the matching Actions type are built beside an enemy to forward those events.
 */
using UnityEngine;
using Xunit;

/// CapSyveren, Derkha, Gatlah, GoSmekyah and Gogouhnja.
public class CapSyverenToGogouhnjaTests
{
	/// <summary>
	/// Shorthand for the shared GameManager instance.
	/// </summary>
	static GameManager gm { get { return GameManager.gManager; } }

	[Fact]
	public void ACaptainIdlesUntilNearThenAttacksOrdersWalksAndStrafes()
	{
		Foes.Stage(30f);
		CapSyveren cap = Foes.Make<CapSyveren>(0f, c =>
		{
			// The ranges are nested: detection 8, attack 5, close 2, so the player's distance
			// alone picks the branch.
			c.detectionRange = 8f;
			c.attackRange = 5f;
			c.closeRange = 2f;
			c.moveVelocity = 2f;
			c.strafeVelocity = 1f;
			c.strafeTimeR = new Vector2(0.5f, 0.6f);
			c.shoutDistance = 4f;
		});
		CapSyverenActions relay = null;
		Target mate = null;
		Host.Build(() =>
		{
			relay = new GameObject("Relay").AddComponent<CapSyverenActions>();
			relay.enemy = cap;
			// An Enemy-tagged target 3 units away, inside shoutDistance 4, so the captain's order
			// should reach it.
			mate = Target.Make("Enemy", new Vector3(3f, 0.8f, 0f));
		});
		World.Run(0.3f);
		Assert.Equal("idling", Foes.Now(cap));
		// Moving the player to x -1 brings him inside detection range; one step sets Action 1 and
		// activates the mate once.
		World.Saved().position = new Vector3(-1f, 0.8f, 0f);
		World.Step();
		Assert.Equal(1, cap.anim.GetInteger("Action"));
		Assert.Equal(1, mate.activated);
		World.Run(0.1f);
		Assert.Equal("Attacking", Foes.Now(cap));
		Assert.Equal(4, cap.anim.GetInteger("Action"));
		// toStrafe stands in for the clip event and switches the Action to 2 and the state to
		// Strafing.
		relay.toStrafe();
		Assert.Equal(2, cap.anim.GetInteger("Action"));
		Assert.Equal("Strafing", Foes.Now(cap));

		// The player is now 4 units away, inside attackRange but outside closeRange. Strafe times
		// are random between 0.5 and 0.6 s, so several states are accepted after 1.1 s.
		World.Saved().position = new Vector3(cap.transform.position.x - 4f, 0.8f, 0f);
		World.Run(1f);
		World.Run(0.1f);
		Assert.Contains(Foes.Now(cap), new[] { "attackOrder", "StartStrafe", "Strafing", "chooseAction" });

		// The player is now well beyond attackRange; the loop waits up to 200 steps for the
		// captain to start Moving.
		World.Saved().position = new Vector3(cap.transform.position.x - 20f, 0.8f, 0f);
		bool walked = false;
		for (int i = 0; i < 200 && !walked; i++) { World.Step(); walked = Foes.Now(cap) == "Moving"; }
		Assert.True(walked);
		World.Step();
		Assert.True(cap.rigid.velocity.x < 0f, "walks toward the player");

		// Ten damage kills the captain outright, and it is destroyed within 4 s.
		cap.Damage(10);
		Assert.True(cap.dead);
		Assert.True(Foes.State(cap, "Die"));
		World.Run(4f);
		Assert.True(cap == null);
	}

	[Fact]
	public void ADerkhaKeepsInViewBacksAwayAndCallsSupportAfterItsWait()
	{
		Foes.Stage(30f);
		// The database is set by field name through Scenes.Set.
		EnemiesDatabase db = Scenes.Enemies();
		Derkha derkha = Foes.Make<Derkha>(3f, d =>
		{
			Scenes.Set(d, "database", db);
			d.detectionRange = 40f;
			d.scareRange = 3f;
			d.walkVelocity = 2f;
			d.totalDelayTime = 0.2f;
			d.totalTimeWait = 1f;
			d.probMissile = 1f;
			d.probSoldier = 0f;
			d.enemProj = new EnemProj { id = Scenes.EnemyBullet, velocity = 3f };
			d.verticalDistance = 4f;
			d.syveren = Scenes.FootEnemyPrefab();
			d.objects = new GameObject[0];
		});
		World.Step();
		Assert.Equal("Walk", Foes.Now(derkha));
		// The player 1 unit away is inside scareRange 3, so the Derkha walks away from him
		// (positive x).
		World.Saved().position = new Vector3(2f, 0.8f, 0f);
		World.Run(0.5f);
		Rigidbody2D rb = derkha.GetComponent<Rigidbody2D>();
		Assert.True(rb.velocity.x > 0f, "backs away from the player");

		World.Saved().position = new Vector3(-5f, 0.8f, 0f);
		// Placed 25 units from the player, it walks back toward him (negative x).
		derkha.transform.position = new Vector3(20f, 0.8f, 0f);
		World.Run(0.4f);
		Assert.True(rb.velocity.x < 0f, "comes back into view");
		derkha.transform.position = new Vector3(3f, 0.8f, 0f);
		// Back at x 3, 1.2 s runs past totalTimeWait 1, so it enters Calling and plays AirSupport.
		World.Run(1.2f);
		Assert.Equal("Calling", Foes.Now(derkha));
		Assert.True(Foes.State(derkha, "AirSupport"));
		// The call's clip events are sent by hand: two missiles, then two foot soldiers, then back
		// to Walk.
		derkha.SendMessage("spawnMissiles");
		Assert.Equal(2, Foes.Shots(Scenes.EnemyBullet));
		derkha.SendMessage("spawnGokhans");
		Assert.Equal(2, Object.FindObjectsOfType<FootEnemy>().Length);
		derkha.SendMessage("toWalk");
		Assert.Equal("Walk", Foes.Now(derkha));

		// On death it is destroyed by the next step and leaves at least one dead soldier behind.
		derkha.Damage(10);
		World.Step();
		Assert.True(derkha == null);
		Assert.Contains(Object.FindObjectsOfType<FootEnemy>(), f => f.dead);
	}

	[Fact]
	public void AGatlahAimsByPoseAndFiresOnlyWhileRendered()
	{
		Foes.Stage(-3f);
		Gatlah gun = Foes.Make<Gatlah>(2f, g =>
		{
			Scenes.Set(g, "shooter", g.gameObject);
			Scenes.Set(g, "bulletId", Scenes.EnemyBullet);
			Scenes.Set(g, "waitTime", 0.5f);
			g.bulletVel = 4f;
			g.GetComponent<Rigidbody2D>().isKinematic = true;
		}, 4f);
		Animator anim = gun.GetComponent<Animator>();
		World.Run(0.2f);
		// Pos encodes the aim pose. It reads 1 at start, 0 with the player level at x 2, and 2
		// with the player high at (-8, 3.5), where the gun stays unflipped.
		Assert.Equal(1, anim.GetInteger("Pos"));
		World.Saved().position = new Vector3(2f, 0.8f, 0f);
		World.Step();
		Assert.Equal(0, anim.GetInteger("Pos"));
		World.Saved().position = new Vector3(-8f, 3.5f, 0f);
		World.Step();
		Assert.Equal(2, anim.GetInteger("Pos"));
		Assert.False(gun.flipped);
		// 0.6 s runs past the 0.5 s waitTime, so it enters Shoot; the Shoot event fires one bullet
		// and endShoot closes the shot.
		World.Run(0.6f);
		Assert.True(Foes.State(gun, "Shoot"));
		gun.SendMessage("Shoot");
		Assert.Equal(1, Foes.Shots(Scenes.EnemyBullet));
		gun.SendMessage("endShoot");

		// Moved to x 50 and forced to Idle, the gun stays Idle for 2 s, so it does not fire off
		// screen.
		gun.transform.position = new Vector3(50f, 4f, 0f);
		World.Step();
		anim.Play("Idle");
		World.Run(2f);
		Assert.True(Foes.State(gun, "Idle"));
	}

	[Fact]
	public void AGatlahShotDeadStopsFiringAndItsDeathLeavesTheSoldier()
	{
		Foes.Stage(-3f);
		Gatlah gun = Foes.Make<Gatlah>(2f, g =>
		{
			Scenes.Set(g, "shooter", g.gameObject);
			Scenes.Set(g, "syveren", Scenes.FootEnemyPrefab());
			Scenes.Set(g, "waitTime", 0.5f);
			g.GetComponent<Rigidbody2D>().isKinematic = true;
		}, 4f);
		World.Run(0.2f);
		// After death the Die clip's events are sent by hand. instantiateSyveren leaves a dead
		// soldier and destroyItself removes the gun on the next step.
		gun.Damage(10);
		World.Run(4f);
		Assert.True(Foes.State(gun, "Die"));
		gun.SendMessage("instantiateSyveren");
		gun.SendMessage("destroyItself");
		World.Step();
		Assert.True(gun == null);
		Assert.Contains(Object.FindObjectsOfType<FootEnemy>(), f => f.dead);
	}

	[Fact]
	public void AGoSmekyahLandsWaitsWalksTurnsAndAttacksThroughItsEvents()
	{
		Foes.Stage(-6f);
		GoSmekyah go = Foes.Make<GoSmekyah>(0f, g =>
		{
			g.groundLayer = LayerMask.GetMask("Ground");
			g.spawner = g.gameObject;
			g.pool = Scenes.Enemies();
			g.detectRange = 10f;
			g.attackRange = 3f;
			g.projectile = new EnemProj { id = Scenes.EnemyBullet, velocity = 4f };
			g.velocity = 2f;
			g.dashVelocity = 6f;
			g.fixedWaitTime = 0.3f;
			g.explosionSound = new[] { AudioClip.Create("boom", 1f) };
		}, 3f);
		GoSmekyahActions relay = null;
		Host.Build(() =>
		{
			relay = new GameObject("Relay").AddComponent<GoSmekyahActions>();
			relay.goSmekyah = go;
		});
		// After landing it waits and the ProCamera2D shake is running.
		World.Run(1f);
		Assert.Equal("wait", Foes.Now(go));
		Assert.True(gm.camara.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake>().IsShaking);
		// toIdle starts the fixedWaitTime of 0.3 s; after 0.6 s it is moving left with Walk set.
		relay.SendMessage("toIdle");
		World.Run(0.6f);
		Assert.Equal("moving", Foes.Now(go));
		World.Step();
		Assert.True(go.rigid.velocity.x < 0f);
		Assert.True(go.anim.GetBool("Walk"));

		// With the player 5 units behind it, it plays Turn and waits; the Flip and toMove events
		// then turn it and let it continue.
		World.Saved().position = new Vector3(go.transform.position.x + 5f, 0.8f, 0f);
		World.Step();
		Assert.True(Foes.State(go, "Turn"));
		Assert.Equal("wait", Foes.Now(go));
		relay.SendMessage("Flip");
		Assert.True(go.flipped);
		relay.SendMessage("toMove");
		// The player 1 unit ahead is inside attackRange 3, so it either waits or starts a dash.
		World.Saved().position = new Vector3(go.transform.position.x + 1f, 0.8f, 0f);
		World.Step();
		Assert.Contains(Foes.Now(go), new[] { "wait", "startDash" });
		relay.SendMessage("Shoot");
		Assert.Equal(1, Foes.Shots(Scenes.EnemyBullet));

		go.Damage(10);
		Assert.True(go.dead);
		Assert.True(Foes.State(go, "Die"));
		// The soldier left behind has life 0.
		relay.SendMessage("instantiateSyveren");
		Assert.Contains(Object.FindObjectsOfType<FootEnemy>(), f => f.life == 0);
		relay.SendMessage("DestroyItself");
		World.Step();
		Assert.True(go == null);
	}

	[Fact]
	public void AGogouhnjaRunsItsStatesAndEachEndsBackInSelectMove()
	{
		Foes.Stage(-10f);
		Gogouhnja g = Foes.Make<Gogouhnja>(0f, e =>
		{
			e.attackRange = 5f;
			e.backOffRange = 2f;
			e.velocity = 2f;
			e.jumpVelocity = 5f;
			e.backoff = 2f;
		});
		GogouhnjaActions relay = null;
		Host.Build(() =>
		{
			relay = new GameObject("Relay").AddComponent<GogouhnjaActions>();
			relay.gogouhnja = g;
		});
		World.Run(0.2f);
		// It stays in voidFunc until playState picks a move; playState(0) enters Advance with
		// State 1 but no velocity until the Advance event.
		Assert.Equal("voidFunc", Foes.Now(g));
		g.playState(0);
		World.Run(0.1f);
		Assert.Equal("Advance", Foes.Now(g));
		Assert.Equal(1, g.anim.GetInteger("State"));
		Assert.Equal(0f, g.rigid.velocity.x);
		relay.SendMessage("Advance");
		World.Step();
		Assert.True(g.rigid.velocity.x < 0f, "advances on the player");
		relay.SendMessage("Stop");
		World.Step();
		Assert.Equal(0f, g.rigid.velocity.x);
		relay.SendMessage("Advance");
		// Advance must hand over within 300 steps. The assertion treats -10 as the player's x, so
		// it stops within attackRange 5 of it.
		for (int i = 0; i < 300 && Foes.Now(g) == "Advance"; i++) World.Step();
		Assert.NotEqual("Advance", Foes.Now(g));
		Assert.True(g.transform.position.x - -10f <= 5f, "hands back once the player is within attackRange");

		// playState(1) jumps; the Jump event gives upward velocity, and once past the jump states
		// it returns to SelectMove.
		g.playState(1);
		World.Step();
		relay.SendMessage("Jump");
		World.Step();
		Assert.True(g.rigid.velocity.y > 0f);
		string after = null;
		for (int i = 0; i < 120 && after == null; i++)
		{
			World.Step();
			string now = Foes.Now(g);
			if (now != "Jump" && now != "StartJumping" && now != "Landing") after = now;
		}
		Assert.Equal("SelectMove", after);

		// The player 1 unit away is inside backOffRange 2; forcing Land starts the sequence that
		// should lead to Melee or Backstep.
		World.Saved().position = new Vector3(g.transform.position.x - 1f, 0.8f, 0f);
		System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>();
		g.playState(1);
		World.Step();
		g.anim.Play("Land");
		string last = null;
		for (int i = 0; i < 300; i++)
		{
			World.Step();
			string now = Foes.Now(g);
			seen.Add(now);
			// the jumping clips' event, once a jump
			if ((now == "JumpMelee" || now == "Jump") && now != last) relay.SendMessage("Jump");
			last = now;
		}
		Assert.Contains("SelectMove", seen);
		Assert.True(seen.Contains("Melee") || seen.Contains("Backstep"));
	}
}

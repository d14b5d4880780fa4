/*
 * Covers two enemies, each built with a relay child of its Actions type that forwards messages and
 * damage. The FlyingEnemy closes on the player, hovers, fires from inside the camera view and
 * cools down. The Banzah brute buffs, backs off, then picks its attack by distance. Both tests
 * drive the enemies by stepping time, moving the player, and calling the clip events directly.
 */
using UnityEngine;
using Xunit;

/// FlyingEnemy and Banzah.
public class FlyingEnemyAndBanzahTests
{
	/// <summary>
	/// Shorthand for the shared GameManager instance.
	/// </summary>
	static GameManager gm { get { return GameManager.gManager; } }

	[Fact]
	public void AFlyerLocksOnHoversAboveWithinTheScreenShootsAndCoolsDown()
	{
		Foes.Stage(0f);
		FlyingEnemy flyer = Foes.Make<FlyingEnemy>(5f, f =>
		{
			f.rigid.gravityScale = 0f;
			f.sprite.sprite = new Sprite();
			f.shooter = f.gameObject;
			f.proyectil = new[] { new EnemProj { id = Scenes.EnemyBullet, velocity = 5f, angle = -90f } };
			f.syveren = Scenes.FootEnemyPrefab();
			f.helmet = Foes.Debris("Helmet");
			f.jetpack = Foes.Debris("Jetpack");
			f.detectionRange = 8f;
			f.verticalDistance = 3f;
			f.timeWait = 0.5f;
			f.velocityX = 4f;
			f.velocityY = 4f;
			f.shootWaitTime = 1f;
			f.shootCooldown = 1f;
			f.life = 2;
			GameObject relay = new GameObject("Relay");
			relay.transform.SetParent(f.transform, false);
			relay.AddComponent<FlyingEnemyActions>().enemy = f;
		}, 1f);
		World.Run(1.2f);
		// After 1.2 s it is still moving to the player and hovers in a band around y 3.8.
		Assert.Equal("moveToPlayer", Foes.Now(flyer));
		Assert.InRange(flyer.transform.position.y, 3.3f, 4.3f);

		// CameraEnter marks it on camera, which lets it shoot from inside the screen rect without
		// moving during the shot.
		flyer.GetComponentInChildren<FlyingEnemyActions>().SendMessage("CameraEnter", false);
		Assert.True(flyer.onCamera);
		World.Run(1.2f);
		Assert.True(Foes.State(flyer, "Shoot"));
		Assert.True(gm.camara.screenRect.Contains(flyer.transform.position));
		string held = Foes.Now(flyer);
		Vector3 at = flyer.transform.position;
		World.Run(0.5f);
		Assert.Equal(at, flyer.transform.position);
		// Firing slot 0 releases one bullet, and endShoot moves it into coolDown, which ends after
		// shootCooldown.
		flyer.FireProjectile(0);
		Assert.Equal(1, Foes.Shots(Scenes.EnemyBullet));
		flyer.endShoot();
		Assert.Equal("coolDown", Foes.Now(flyer));
		World.Run(1.2f);
		Assert.Contains(Foes.Now(flyer), new[] { "waiting", "moveToPlayer" });

		// Five damage beats life 2. After 1.2 s the flyer is gone, leaving a dead soldier and two
		// disposable objects.
		flyer.GetComponentInChildren<FlyingEnemyActions>().SendMessage("Damage", 5);
		Assert.True(flyer.dead);
		World.Run(1.2f);
		Assert.True(flyer == null);
		FootEnemy fallen = Object.FindObjectOfType<FootEnemy>();
		Assert.NotNull(fallen);
		Assert.True(fallen.dead);
		Assert.Equal(2, Object.FindObjectsOfType<DisposableObject>().Length);
	}

	/// <summary>
	/// Nested ranges of detection 6, attack 4 and back-step 1.5 decide which move the brute picks.
	/// </summary>
	static Banzah Brute(float x)
	{
		return Foes.Make<Banzah>(x, b =>
		{
			b.detectionRange = 6f;
			b.attackRange = 4f;
			b.backStepRange = 1.5f;
			b.backStepVelocity = new Vector2(3f, 3f);
			b.jumpForwardVelocity = new Vector2(3f, 5f);
			b.moveVelocity = 2f;
			b.strafeVelocity = 1f;
			b.strafeTimeLow = 0.5f;
			b.strafeTimeHigh = 0.6f;
			b.ground = LayerMask.GetMask("Ground");
			b.shooter = b.transform;
			b.projectile = new EnemProj { id = Scenes.EnemyBullet, velocity = 5f };
			b.dieSounds = new[] { AudioClip.Create("die", 1f) };
			b.life = 3;
			// drawn facing left: flipMultiplier points where it faces
			b.flipMultiplier = -1;
			GameObject relay = new GameObject("Relay");
			relay.transform.SetParent(b.transform, false);
			relay.AddComponent<BanzahActions>().enemy = b;
		});
	}

	[Fact]
	public void ABruteBuffsFirstThenBacksOffThenPicksByDistance()
	{
		Foes.Stage(20f);
		Banzah brute = Brute(0f);
		BanzahActions relay = null;
		World.Run(0.3f);
		relay = brute.ba;
		Assert.Equal("Idle", Foes.Now(brute));
		// The player 5 units away, inside detectionRange 6, makes it Aware and plays StartEngage.
		World.Saved().position = new Vector3(-5f, 0.8f, 0f);
		World.Step();
		Assert.Equal("Aware", Foes.Now(brute));
		Assert.True(Foes.State(brute, "StartEngage"));

		// The first engage plays Buff, sets forcedAction to 1 and leaves no state; the second
		// engage starts a back step away from the player.
		relay.toEngage();
		World.Run(0.1f);
		Assert.True(Foes.State(brute, "Buff"));
		Assert.Equal(1, gm.forcedAction);
		Assert.Null(Foes.Now(brute));
		relay.toEngage();
		Assert.Equal("StartBackStepping", Foes.Now(brute));
		World.Step();
		Assert.True(brute.GetComponent<Rigidbody2D>().velocity.x > 0f, "steps back, away from the player");
		World.Run(1.5f);
		Assert.Contains(Foes.Now(brute), new[] { "Strafe", "startEngaging", "StartMoving", "Moving", "StartFrontJump", "FrontJumping" });

		// With the player 3 units away, inside attackRange 4, two engages lead to a melee or a
		// plunge.
		World.Saved().position = new Vector3(brute.transform.position.x - 3f, 0.8f, 0f);
		relay.toEngage();
		relay.toEngage();
		World.Run(0.1f);
		Assert.True(Foes.Now(brute) == null || Foes.Now(brute) == "StartMeleeAttack");
		Assert.True(Foes.State(brute, "Melee") || Foes.State(brute, "Plunge"));

		relay.FireProjectile(0);
		Assert.Equal(1, Foes.Shots(Scenes.EnemyBullet));
		// Death resets forcedAction to 0, moves it to Ignore Raycast, and the brute is destroyed
		// within 4 s.
		relay.SendMessage("Damage", 5);
		Assert.True(brute.dead);
		Assert.Equal(0, gm.forcedAction);
		Assert.Equal(LayerMask.NameToLayer("Ignore Raycast"), brute.gameObject.layer);
		World.Run(4f);
		Assert.True(brute == null);
	}
}

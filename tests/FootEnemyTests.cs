using UnityEngine;
using Xunit;

/// BasicEntity's rules and FootEnemy.
public class FootEnemyTests
{
	static GameManager gm { get { return GameManager.gManager; } }

	[Fact]
	public void AnEntityDiesOnceScoresItsKillerAndShoutsAndFlips()
	{
		Foes.Stage(30f);
		Gosniguh walker = Foes.Make<Gosniguh>(0f, g => { g.shoutDistance = 3f; g.dieShoutDistance = 5f; g.score = 200; g.damageSound = AudioClip.Create("ouch", 1f); });
		Target near = null, far = null;
		Host.Build(() => { near = Target.Make("Enemy", new Vector3(2f, 0.8f, 0f)); far = Target.Make("Enemy", new Vector3(4f, 0.8f, 0f)); });
		World.Step();
		walker.setDamageId(0);
		walker.setDamageId(-1);
		// shoutDistance 3 reaches the target 2 units away but not the one at 4.
		walker.Shout();
		Assert.Equal(1, near.activated);
		Assert.Equal(0, far.activated);

		walker.Damage(1);
		Assert.False(walker.dead);
		Assert.Contains(AudioManager.aManager.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip == walker.damageSound);
		walker.Damage(5);
		Assert.True(walker.dead);
		// The kill scores once; the extra hit on a dead walker must not add the 200 again.
		Assert.Equal(200, World.Saved().score);
		walker.Damage(5);
		Assert.Equal(200, World.Saved().score);
		// dieShoutDistance 5 reaches the target at 4, which the plain shout missed.
		walker.DieShout();
		Assert.Equal(1, far.frightened);

		walker.Flip();
		Assert.True(walker.flipped);
		// Flip toggles flipMultiplier between 1 and -1 and never moves it away from those two
		// values.
		Assert.Equal(-1, walker.flipMultiplier);
		walker.Flip();
		Assert.Equal(1, walker.flipMultiplier);
	}

	static FootEnemy Soldier(float x)
	{
		FootEnemy foot = null;
		Host.Build(() =>
		{
			GameObject go = Object.Instantiate(Scenes.FootEnemyPrefab(), new Vector3(x, 0.8f, 0f), Quaternion.identity);
			foot = go.GetComponent<FootEnemy>();
			foot.personality = FootEnemy.Personalities.BRAVE;
		});
		return foot;
	}

	[Fact]
	public void ASoldierChatsUntilItSeesThePlayerThenShoutsAndEngages()
	{
		Foes.Stage(30f);
		FootEnemy foot = Soldier(0f);
		Target mate = null;
		Host.Build(() => mate = Target.Make("Enemy", new Vector3(2f, 5f, 0f)));
		World.Run(0.5f);
		Assert.Equal("Chatting", Foes.Now(foot));
		Assert.True(foot.GetComponentInChildren<Animator>().GetBool("Chatting"));

		World.Saved().position = new Vector3(-6f, 0.8f, 0f);
		World.Step();
		Assert.Equal("startEngaging", Foes.Now(foot));
		Assert.True(Foes.State(foot, "StartEngage"));
		Assert.Equal(1, mate.activated);
		// An unflipped soldier already faces left, towards the player at x -6, so it does not
		// turn.
		Assert.False(foot.flipped);
		World.Run(1.2f);
		Assert.NotEqual("startEngaging", Foes.Now(foot));
	}

	[Fact]
	public void ItsRelayFiresShotsThrowablesAndGroundShotsTheWayItFaces()
	{
		Foes.Stage(30f);
		FootEnemy foot = Soldier(0f);
		World.Step();
		FootEnemyActions relay = foot.GetComponentInChildren<FootEnemyActions>();
		Assert.Same(relay, foot.fa);
		relay.SendMessage("FireProjectile", 0);
		GameObject shot = BulletManager.bManager.bullets[Scenes.EnemyBullet].instances.Find(b => b.activeSelf);
		// Unflipped, the shot goes left; after Flip the second shot goes right.
		Assert.True(shot.GetComponent<Rigidbody2D>().velocity.x < 0f);
		foot.Flip();
		relay.SendMessage("FireProjectile", 0);
		Assert.Equal(2, Foes.Shots(Scenes.EnemyBullet));
		Assert.Contains(BulletManager.bManager.bullets[Scenes.EnemyBullet].instances, b => b.activeSelf && b.GetComponent<Rigidbody2D>().velocity.x > 0f);

		relay.SendMessage("Damage", 1);
		// One hit leaves 2, so the prefab starts with 3 life.
		Assert.Equal(2, foot.life);
		// Knockback, attack position and damage type must all be set before the killing hit; an
		// attack from the left then throws the body right and up.
		relay.SendMessage("Knockback", new Vector2(2f, 4f));
		relay.SendMessage("AttackPos", new Vector3(-3f, 0f, 0f));
		relay.SendMessage("DamageTypes", (int)Damages.EXPLOSION);
		relay.SendMessage("Damage", 5);
		Assert.True(foot.dead);
		Rigidbody2D rb = foot.GetComponent<Rigidbody2D>();
		Assert.True(rb.velocity.x > 0f && rb.velocity.y > 0f);
		// A dead soldier moves to Ignore Raycast.
		Assert.Equal(LayerMask.NameToLayer("Ignore Raycast"), foot.gameObject.layer);
		World.Run(4f);
		Assert.True(foot == null);
	}

	[Fact]
	public void ItsClipsFireItsPistolAndGranadeAndEndItsClimb()
	{
		Foes.Stage(-6f);
		FootEnemy foot = Soldier(0f);
		World.Step();
		foot.SendMessage("StartPistolAttack");
		World.Run(1f);
		Assert.Equal(1, Foes.Shots(Scenes.EnemyBullet));
		Assert.Equal("Strafe", Foes.Now(foot));
		foot.SendMessage("StartGranadeAttack");
		World.Run(0.6f);
		Assert.Equal(1, Foes.Shots(Scenes.EnemyGranade));

		World.Run(1f);
		Host.Build(() =>
		{
			GameObject ceiling = World.Ground(foot.transform.position.x, 4f);
			ceiling.transform.position = new Vector3(foot.transform.position.x, 2.1f, 0f);
		});
		foot.SendMessage("StartClimb");
		World.Step();
		Assert.True(Foes.State(foot, "Alien_Climb"));
		World.Run(1.2f);
		Assert.NotEqual("Climbing", Foes.Now(foot));
	}

	[Fact]
	public void ASoldierWalkingAChunksFloorNeitherClimbsNorJumps()
	{
		Foes.Stage(30f);
		Host.Build(() => Object.Instantiate(Scenes.ChunkPrefab("Plain", 20f, 0), new Vector3(-10f, 0f, 0f), Quaternion.identity));
		FootEnemy foot = Soldier(0f);
		World.Saved().position = new Vector3(30f, 3f, 0f);
		World.Step();
		foot.SendMessage("StartMoving");
		// Each of the 60 steps must stay in Moving: crossing the chunk floor never triggers a
		// climb or a jump.
		for (int i = 0; i < 60; i++)
		{
			World.Step();
			Assert.Equal("Moving", Foes.Now(foot));
		}
	}

	[Fact]
	public void AKilledSoldierLeavesCreditsOrAWeaponBox()
	{
		Foes.Stage(30f);
		FootEnemy foot = Soldier(0f);
		World.Step();
		foot.Damage(10);
		World.Step();
		// Either drop passes, so the test does not depend on which one it rolls.
		Assert.True(Object.FindObjectOfType<Credits>() != null || Object.FindObjectOfType<PickupableWeapon>() != null);
	}

	[Fact]
	public void ItChasesAPickupOnCameraAndTakesIt()
	{
		Foes.Stage(30f);
		FootEnemy foot = Soldier(0f);
		GameObject item = null;
		Host.Build(() =>
		{
			item = new GameObject("Item");
			item.layer = LayerMask.NameToLayer("Pickupables");
			item.transform.position = new Vector3(-4f, 0.5f, 0f);
			item.AddComponent<BoxCollider2D>().isTrigger = true;
			new GameObject("Marker").transform.SetParent(item.transform, false);
			// EnemyPickupable sits on a child of the trigger collider.
			item.transform.GetChild(0).gameObject.AddComponent<EnemyPickupable>();
		});
		World.Step();
		foot.GetComponentInChildren<FootEnemyActions>().SendMessage("CameraEnter", false);
		Assert.True(foot.onCamera);
		Assert.Equal("moveToObject", Foes.Now(foot));
		World.Run(0.5f);
		// Half a second later it has moved at least half a unit towards the item at x -4.
		Assert.True(foot.transform.position.x < -0.5f);
		World.Run(2.5f);
		Assert.True(item == null);
		Assert.NotEqual("moveToObject", Foes.Now(foot));
	}

	[Fact]
	public void AFrightenedSoldierEngagesAndAForcedDeathTakesTheGivenType()
	{
		Foes.Stage(30f);
		FootEnemy foot = Soldier(0f), other = Soldier(6f);
		World.Run(0.2f);
		foot.Frighten();
		Assert.Equal("startEngaging", Foes.Now(foot));
		other.forceDie((int)Damages.DIRECT);
		Assert.True(other.dead);
		Assert.Equal(0, other.life);
		// The Animator's Weapon integer takes the damage type passed to forceDie.
		Assert.Equal((int)Damages.DIRECT, other.GetComponentInChildren<Animator>().GetInteger("Weapon"));
		World.Run(4f);
		Assert.True(other == null);

		// Forcing an action moves the engaged soldier into one of its attack or approach states.
		gm.forcedAction = 1;
		World.Run(1.2f);
		Assert.Contains(Foes.Now(foot), new[] { "Moving", "startEngaging", "FrontJumping", "Plunge", "Strafe" });
	}
}

/*
 * Exercises the player controller end to end through keys, PlayerData fields and animation-clip
 * messages, checking position, facing, saved data, HUD text, bullets, pickups and movement locks.
 * Player builds ground and a player at a spawn inside Host.Build, then runs half a second of
 * frames before each test acts. PlayerData from World.Saved is written directly, and a frame is
 * stepped afterwards wherever the player must see the change. Clip events are sent to the
 * animator's GameObject, where Unity delivers animation events.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
	static BasicPlayer Player()
	{
		World.Start();
		BasicPlayer player = null;
		Host.Build(() =>
		{
			World.Ground();
			GameObject spawn = new GameObject("Spawn");
			player = Scenes.Player(0, spawn.transform);
		});
		World.Run(0.5f);
		return player;
	}

	[Fact]
	public void MovesWithHorizontalJumpsAndLandsAndItsSavedPlayerFollows()
	{
		BasicPlayer player = Player();
		float startX = player.transform.position.x;

		// One second of Right moves more than 3 units while unflipped, and the saved position
		// tracks x to three decimals.
		World.Press(KeyCode.RightArrow, 1f);
		Assert.True(player.transform.position.x > startX + 3f);
		Assert.False(player.flipped);
		Assert.Equal(player.transform.position.x, World.Saved().position.x, 3);

		// Facing left is shown by a negative x scale.
		World.Press(KeyCode.LeftArrow, 0.2f);
		Assert.True(player.flipped);
		Assert.True(player.transform.localScale.x < 0f);

		World.Press(KeyCode.Space);
		World.Run(0.2f);
		Assert.True(player.transform.position.y > 1.5f);
		Assert.False(player.isGrounded());
		World.Run(2f);
		Assert.True(player.isGrounded());
		// The player lands at y 0.8, and the saved point takes the same height.
		Assert.Equal(0.8f, player.transform.position.y, 1);
		Assert.Equal(0.8f, World.Saved().savedPoint.y, 1);
	}

	[Fact]
	public void StandsStillWhileMovementIsCancelled()
	{
		BasicPlayer player = Player();
		// With cancelMovement set, held Right leaves x unchanged.
		GameManager.gManager.cancelMovement = true;
		float x = player.transform.position.x;
		World.Press(KeyCode.RightArrow, 0.5f);
		Assert.Equal(x, player.transform.position.x, 3);
	}

	[Fact]
	public void DamageBelowZeroPutsItOutAndTheHudShowsADash()
	{
		BasicPlayer player = Player();
		GameManager.gManager.savedPlayers = new[] { World.Saved(), new PlayerData { life = 5, id = 1 } };
		CameraManager hud = null;
		Host.Build(() =>
		{
			hud = GameManager.gManager.camara.gameObject.AddComponent<CameraManager>();
			hud.lifeText = new[] { Scenes.Label("Life0", null), Scenes.Label("Life1", null) };
			hud.ammoText = new[] { Scenes.Label("Ammo0", null), Scenes.Label("Ammo1", null) };
			hud.specialText = new[] { Scenes.Label("Special0", null), Scenes.Label("Special1", null) };
			hud.bountyText = new[] { Scenes.Label("Bounty0", null), Scenes.Label("Bounty1", null) };
			// Both box fields share one collider.
			hud.boxLeft = hud.boxRight = new GameObject("Edge").AddComponent<BoxCollider2D>();
		});

		// Starting life is 10 here. Ten damage leaves 0, which shows as "0" and is not dead. One
		// more gives -1, which marks the player dead and shows "-".
		player.SendMessage("Damage", 10);
		World.Step();
		Assert.Equal("0", hud.lifeText[0].text);
		Assert.False(World.Saved().dead);
		player.SendMessage("Damage", 1);
		World.Step();

		Assert.Equal(-1, World.Saved().life);
		Assert.True(World.Saved().dead);
		Assert.Equal("-", hud.lifeText[0].text);
		Assert.Equal("5", hud.lifeText[1].text);
		// Death removes the player as a camera target, and reactivate restores full life and the
		// target.
		Assert.Null(GameManager.gManager.camara.GetCameraTarget(player.transform));

		player.reactivate();
		Assert.Equal(World.Saved().maxLife, World.Saved().life);
		Assert.NotNull(GameManager.gManager.camara.GetCameraTarget(player.transform));
	}

	[Fact]
	public void ShootsAndSpendsAmmoOfTheSelectedWeaponAndThrowsItsBox()
	{
		BasicPlayer player = Player();
		PlayerData d = World.Saved();
		d.weapon2 = 3;
		d.ammo2 = 2;

		World.Press(KeyCode.X);
		Assert.Equal(1, player.currentWeapon);
		// The default weapon 1 fires without touching ammo2, so it stays 2.
		Assert.Equal(0, d.ammo2 - 2);

		// Alpha2 selects slot index 1, which holds weapon 3. One shot takes ammo2 from 2 to 1 and
		// fires a rightward bullet tagged player 0.
		World.Press(KeyCode.Alpha2);
		Assert.Equal(1, d.selectedWeapon);
		Assert.Equal(3, player.currentWeapon);
		World.Press(KeyCode.X);
		Assert.Equal(1, d.ammo2);
		GameObject bullet = BulletManager.bManager.bullets[Scenes.PlayerBullet].instances.Find(b => b.activeSelf);
		Assert.NotNull(bullet);
		Assert.Equal(0, bullet.GetComponent<Bullet>().playerID);
		Assert.True(bullet.GetComponent<Rigidbody2D>().velocity.x > 0f);

		// B throws the selected weapon as a box holding its remaining 1 round, and the player
		// falls back to weapon 1.
		World.Press(KeyCode.B);
		Assert.Equal(0, d.weapon2);
		Assert.Equal(1, player.currentWeapon);
		PickupableWeapon box = Object.FindObjectOfType<PickupableWeapon>();
		Assert.NotNull(box);
		Assert.Equal(3, box.weapon);
		Assert.Equal(1, box.ammo);
		Assert.False(box.maxAmmo);
	}

	[Fact]
	public void GranadeUsesTheSpecialWhileItLasts()
	{
		BasicPlayer player = Player();
		World.Saved().special = 1;
		World.Press(KeyCode.G);
		Assert.Equal(0, World.Saved().special);
		Assert.NotNull(BulletManager.bManager.bullets[Scenes.PlayerGranade].instances.Find(b => b.activeSelf));
		World.Run(0.5f);
		// With special at 0, another G leaves it at 0.
		World.Press(KeyCode.G);
		Assert.Equal(0, World.Saved().special);
	}

	[Fact]
	public void AWeaponBoxGivesItsWeaponAndAmmo()
	{
		BasicPlayer player = Player();
		// The box is placed 2 units ahead. Walking right for 0.6 seconds picks it up, giving
		// weapon 2 at its max ammo and making it current.
		GameObject box = Object.Instantiate(player.boxes[0], player.transform.position + new Vector3(2f, 0.5f, 0f), Quaternion.identity);
		World.Press(KeyCode.RightArrow, 0.6f);
		World.Run(0.3f);

		Assert.True(box == null);
		Assert.Equal(2, World.Saved().weapon1);
		Assert.Equal(EnemFunc.getWeaponMaxAmmo(2, 0), World.Saved().ammo1);
		Assert.Equal(2, player.currentWeapon);
		Assert.Equal(World.Saved().ammo1, player.ammo);
	}

	[Fact]
	public void CreditsGoToTheBounty()
	{
		BasicPlayer player = Player();
		GameObject root = new GameObject("CreditsPickup");
		root.transform.position = player.transform.position;
		root.AddComponent<BoxCollider2D>().isTrigger = true;
		Credits c = root.AddComponent<Credits>();
		c.parent = root;
		c.value = 25;
		World.Run(0.1f);

		// The pickup has no Rigidbody2D, yet the player still collects its 25 and destroys it.
		Assert.Equal(25, World.Saved().tempCredits);
		Assert.True(root == null);
	}

	[Fact]
	public void TheClipEventsFireABoomerangSpendAmmoAndFreeTheSwordsCombo()
	{
		BasicPlayer player = Player();
		GameObject prefab = null;
		Host.Build(() =>
		{
			prefab = Host.Prefab(new GameObject("Boomerang"));
			prefab.AddComponent<Rigidbody2D>().isKinematic = true;
			prefab.AddComponent<BoxCollider2D>().isTrigger = true;
			Boomerang b = prefab.AddComponent<Boomerang>();
			b.anim = prefab.AddComponent<Animator>();
			b.velocity = 8f;
			b.advanceTime = 0.3f;
			b.limitTime = 3f;
			BulletsDatabase db = ScriptableObject.CreateInstance<BulletsDatabase>();
			db.bulletsList = new[] { new BulletsDatabase.BulletList { bullet = Scenes.BulletPrefab("Shot", "Bullet", "Enemy", 10f, 1), numberOfInstances = 3 },
				new BulletsDatabase.BulletList { bullet = prefab, numberOfInstances = 1 } };
			// The new manager uses a two-entry database: pool 0 holds three shots and pool 1 holds
			// the single boomerang.
			Scenes.Set(new GameObject("Bullets").AddComponent<BulletManager>(), "database", db);
		});
		World.Step();
		PlayerData d = World.Saved();
		d.weapon1 = 4;
		d.ammo1 = 10;
		World.Step();
		GameObject body = player.anim.gameObject;

		World.Press(KeyCode.LeftArrow, 0.1f);
		// Facing left after the Left tap, the boomerang leaves with negative x velocity, follows
		// the player transform and costs one round: 10 to 9.
		body.SendMessage("FireBoomerang", 1);
		Boomerang thrown = BulletManager.bManager.bullets[1].instances[0].GetComponent<Boomerang>();
		Assert.True(thrown.gameObject.activeSelf);
		Assert.Same(player.transform, thrown.target);
		Assert.Equal(0, thrown.playerID);
		Assert.False(thrown.goUp);
		Assert.True(thrown.GetComponent<Rigidbody2D>().velocity.x < 0f);
		Assert.Equal(9, d.ammo1);
		// Taking 3 moves ammo from 9 to 6.
		body.SendMessage("useMultipleAmmo", 3);
		Assert.Equal(6, d.ammo1);
		body.SendMessage("playWeaponSound", 0);
		Assert.Contains(AudioManager.aManager.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip == player.weaponSounds[0]);

		// A slot with weapon 0 leaves the player on weapon 1 after a frame.
		d.weapon1 = 0;
		World.Step();
		Assert.Equal(1, player.currentWeapon);
		Vector3 at = player.transform.position;
		player.anim.SetTrigger("Idle");
		// A one-frame X from Idle starts a swing that holds the player in place until the
		// setMoveTrue event frees movement.
		World.Hold(KeyCode.X, true);
		World.Step();
		World.Hold(KeyCode.X, false);
		World.Press(KeyCode.RightArrow, 0.3f);
		Assert.Equal(at.x, player.transform.position.x, 2);
		body.SendMessage("setMoveTrue");
		World.Press(KeyCode.RightArrow, 0.3f);
		Assert.True(player.transform.position.x > at.x + 1f);
		// the swing's clip ends the combo: the player walks again
		World.Press(KeyCode.X);
		World.Run(0.6f);
		at = player.transform.position;
		World.Press(KeyCode.RightArrow, 0.3f);
		Assert.True(player.transform.position.x > at.x + 1f);
	}

	[Fact]
	public void AShotRightAfterAJumpFiresAndQuickShotsAndGranadesGoOnWhenAPoolRunsDry()
	{
		BasicPlayer player = Player();
		PlayerData d = World.Saved();
		d.weapon1 = 2;
		d.ammo1 = 30;
		d.special = 10;
		World.Hold(KeyCode.Space, true);
		World.Step();
		World.Hold(KeyCode.Space, false);
		World.Press(KeyCode.X);
		// A shot on the frame right after a jump starts still fires: 30 to 29.
		Assert.Equal(29, d.ammo1);
		World.Run(2f);

		// more grenades than the pool holds: the throw that finds none is logged and play goes on
		for (int i = 0; i < 8; i++) World.Press(KeyCode.G);
		// Every press spends one special: 10 to 2.
		Assert.Equal(2, d.special);
		// Ten shots 0.2 seconds apart each spend a round: 29 to 19.
		for (int i = 0; i < 10; i++) { World.Press(KeyCode.X); World.Run(0.2f); }
		Assert.Equal(19, d.ammo1);
	}
}

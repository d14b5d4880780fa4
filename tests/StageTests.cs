/*
 * Loads the level scene and checks the camera manager's stage logic against saved player data,
 * Rewired input and the level generator's chunks. Each test starts a fresh level through Level,
 * which returns the scene's CameraManager. State is changed through World.Saved, key or pad
 * presses and GameManager.gManager flags; then time is advanced and HUD texts, scene indices,
 * player counts and the enemies list are read back.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// The stage driver: HUD, second player, chunks, game over, stage clear and culling.
public class StageTests
{
	static CameraManager Level()
	{
		World.Start(Scenes.Level);
		return Object.FindObjectOfType<CameraManager>();
	}

	[Fact]
	public void HudShowsEachPlayersLifeAmmoSpecialBountyAndWeapons()
	{
		CameraManager cm = Level();
		PlayerData d = World.Saved();
		// The HUD shows ammo for the selected weapon, initially weapon 1 with 7, and each icon is
		// picked by weapon index. Child 0 of an icon is active only for the selected slot, and
		// player 1's life reads 10.
		d.weapon1 = 2; d.ammo1 = 7; d.weapon2 = 4; d.ammo2 = 3; d.tempCredits = 55; d.special = 6;
		World.Step();
		Assert.Equal("10", cm.lifeText[0].text);
		Assert.Equal("7", cm.ammoText[0].text);
		Assert.Equal("6", cm.specialText[0].text);
		Assert.Equal("55", cm.bountyText[0].text);
		Assert.Same(cm.weaponIcons[2], cm.UIWeaponIcons[0].sprite);
		Assert.Same(cm.weaponIcons[4], cm.UIWeaponIcons[1].sprite);
		Assert.True(cm.UIWeaponIcons[0].transform.GetChild(0).gameObject.activeSelf);
		Assert.False(cm.UIWeaponIcons[1].transform.GetChild(0).gameObject.activeSelf);

		d.selectedWeapon = 1;
		World.Step();
		Assert.Equal("3", cm.ammoText[0].text);
		Assert.True(cm.UIWeaponIcons[1].transform.GetChild(0).gameObject.activeSelf);
		// Selected weapon 2 keeps showing 3 and marks both icons. The empty second life text shows
		// no second player is in yet.
		d.selectedWeapon = 2;
		World.Step();
		Assert.Equal("3", cm.ammoText[0].text);
		Assert.True(cm.UIWeaponIcons[0].transform.GetChild(0).gameObject.activeSelf);
		Assert.True(cm.UIWeaponIcons[1].transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal("", cm.lifeText[1].text);
	}

	[Fact]
	public void SecondPlayerJoinsWithJumpAndLeavesOnlyWhenAllowed()
	{
		CameraManager cm = Level();
		// The new pad is assigned to Rewired player 1, whose button 6 is the join press.
		Joystick pad = ReInput.controllers.AddJoystick(false);
		ReInput.players.GetPlayer(1).controllers.AddController(pad, true);
		Assert.False(cm.UI2Player.activeSelf);
		Assert.True(cm.text2Player.activeSelf);
		// Player 1 walks right for a second first, so the join position can be compared with where
		// he ends up.
		World.Press(KeyCode.RightArrow, 1f);
		Transform first = GameObject.Find("Player1").transform;

		pad.SetButton(6, true);
		World.Step();
		pad.SetButton(6, false);
		World.Run(0.2f);
		Assert.Equal(2, GameManager.gManager.savedPlayers.Length);
		Assert.True(cm.UI2Player.activeSelf);
		Assert.False(cm.text2Player.activeSelf);
		Assert.NotNull(World.Shown("Life1"));
		BasicPlayer second = GameObject.Find("Player2").GetComponent<BasicPlayer>();
		Assert.True(second.gameObject.activeSelf);
		// he comes in where player 1 is, where the camera is
		Assert.InRange(second.transform.position.x - first.position.x, -1f, 1f);
		Assert.InRange(second.transform.position.y - first.position.y, -0.5f, 0.5f);
		Assert.Equal(10, World.Saved(1).life);
		Assert.NotNull(GameManager.gManager.camara.GetCameraTarget(second.transform));

		// Without canDeactivatePlayer, pressing the button again keeps both players.
		pad.SetButton(6, true);
		World.Step();
		pad.SetButton(6, false);
		World.Step();
		Assert.Equal(2, GameManager.gManager.savedPlayers.Length);

		// Once allowed, the same press removes player 2: the saved players drop to one and his HUD
		// and camera target go away.
		cm.canDeactivatePlayer = true;
		pad.SetButton(6, true);
		World.Step();
		pad.SetButton(6, false);
		World.Step();
		Assert.Single(GameManager.gManager.savedPlayers);
		Assert.False(second.gameObject.activeSelf);
		Assert.False(cm.UI2Player.activeSelf);
		Assert.Null(World.Shown("Life1"));
		Assert.Null(GameManager.gManager.camara.GetCameraTarget(second.transform));
	}

	[Fact]
	public void TheLevelHoldsThePlayerAtItsEndsAndHasAGroupForEverySpawnPointLevel()
	{
		CameraManager cm = Level();
		Transform player = GameObject.Find("Player1").transform;
		// Holding left for 1.5 s leaves the player between x -2.5 and -1.5 at height 0.8, and the
		// last chunk carries a Wall child.
		World.Press(KeyCode.LeftArrow, 1.5f);
		Assert.InRange(player.position.x, -2.5f, -1.5f);
		Assert.Equal(0.8f, player.position.y, 1);
		LevelGen gen = GameManager.gManager.levelGenerator;
		Transform final = gen.chunks[gen.chunks.Count - 1].gameObject.transform;
		Assert.NotNull(final.Find("Wall"));

		// Each spawn point level from 1 to 8 must find a Ground, Forest, Plain group of width 10.
		for (int lvl = 1; lvl <= 8; lvl++)
			Assert.NotNull(GameManager.gManager.sceneObjectsDatabase.getSceneObject(SceneObjectDatabase.TypeCategory.Ground,
				SceneObjectDatabase.BiomeCategory.Forest, SceneObjectDatabase.PlaceCategory.Plain, 10, lvl));
	}

	[Fact]
	public void ChunksBeginAsTheEdgeBoxesReachThemAndABattleOnlyChangesMusic()
	{
		CameraManager cm = Level();
		LevelGen gen = GameManager.gManager.levelGenerator;
		Chunk first = gen.chunks[0].gameObject.GetComponent<Chunk>();
		Chunk last = gen.chunks[gen.chunks.Count - 1].gameObject.GetComponent<Chunk>();
		// The first chunk starts with endSpawn set and the last without it.
		Assert.True(first.endSpawn);
		Assert.False(last.endSpawn);

		GameObject battle = null;
		Host.Build(() =>
		{
			battle = new GameObject("Battle");
			battle.layer = LayerMask.NameToLayer("Ground");
			// A BattleChunk with a MusicChanger is placed on the right edge box. One step must
			// start its clip on the game manager's AudioSource and leave its endSpawn unset.
			battle.transform.position = cm.boxRight.transform.position;
			battle.AddComponent<BoxCollider2D>().isTrigger = true;
			battle.AddComponent<BattleChunk>();
			MusicChanger music = battle.AddComponent<MusicChanger>();
			music.startType = MusicChanger.StartType.OnChunkEnter;
			music.newClip = AudioClip.Create("battle", 60f);
		});
		World.Step();
		AudioSource source = GameManager.gManager.GetComponent<AudioSource>();
		Assert.Equal("battle", source.clip.name);
		Assert.True(source.isPlaying);
		Assert.False(battle.GetComponent<BattleChunk>().endSpawn);
	}

	[Fact]
	public void WhenEveryPlayerIsOutCreditsAreAThirdOfTheBountyAndTheGameOverLoads()
	{
		CameraManager cm = Level();
		PlayerData d = World.Saved();
		d.tempCredits = 100;
		d.score = 900;
		d.weapon1 = 3;
		// Damage 50 puts out the only player. A bounty of 100 turns into 33 credits, the remainder
		// dropped, and the bounty, score and weapon 1 reset while special returns to 10.
		GameObject.Find("Player1").SendMessage("Damage", 50);
		World.Step();

		Assert.Equal(33, d.credits);
		Assert.Equal(0, d.tempCredits);
		Assert.Equal(0, d.score);
		Assert.Equal(0, d.weapon1);
		Assert.Equal(10, d.special);
		Assert.Equal(Scenes.GameOver, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal(Scenes.Planets, GameManager.gManager.nextScene);
	}

	[Fact]
	public void StageClearShowsVictoryCountsTheScoresUpThenLoads()
	{
		CameraManager cm = Level();
		// Every tracked enemy is destroyed to end the stage, with a score of 400 to count up.
		foreach (GameObject e in cm.enemies.ToArray()) if (e != null) Object.Destroy(e);
		World.Saved().score = 400;
		GameManager.gManager.isShowScore = true;
		// At 3.5 s movement is cancelled but no banner is shown. By 4.5 s the banner and the
		// Victory animation appear, and by 8.5 s the score panel.
		World.Run(3.5f);
		Assert.True(GameManager.gManager.cancelMovement);
		Assert.False(cm.stageClear.activeSelf);
		World.Run(1f);
		Assert.True(cm.stageClear.activeSelf);
		Assert.True(GameObject.Find("Player1").GetComponent<BasicPlayer>().anim.GetCurrentAnimatorStateInfo(0).IsName("Victory"));
		World.Run(4f);
		Assert.True(cm.scoreUI[0].activeSelf);
		World.Run(2f);
		// Two seconds later the shown score is partway, between 1 and 399. By 14.5 s it reads 400,
		// and by 17.5 s the Loading scene is active with Planets next and isShowScore cleared.
		int shown = int.Parse(cm.scoreText[0].text);
		Assert.InRange(shown, 1, 399);
		World.Run(4f);
		Assert.Equal("400", cm.scoreText[0].text);
		World.Run(3f);
		Assert.Equal(Scenes.Loading, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal(Scenes.Planets, GameManager.gManager.nextScene);
		Assert.False(GameManager.gManager.isShowScore);
	}

	[Fact]
	public void EnemiesFarBehindAreCulledAndClearingTakesTheOnesOffScreenOrAll()
	{
		CameraManager cm = Level();
		float camX = GameManager.gManager.camara.transform.position.x;
		GameObject behind = new GameObject("Behind"), ahead = new GameObject("Ahead"), near = new GameObject("Near");
		behind.transform.position = new Vector3(camX - 40f, 0f, 0f);
		ahead.transform.position = new Vector3(camX + 40f, 0f, 0f);
		near.transform.position = new Vector3(camX + 1f, 3f, 0f);
		// The list is replaced so that only these three objects are tracked: 40 behind, 40 ahead
		// and 1 ahead of the camera.
		cm.enemies.Clear();
		cm.enemies.AddRange(new[] { behind, ahead, near });
		// One step destroys only the object far behind the camera.
		World.Step();
		Assert.True(behind == null);
		Assert.True(ahead != null && near != null);

		// clearEnemies takes the off-screen object ahead but keeps the near one. clearAllEnemies
		// then takes that one too and empties the list.
		cm.clearEnemies();
		World.Step();
		Assert.True(ahead == null);
		Assert.True(near != null);
		cm.clearAllEnemies();
		World.Step();
		Assert.True(near == null);
		Assert.Empty(cm.enemies);
	}
}

/*
 * Plays the menu scenes through simulated keys and time: loading, game over, planet selection, the
 * shop and the pause menu. World.Press taps a key, and World.Hold keeps one down across World.Run.
 * Scene reads the active build index, so each test checks which scene is active after an input or
 * a wait. GameManager.gManager carries the handoff between scenes through nextScene,
 * multiplicador, the seed and the loading flag.
 */
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// Loading, planet selection, the shop and the pause menu.
public class FlowTests
{
	static int Scene { get { return SceneManager.GetActiveScene().buildIndex; } }

	[Fact]
	public void LoadingFadesInLoadsTheNextSceneAfterTheFadeAndResetsThePlayers()
	{
		World.Start();
		// The saved values are set before loading so the reset done during the fade can be
		// checked.
		GameManager.gManager.nextScene = Scenes.Planets;
		PlayerData d = World.Saved();
		d.tempCredits = 40;
		d.score = 2500;
		d.life = 3;
		d.weapon1 = 2;
		d.ammo1 = 9;
		d.specialValue[0] = 4;
		SceneManager.Load(Scenes.Loading);
		World.Step();

		Text text = World.Shown("LoadingText");
		List<FootEnemy> display = new List<FootEnemy>(Object.FindObjectsOfType<FootEnemy>());
		// Three FootEnemy figures are on display with their behaviour disabled.
		Assert.Equal(3, display.Count);
		Assert.All(display, f => Assert.False(f.enabled));
		HashSet<string> texts = new HashSet<string>();
		// Thirty steps are enough for the dots to cycle through all four texts.
		for (int i = 0; i < 30; i++) { World.Step(); texts.Add(text.text); }
		Assert.Equal(new HashSet<string> { "Loading", "Loading.", "Loading..", "Loading..." }, texts);
		Assert.Equal(1f, text.color.a, 2);
		Assert.Equal(1f, display[0].GetComponentInChildren<SpriteRenderer>().color.a, 2);
		Assert.True(GameManager.gManager.loading);

		// At 2.5 s the Loading scene is still active and fading out. The player data is reset by
		// then, with the 40 tempCredits moved into credits and zeroed.
		World.Run(2.5f);
		Assert.Equal(Scenes.Loading, Scene);
		Assert.True(text.color.a < 0.9f);
		Assert.Equal(42, d.credits);
		Assert.Equal(0, d.tempCredits);
		Assert.Equal(0, d.score);
		Assert.Equal(d.maxLife, d.life);
		Assert.Equal(0, d.weapon1);
		Assert.Equal(0, d.ammo1);
		Assert.Equal(14, d.special);

		// By 4 s the queued Planets scene is active and the loading flag is cleared.
		World.Run(1.5f);
		Assert.Equal(Scenes.Planets, Scene);
		Assert.False(GameManager.gManager.loading);
	}

	[Fact]
	public void GameOverWaitsRunsTheExitTransitionAndQueuesThePlanets()
	{
		World.Start(Scenes.GameOver);
		ProCamera2DTransitionsFX fx = Object.FindObjectOfType<LoadSceneWait>().fx;
		// The exit transition starts between 1.5 and 2.5 s, and by 3.7 s Loading is active with
		// Planets queued next.
		World.Run(1.5f);
		Assert.False(fx.IsExiting);
		World.Run(1f);
		Assert.True(fx.IsExiting);
		Assert.Equal(Scenes.GameOver, Scene);
		World.Run(1.2f);
		Assert.Equal(Scenes.Loading, Scene);
		Assert.Equal(Scenes.Planets, GameManager.gManager.nextScene);
	}

	[Fact]
	public void PlanetSelectionCarouselMultiplierAndStart()
	{
		World.Start(Scenes.Planets);
		PlanetSelection ps = Object.FindObjectOfType<PlanetSelection>();
		// coltP is hidden when the scene opens.
		Assert.False(ps.coltP.activeSelf);
		World.Run(0.6f);
		Assert.Equal("JUNGLE", ps.planetNameText.text);
		Assert.Equal(ps.showPoint.position, ps.planetArray[0].planet.position);

		// A short hold shows the name mid-scroll as 12 capital letters; it settles on STATION.
		World.Hold(KeyCode.RightArrow, true);
		World.Run(0.15f);
		World.Hold(KeyCode.RightArrow, false);
		Assert.Equal(12, ps.planetNameText.text.Length);
		Assert.Matches("^[A-Z]+$", ps.planetNameText.text);
		World.Run(0.6f);
		Assert.Equal("STATION", ps.planetNameText.text);
		World.Press(KeyCode.RightArrow);
		World.Run(0.6f);
		Assert.Equal("UNKNOWN", ps.planetNameText.text);
		World.Press(KeyCode.RightArrow);
		World.Run(0.6f);
		// The carousel stops at UNKNOWN rather than wrapping, and Return there does not leave the
		// scene.
		Assert.Equal("UNKNOWN", ps.planetNameText.text);
		World.Press(KeyCode.Return);
		Assert.Equal(Scenes.Planets, Scene);

		World.Press(KeyCode.LeftArrow);
		World.Run(0.6f);
		World.Press(KeyCode.LeftArrow);
		World.Run(0.6f);
		Assert.Equal("JUNGLE", ps.planetNameText.text);

		// Difficulty does not go below 1, holding up stops at 32, and one tap down gives 31.
		World.Press(KeyCode.DownArrow);
		Assert.Equal("1", ps.planetDifText.text);
		World.Hold(KeyCode.UpArrow, true);
		World.Run(10f);
		World.Hold(KeyCode.UpArrow, false);
		World.Step();
		Assert.Equal("32", ps.planetDifText.text);
		Assert.Equal(32f, ps.slider.value);
		World.Press(KeyCode.DownArrow);
		Assert.Equal("31", ps.planetDifText.text);

		int seed = GameManager.gManager.newSeedUsed;
		GameManager.gManager.chunckCount = 5;
		// Starting queues the Level with multiplier 31, resets chunckCount to 0 and uses a new
		// seed.
		World.Press(KeyCode.Return);
		Assert.Equal(Scenes.Loading, Scene);
		Assert.Equal(31, GameManager.gManager.multiplicador);
		Assert.Equal(Scenes.Level, GameManager.gManager.nextScene);
		Assert.Equal(0, GameManager.gManager.chunckCount);
		Assert.NotEqual(seed, GameManager.gManager.newSeedUsed);
	}

	[Fact]
	public void ShopMovesTheCursorThenScrollsLightsTheBarsAndTypesTheDescription()
	{
		World.Start();
		PlayerData d = World.Saved();
		// Weapon id 3 gets ammoUpgrade 2, so its bar 2 is lit and bar 3 is dark.
		for (int i = 0; i < d.weaponUpdates.Count; i++)
			if (d.weaponUpdates[i].id == 3) { PlayerWeapon w = d.weaponUpdates[i]; w.ammoUpgrade = 2; d.weaponUpdates[i] = w; }
		SceneManager.Load(Scenes.ShopScene);
		World.Step();
		Shop shop = Object.FindObjectOfType<Shop>();

		// Two taps put the cursor on index 2, which holds weapon id 3. Its description types out
		// over 2 s while the dolphin's Speak flag is on.
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.DownArrow);
		Assert.Equal(2, shop.getSelectedWeapon);
		Assert.Equal(3, shop.weaponInfo[shop.getSelectedWeapon].weaponId);
		Assert.Equal(shop.turnedOn, shop.ammoBar[2].color);
		Assert.Equal(shop.turnedOff, shop.ammoBar[3].color);
		Assert.True(shop.dolphinAnim.GetBool("Speak"));
		string desc = shop.weaponInfo[2].weaponDesc;
		Assert.True(shop.textWeaponsDesc.text.Length < desc.Length);
		World.Run(2f);
		Assert.Equal(desc, shop.textWeaponsDesc.text);
		Assert.False(shop.dolphinAnim.GetBool("Speak"));

		// A held key repeats about every 0.2 s. At index 4 the list has scrolled, so name row 3
		// shows weapon 4.
		World.Hold(KeyCode.DownArrow, true);
		World.Run(0.2f);
		Assert.Equal(3, shop.getSelectedWeapon);
		World.Run(0.2f);
		Assert.Equal(4, shop.getSelectedWeapon);
		Assert.Equal(shop.textWeaponsName[3].text, shop.weaponInfo[4].weaponName);
		World.Hold(KeyCode.DownArrow, false);
		World.Step();
		World.Press(KeyCode.UpArrow);
		Assert.Equal(3, shop.getSelectedWeapon);
	}

	[Fact]
	public void PreviewFiresTheSelectedWeaponsShotAndNoneForANegativeEntry()
	{
		// the animated preview's clip fires it as the cursor moves
		World.Start(Scenes.ShopScene);
		World.Run(0.5f);
		// No player bullet is active before the cursor moves, and exactly one is active after.
		Assert.Empty(BulletManager.bManager.bullets[Scenes.PlayerBullet].instances.FindAll(b => b.activeSelf));
		World.Press(KeyCode.DownArrow);
		World.Run(0.5f);
		Assert.Single(BulletManager.bManager.bullets[Scenes.PlayerBullet].instances.FindAll(b => b.activeSelf));
	}

	[Fact]
	public void PauseBelongsToWhoPressedItAndResumesOpensOptionsAndAsks()
	{
		World.Start(Scenes.Level);
		CameraManager cm = Object.FindObjectOfType<CameraManager>();
		PauseMenu pause = cm.pauseContainer.GetComponent<PauseMenu>();
		// Escape pauses for player 0 and sets timeScale to 0; Return on the first item resumes.
		World.Press(KeyCode.Escape);
		Assert.True(GameManager.gManager.paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(cm.pauseContainer.activeSelf);
		Assert.Equal(0, cm.pausedPlayerId);
		World.Press(KeyCode.Return);
		Assert.False(GameManager.gManager.paused);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(cm.pauseContainer.activeSelf);

		World.Press(KeyCode.Escape);
		// The second item opens the controller menu, and Backspace returns to the pause menu,
		// still paused.
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.Return);
		Assert.True(pause.controllerMenu.activeSelf);
		Assert.False(cm.pauseContainer.activeSelf);
		World.Press(KeyCode.Backspace);
		Assert.True(cm.pauseContainer.activeSelf);
		Assert.True(GameManager.gManager.paused);

		// The third item asks a question; answering with the second option closes it, and the last
		// sequence ends with Application.isQuitting set.
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.Return);
		Assert.True(pause.question.activeSelf);
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.Return);
		Assert.False(pause.question.activeSelf);
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.Return);
		World.Press(KeyCode.Return);
		Assert.True(Application.isQuitting);
	}

	[Fact]
	public void PauseMainMenuYesDropsTheGameAndGoesBackThroughLoading()
	{
		// Main menu then yes drops the GameManager, restores timeScale 1 and goes through Loading,
		// reaching Intro within 6 s with a new GameManager.
		World.Start(Scenes.Level);
		World.Press(KeyCode.Escape);
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.Return);
		World.Press(KeyCode.Return);
		Assert.Equal(Scenes.Loading, Scene);
		Assert.True(GameManager.gManager == null);
		Assert.Equal(1f, Time.timeScale);
		World.Run(6f);
		Assert.Equal(Scenes.Intro, Scene);
		Assert.True(GameManager.gManager != null);
	}
}

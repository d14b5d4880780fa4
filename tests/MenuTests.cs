/*
 * Drives the intro menu, its options screen, controller assignment, button and axis remapping, and
 * two small menu components using simulated key presses, a Rewired joystick and timed frames. The
 * checks read scene indices, label alpha, active panels, the clip just played and Rewired player
 * state. Each test begins with World.Start and then depends on the exact count and order of
 * presses, because the assertions read where the cursor ends up. LastSound lets sound checks
 * compare against the clip the menu played most recently.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Among the audio manager's playing sources, keeps the one with the smallest playback time,
	/// which is the one started most recently. On equal times a later source replaces the earlier
	/// one because of &lt;=. Returns null when nothing is playing.
	/// </summary>
	static AudioClip LastSound()
	{
		AudioSource last = null;
		foreach (AudioSource s in AudioManager.aManager.GetComponentsInChildren<AudioSource>())
			if (s.isPlaying && (last == null || s.time <= last.time)) last = s;
		return last == null ? null : last.clip;
	}

	[Fact]
	public void IntroArcadeAfterASecondAndASecondAcceptLoadsTheLoadingScene()
	{
		World.Start(Scenes.Intro);
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.DownArrow);
		Assert.Equal(1f, World.Shown("Arcade").color.a);
		// Two accepts given at once leave the intro scene loaded. Only an accept after one second
		// of frames reaches the loading scene, with the planets scene queued next.
		World.Press(KeyCode.Return);
		World.Press(KeyCode.Return);
		Assert.Equal(Scenes.Intro, SceneManager.GetActiveScene().buildIndex);
		World.Run(1f);
		World.Press(KeyCode.Return);

		Assert.Equal(Scenes.Loading, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal(Scenes.Planets, GameManager.gManager.nextScene);
		Assert.True(GameManager.gManager.loading);
	}

	[Fact]
	public void IntroCursorWrapsBothWaysAndTheSelectedEntryBlinks()
	{
		World.Start(Scenes.Intro);
		// Up from the first entry wraps to Exit, which shows alpha 1 while the others show 0.4.
		// Half a second later the selected entry has blinked to 0.4, and Down wraps back to
		// NewGame.
		World.Press(KeyCode.UpArrow);
		Assert.Equal(1f, World.Shown("Exit").color.a);
		Assert.Equal(0.4f, World.Shown("NewGame").color.a);
		World.Run(0.5f);
		Assert.Equal(0.4f, World.Shown("Exit").color.a);
		World.Press(KeyCode.DownArrow);
		Assert.Equal(1f, World.Shown("NewGame").color.a);
	}

	[Fact]
	public void IntroCreditsOptionsBlockAndExit()
	{
		World.Start(Scenes.Intro);
		IntroMenu menu = Object.FindObjectOfType<IntroMenu>();
		World.Press(KeyCode.Return);
		Assert.Same(menu.block, LastSound());
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.Return);
		Assert.Same(menu.block, LastSound());

		// The sequence expects the 0.2 second hold to move one entry, so two more Downs land on
		// Credits.
		World.Press(KeyCode.DownArrow, 0.2f);
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.Return);
		Assert.True(menu.Credits.activeSelf);
		Assert.False(menu.generalMenu.activeSelf);
		World.Press(KeyCode.Backspace);
		Assert.False(menu.Credits.activeSelf);
		Assert.True(menu.generalMenu.activeSelf);

		World.Press(KeyCode.UpArrow);
		World.Press(KeyCode.Return);
		// Options sets the time scale to 0 and Backspace restores 1. The general menu reappears
		// only a frame later, hence the Step.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(menu.OptionMenu.activeSelf);
		Assert.False(menu.generalMenu.activeSelf);
		World.Press(KeyCode.Backspace);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(menu.OptionMenu.activeSelf);
		World.Step();
		Assert.True(menu.generalMenu.activeSelf);

		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.Return);
		// Exit quits after a one second delay, not on the accept frame.
		Assert.False(Application.isQuitting);
		World.Run(1f);
		Assert.True(Application.isQuitting);
	}

	[Fact]
	public void OptionsAssignAndRemoveAJoystickByPressingItsButtons()
	{
		World.Start(Scenes.Intro);
		ControllerMenu cm = Object.FindObjectOfType<IntroMenu>().OptionMenu.GetComponentInChildren<ControllerMenu>(true);
		World.Press(KeyCode.UpArrow);
		World.Press(KeyCode.UpArrow);
		World.Press(KeyCode.UpArrow);
		World.Press(KeyCode.Return);
		Joystick pad = ReInput.controllers.AddJoystick(false);

		World.Press(KeyCode.Return);
		World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.Return);
		// Row 1 belongs to player index 1. Accepting it starts a wait that shows the prompt.
		Assert.StartsWith("ASSIGNING", cm.controllersID[1].text);
		Assert.True(cm.pressAnyButton.enabled);
		// a long hitch while it waits: the next press still counts
		Time.realtimeSinceStartup += 3f;
		pad.SetButton(6, true);
		World.Step();
		pad.SetButton(6, false);
		World.Run(0.1f);
		Assert.True(ReInput.players.GetPlayer(1).controllers.ContainsController(pad));
		Assert.Equal("Joystick 0", cm.controllersID[1].text);
		Assert.False(cm.pressAnyButton.enabled);

		// Accepting the same row while the pad is assigned, then pressing a button, removes the
		// pad, and the row reads None.
		World.Press(KeyCode.Return);
		pad.SetButton(7, true);
		World.Step();
		pad.SetButton(7, false);
		World.Run(0.1f);
		Assert.False(ReInput.players.GetPlayer(1).controllers.ContainsController(pad));
		Assert.Equal("None", cm.controllersID[1].text);
	}

	[Fact]
	public void OptionsRemapAJoystickButtonAndAxisForAPlayer()
	{
		World.Start(Scenes.Intro);
		Joystick pad = ReInput.controllers.AddJoystick();
		Player p1 = ReInput.players.GetPlayer(0);
		Assert.True(p1.controllers.ContainsController(pad));
		World.Press(KeyCode.UpArrow);
		World.Press(KeyCode.UpArrow);
		World.Press(KeyCode.UpArrow);
		World.Press(KeyCode.Return);
		ControllerMenu cm = Object.FindObjectOfType<ControllerMenu>();

		World.Press(KeyCode.RightArrow);
		World.Press(KeyCode.Return);
		World.Press(KeyCode.DownArrow);
		// Player index 0 is labelled Player 1.
		Assert.Equal("Player 1: Joystick 0", cm.screenControls.playerControl.text);
		World.Press(KeyCode.Return);
		// a long hitch while it waits: the next press still counts
		Time.realtimeSinceStartup += 3f;
		pad.SetButton(9, true);
		World.Step();
		pad.SetButton(9, false);
		// The binding completes once the button is released. The next press of button 9 reads as
		// Jump on that same frame.
		World.Step();
		Assert.Contains(p1.controllers.maps.GetMap(ControllerType.Joystick, pad.id, 0, 0).GetButtonMapsWithAction("Jump"), m => m.elementIdentifierName == "Y");
		pad.SetButton(9, true);
		World.Step();
		Assert.True(p1.GetButtonDown("Jump"));
		pad.SetButton(9, false);

		// Eight Downs reach an axis row. After axis 2 is moved and released, axis 3 at -1 reads as
		// Vertical -1.
		for (int i = 0; i < 8; i++) World.Press(KeyCode.DownArrow);
		World.Press(KeyCode.Return);
		pad.SetAxis(2, 1f);
		World.Step();
		pad.SetAxis(2, 0f);
		World.Step();
		pad.SetAxis(3, -1f);
		Assert.Equal(-1f, p1.GetAxis("Vertical"));
		pad.SetAxis(3, 0f);

		// Two Backspaces leave remapping and then options, restoring the time scale and unpausing.
		World.Press(KeyCode.Backspace);
		World.Press(KeyCode.Backspace);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(GameManager.gManager.paused);
	}

	[Fact]
	public void ValueShowsTheSlidersValue()
	{
		World.Start();
		Value v = new GameObject("Value").AddComponent<Value>();
		v.t1 = Scenes.Label("Shown", null);
		Slider s = new GameObject("Slider").AddComponent<Slider>();
		s.maxValue = 10;
		s.value = 7;
		v.setValue(s);
		Assert.Equal("7", v.t1.text);
	}

	[Fact]
	public void BasicMenuItemMovesTheCursorTheWayTheStickPoints()
	{
		World.Start();
		UnityEngine.EventSystems.EventSystem events = null;
		BasicMenuItem a = null, b = null, c = null;
		// The event system and items are added inside Host.Build, and a frame runs before a is
		// selected.
		Host.Build(() =>
		{
			events = new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
			a = new GameObject("A").AddComponent<BasicMenuItem>();
			b = new GameObject("B").AddComponent<BasicMenuItem>();
			c = new GameObject("C").AddComponent<BasicMenuItem>();
			a.nextMenuItems = new[] { new BasicMenuItem.MenuItemClass { item = b, button = BasicMenuItem.MenuItemClass.NextButton.RIGHT },
				new BasicMenuItem.MenuItemClass { item = c, button = BasicMenuItem.MenuItemClass.NextButton.DOWN } };
			b.nextMenuItems = new[] { new BasicMenuItem.MenuItemClass { item = a, button = BasicMenuItem.MenuItemClass.NextButton.LEFT } };
			c.nextMenuItems = new[] { new BasicMenuItem.MenuItemClass { item = a, button = BasicMenuItem.MenuItemClass.NextButton.UP } };
		});
		World.Step();
		events.SetSelectedGameObject(a.gameObject);

		World.Press(KeyCode.RightArrow);
		Assert.Same(b.gameObject, events.currentSelectedGameObject);
		World.Press(KeyCode.LeftArrow);
		Assert.Same(a.gameObject, events.currentSelectedGameObject);
		World.Press(KeyCode.DownArrow);
		Assert.Same(c.gameObject, events.currentSelectedGameObject);
		// c has no DOWN link, so c stays selected.
		World.Press(KeyCode.DownArrow);
		Assert.Same(c.gameObject, events.currentSelectedGameObject);
		World.Press(KeyCode.UpArrow);
		Assert.Same(a.gameObject, events.currentSelectedGameObject);
	}
}

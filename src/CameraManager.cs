/*
 * Runs the in-level HUD and the camera-side game flow. Each unpaused frame it copies every saved
 * player's life, ammo, special and bounty into UI text, and checks two side boxes for level chunks
 * to start. It also culls enemies left behind and, once no player is alive, resets the players and
 * loads the game-over scene. Start registers the camera components and this object with the game
 * manager. Pausing is read from every input player, and a second player can join with Jump. The
 * end-of-level score sequence is a chain of methods stored in score, each assigning the next.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Rewired;

public class CameraManager : MonoBehaviour {

	public Text[] lifeText;
	public Text[] ammoText;
	public Sprite[] weaponIcons;
	public Image[] UIWeaponIcons;
	public Text[] specialText;
	public Text[] bountyText;
	public GameObject stageClear;
	public GameObject[] scoreUI;
	public Text[] scoreText;

	public LayerMask enemiesLayer;
	public LayerMask groundLayer;

	/// <summary>
	/// Size of the cyan box drawn around the camera in the editor; here it is used only for that
	/// gizmo.
	/// </summary>
	public Vector2 enterCamera;
	public bool encloseEnemies;
	public BoxCollider2D boxLeft;
	public BoxCollider2D boxRight;
	public bool goRight = true;

	/// <summary>
	/// verifyEnemies destroys enemies that are farther than this from the camera and behind it
	/// relative to goRight.
	/// </summary>
	public float destroyEnemiesInDistance = 10;

	public GameObject pauseContainer;
	[HideInInspector]
	public bool canPause = true;

	[Header("Activate second player")]
	public GameObject portrait2Player;
	public GameObject UI2Player;
	public GameObject text2Player;
	public bool canDeactivatePlayer;
	/// <summary>
	/// True while a second player is active; activatePlayer2 toggles it.
	/// </summary>
	private bool activated;
	private Rewired.Player rePlayer2;

	public int loadingSceneId;
	public int planetSelectionId;
	public int gameOverSceneId;

	public int pausedPlayerId;

	[HideInInspector]
	public List<GameObject> enemies;

	public bool ignoreUpdate;

	private Score score;
	private float timeScore;
	private int maxScore;
	public AudioClip scoreSound;
	public float soundFrec;
	private float deltaSound;
	public Vector2[] scorePos;
	/// <summary>
	/// Current step of the score sequence. It is invoked once per unpaused frame while the game
	/// manager shows the score, and each step replaces itself with the next.
	/// </summary>
	private delegate void Score ();

	void OnDrawGizmosSelected () {
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireCube ((Vector2)this.transform.position, enterCamera);
	}

	void Start () {
		// With ignoreUpdate set, the game manager gets no registration here and Update also
		// returns at once.
		if (ignoreUpdate) {
			return;
		}
		rePlayer2 = ReInput.players.GetPlayer(1);
		activated = GameManager.gManager.savedPlayers.Length > 1;
		GameManager.gManager.loading = false;
		GameManager.gManager.cancelMovement = false;

		Com.LuisPedroFonseca.ProCamera2D.ProCamera2D camara = this.gameObject.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D> ();
		Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake shake = this.gameObject.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake> ();
		Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTransitionsFX fx = this.gameObject.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTransitionsFX> ();

		if (GameManager.gManager != null) {
			GameManager.gManager.camara = camara;
			GameManager.gManager.shake = shake;
			GameManager.gManager.fx = fx;
			GameManager.gManager.cameraManager = this;
		}

		// The first step only freezes movement and moves on to the timed wait.
		score = startWaitForScore;

		// With fewer than two saved players, the second player's HUD is hidden, the portrait is
		// dimmed to half-transparent grey and the join text is shown.
		if (GameManager.gManager.savedPlayers.Length < 2) {
			if (UI2Player != null) {
				UI2Player.SetActive (false);
			}
			if (portrait2Player != null) {
				portrait2Player.GetComponent<Image> ().color = new Color(0.5f,0.5f,0.5f,0.5f);
			}
			if (text2Player != null) {
				text2Player.SetActive (true);
			}
		}
		enemies = new List<GameObject> ();
	}

	void Update () {
		if (ignoreUpdate) {
			return;
		}
		detectPause ();
		if (!GameManager.gManager.paused) {
			activatePlayer2 ();
			bool dead = true;
			// The count is the smallest of the player count and three of the text arrays, so each
			// of those three arrays has an entry at i.
			for (int i = 0; i < Mathf.Min(GameManager.gManager.savedPlayers.Length, ammoText.Length, specialText.Length, bountyText.Length); i++) {
				PlayerData d = GameManager.gManager.savedPlayers [i];
				// A negative life marks a dead player and shows "-". Any player with life 0 or
				// more sets dead to false.
				lifeText [i].text = (d.life >= 0) ? (d.life + "") : "-";
				if (d.selectedWeapon == 0) {
					ammoText [i].text = "" + d.ammo1;
				}
				if (d.selectedWeapon == 1) {
					ammoText [i].text = "" + d.ammo2;
				}
				// Weapon 2 means both weapons are in use, so the lower ammo is shown; ammo1 12 and
				// ammo2 5 shows 5.
				if (d.selectedWeapon == 2) {
					ammoText [i].text = "" + Mathf.Min (d.ammo1, d.ammo2);
				}
				specialText [i].text = "" + d.special;
				bountyText [i].text = "" + d.tempCredits;
				if (d.life >= 0) {
					dead = false;
				}
			}
			// Icons come in pairs per player: an even index shows weapon1 and an odd index shows
			// weapon2, so icon 3 is player 1's second weapon. The icon's first child lights up
			// when that weapon is selected or when selectedWeapon is 2.
			for (int i = 0; i < UIWeaponIcons.Length; i++) {
				if (i / 2 >= GameManager.gManager.savedPlayers.Length) {
					continue;
				}
				UIWeaponIcons [i].sprite = (i % 2 == 0) ? weaponIcons [GameManager.gManager.savedPlayers[i/2].weapon1] : weaponIcons [GameManager.gManager.savedPlayers[i/2].weapon2];
				UIWeaponIcons [i].transform.GetChild (0).gameObject.SetActive (GameManager.gManager.savedPlayers [i / 2].selectedWeapon == i % 2 || GameManager.gManager.savedPlayers [i / 2].selectedWeapon == 2);
			}

			RaycastHit2D[] rh;
			// A cast over zero distance works as an overlap test of each side box against the
			// ground layer, and colChunk gets every collider found this frame.
			rh = Physics2D.BoxCastAll (boxLeft.transform.position, boxLeft.size, 0, Vector2.zero, 0, groundLayer);
			foreach (RaycastHit2D r in rh) {
				colChunk (r);
			}
			rh = Physics2D.BoxCastAll (boxRight.transform.position, boxRight.size, 0, Vector2.zero, 0, groundLayer);
			foreach (RaycastHit2D r in rh) {
				colChunk (r);
			}

			if (GameManager.gManager.isShowScore) {
				score ();
			}

			// dead stays true when no player shown has life of 0 or more, including when the loop
			// runs zero times.
			if (dead) {
				foreach (PlayerData p in GameManager.gManager.savedPlayers) {
					p.weapon1 = 0;
					p.weapon2 = 0;
					p.ammo1 = 0;
					p.ammo2 = 0;
					p.selectedWeapon = 0;
					// Integer division keeps a third of the bounty, rounded down, so 10 becomes 3
					// credits.
					p.credits = p.tempCredits / 3;
					p.score = 0;
					p.tempCredits = 0;
					// The reset value, 10 plus the first specialValue, is written both to p and to
					// the saved player at index p.id.
					p.special = GameManager.gManager.savedPlayers [p.id].special = 10 + GameManager.gManager.savedPlayers [p.id].specialValue [0];
				}
				GameManager.gManager.GetComponent<AudioSource> ().Stop ();
				GameManager.gManager.enemiesAlerted = false;
				GameManager.gManager.nextScene = planetSelectionId;
				GameManager.gManager.loading = true;
				SceneManager.LoadScene (gameOverSceneId);
			}
			verifyEnemies ();
		}
	}
	/// <summary>
	/// Only the first player found pressing Pause is recorded. This method only ever pauses and
	/// never unpauses.
	/// </summary>
	void detectPause(){
		if (!canPause) {
			return;
		}
		bool pause = false;
		foreach (Rewired.Player player in ReInput.players.GetPlayers ()) {
			if (player.GetButtonDown("Pause")) {
				pausedPlayerId = player.id;
				pause = true;
				break;
			}
		}
		if (pause) {
			if (GameManager.gManager.paused == false) {
				GameManager.gManager.paused = true;
				// With timeScale at 0, Time.deltaTime reads 0, so the timers driven by it stop.
				Time.timeScale = 0;
				pauseContainer.SetActive (true); 
				PauseMenu p = pauseContainer.GetComponent<PauseMenu> ();
				if (p != null) {
					p.setPlayer (pausedPlayerId);
					p.StartSupMenu ();
				}
			}
		}
	}
	/// <summary>
	/// The index advances only when nothing was removed, because RemoveAt shifts the next enemy
	/// into slot i. Null entries are enemies already destroyed.
	/// </summary>
	void verifyEnemies(){
		for (int i = 0; i < enemies.Count;) {
			if (enemies [i] == null) {
				enemies.RemoveAt (i);
				continue;
			}

			if (Vector2.Distance (enemies [i].transform.position, GameManager.gManager.camara.transform.position) > destroyEnemiesInDistance) {
				// Only far enemies behind the scroll direction are removed. With goRight and the
				// camera at x 20, a far enemy at x 5 is destroyed and one at x 35 is kept.
				if (goRight) {
					if (enemies [i].transform.position.x < GameManager.gManager.camara.transform.position.x) {
						Destroy (enemies [i].gameObject);
						enemies.RemoveAt (i);
						continue;
					}
				}
				if (!goRight) {
					if (enemies [i].transform.position.x > GameManager.gManager.camara.transform.position.x) {
						Destroy (enemies [i].gameObject);
						enemies.RemoveAt (i);
						continue;
					}
				}
			}
			i++;
		}
	}

	/// <summary>
	/// Destroys each tracked enemy whose position is outside the camera's screen rectangle and
	/// keeps the ones on screen, dropping null entries as it goes.
	/// </summary>
	public void clearEnemies(){
		for (int i = 0; i < enemies.Count;) {

			if (enemies [i] == null) {
				enemies.RemoveAt (i);
				continue;
			}

			if(!GameManager.gManager.camara.screenRect.Contains(enemies[i].transform.position)){
				Destroy (enemies [i].gameObject);
				enemies.RemoveAt (i);
				continue;
			}

			i++;
		}
	}
	/// <summary>
	/// Always takes index 0, destroying it and removing it until the list is empty.
	/// </summary>
	public void clearAllEnemies(){
		while (enemies.Count > 0) {
			Destroy (enemies [0].gameObject);
			enemies.RemoveAt (0);
		}
	}

	/// <summary>
	/// A music changer set to start on chunk entry fires first. After that a battle chunk stops the
	/// chain, and a scroll chunk takes precedence over a plain chunk, so at most one BeginCol runs.
	/// This is called every frame for each overlapping collider.
	/// </summary>
	private void colChunk (RaycastHit2D rh) {
		MusicChanger m = rh.collider.gameObject.GetComponent<MusicChanger> ();
		if (m != null && m.startType == MusicChanger.StartType.OnChunkEnter) {
			m.startMusicChange ();
		}
		BattleChunk battle = rh.collider.gameObject.GetComponent<BattleChunk> ();
		if (battle != null) {
			return;
		}
		ScrollChunk sChunk = rh.collider.gameObject.GetComponent<ScrollChunk> ();
		if (sChunk != null) {
			sChunk.BeginCol ();
			return;
		}
		Chunk chunk = rh.collider.gameObject.GetComponent<Chunk> ();
		if (chunk != null) {
			chunk.BeginCol ();
		}
	}
	void OnTriggerEnter2D (Collider2D col) {
		// Receivers are optional; encloseEnemies is passed along with the message.
		col.gameObject.SendMessage ("CameraEnter", encloseEnemies, SendMessageOptions.DontRequireReceiver);
	}
	void OnTriggerExit2D (Collider2D col) {
		col.gameObject.SendMessage ("CameraExit", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Jump on the second input player joins; pressing it again leaves only when
	/// canDeactivatePlayer is set.
	/// </summary>
	void activatePlayer2(){
		if (!activated) {
			if (rePlayer2.GetButtonDown ("Jump")) {
				GameManager.gManager.activateSecondPlayer (true);
				activated = true;
			}
		} else {
			if (canDeactivatePlayer) {
				if (rePlayer2.GetButtonDown ("Jump")) {
					GameManager.gManager.activateSecondPlayer (false);
					activated = false;
				}
			}
		}
	}

	void startWaitForScore () {
		GameManager.gManager.cancelMovement = true;
		score = waitForScore;
	}

	/// <summary>
	/// After 4 s this calls Victory, shows stage clear and switches the music to not loop, then
	/// waitShowScore waits another 3.5 s.
	/// </summary>
	void waitForScore () {
		timeScore += Time.deltaTime;
		if (timeScore > 4) {
			GameManager.gManager.Victory ();
			timeScore = 0;
			if (stageClear != null) {
				stageClear.SetActive (true);
			}
			MusicChanger changer = this.GetComponent<MusicChanger> ();
			if (changer != null) {
				changer.startMusicChange ();
				changer.setLoop (false);
			}
			score = waitShowScore;
		}
	}
	void waitShowScore () {
		timeScore += Time.deltaTime;
		if (timeScore > 3.5f) {
			score = startShowScore;
		}
	}
	void startShowScore () {
		timeScore = 0;
		maxScore = 0;
		foreach (PlayerData p in GameManager.gManager.savedPlayers) {
			maxScore = Mathf.Max (maxScore, p.score);
		}
		// There is one panel per saved player. Its resting position is saved and the panel is
		// pushed 7 units right so showScore can slide it back.
		scorePos = new Vector2[GameManager.gManager.savedPlayers.Length];
		for (int i = 0; i < scorePos.Length; i++) {
			scorePos [i] = scoreUI[i].transform.position;
			scoreUI [i].transform.position += new Vector3 (7, 0);
			scoreUI [i].SetActive (true);
		}
		score = showScore;
	}
	void showScore(){
		timeScore += Time.deltaTime;
			for (int i = 0; i < scorePos.Length; i++) {
			// Panels start a quarter second apart. Each one lerps toward its rest with a factor
			// equal to the time since its own start, so it arrives once that passes 1.
			if (timeScore > 0.25f * i) {
				scoreUI[i].transform.position = Vector3.Lerp (scoreUI [i].transform.position, scorePos[i], timeScore - 0.25f * i);
			}
		}
		// Counting starts 1.5 s after the last panel's slot, which is 2.0 s with two players. s
		// grows by max(1, maxScore/4) per second, so maxScore 1000 gives 250 per second and
		// finishes about 4 s later.
		if (timeScore > 1.5f + 0.25f*scorePos.Length) {
			bool end = true;
			for (int i = 0; i < scorePos.Length; i++) {
				int s = (int)((timeScore-1.5f-0.25f*scorePos.Length)*Mathf.Max(1, maxScore/4));
				// Each text is capped at that player's own score. The sequence ends only once s
				// has reached every score.
				scoreText [i].text = Mathf.Min (GameManager.gManager.savedPlayers [i].score, s)+"";
				if (GameManager.gManager.savedPlayers [i].score > s) {
					end = false;
				}
			}
			if (end) {
				score = endLevel;
				timeScore = 0;
				deltaSound = 0;
			} else {
				deltaSound += Time.deltaTime;
				if (deltaSound > soundFrec) {
					// Subtracting soundFrec instead of zeroing keeps the tick rate steady when a
					// frame overshoots.
					deltaSound -= soundFrec;
					AudioManager.aManager.playSoundOnce (scoreSound);
				}
			}
		}
	}
	/// <summary>
	/// After 2.5 s it clears the level flags, stops the manager's audio and loads the loading scene
	/// with planet selection as the next scene.
	/// </summary>
	void endLevel () {
		timeScore += Time.deltaTime;
		if (timeScore > 2.5f) {
			GameManager.gManager.enemiesAlerted = false;
			GameManager.gManager.nextScene = planetSelectionId;
			GameManager.gManager.cancelMovement = false;
			GameManager.gManager.loading = true;
			GameManager.gManager.isShowScore = false;
			GameManager.gManager.GetComponent<AudioSource> ().Stop ();
			SceneManager.LoadScene (loadingSceneId);
		}
	}
}

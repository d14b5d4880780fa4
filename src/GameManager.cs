/*
 * Persistent singleton holding state shared across scenes: saved player data, the live player
 * objects, camera targets and shake, a seeded random stream and an enemy-alert cooldown. Awake
 * claims the static gManager, destroying any earlier one, survives scene loads, finds the main
 * camera and picks or keeps the seed. Players register through assignPlayer, which makes them
 * camera targets and shows or greys out the second-player UI according to how many savedPlayers
 * entries exist; activateSecondPlayer grows or shrinks that array at runtime. Save and Load move
 * one player's data to and from a binary file.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class GameManager : MonoBehaviour {

	[SerializeField]
	public PlayerData[] savedPlayers = new PlayerData[1];

	private BasicPlayer[] players = new BasicPlayer[2];

	public SceneObjectDatabase sceneObjectsDatabase;

	[HideInInspector]
	public LevelGen levelGenerator;

	public int numberResetAlert;
	public float timeResetAlert;

	private int savedChunkNumber;
	/// <summary>
	/// Starting at -40 lets the time condition pass early in a run when timeResetAlert is at most
	/// 40.
	/// </summary>
	private float savedChunkTime = -40f;

	[HideInInspector]
	public ProCamera2D camara;
	[HideInInspector]
	public ProCamera2DShake shake;
	[HideInInspector]
	public ProCamera2DTransitionsFX fx;

	public Upgrades UpgradesDatabase;

	private float shakeDelta = 0f;
	private Vector2 shakeStrength;

	public CameraManager cameraManager;

	public bool hasCameraOffset;
	public Vector2 offsetCamera;

	/// <summary>
	/// The getter returns false while loading, or once at least timeResetAlert seconds have passed
	/// since savedChunkTime and at least numberResetAlert false-sets were counted; setting true in
	/// that state resets both. With 3 and 20, three false-sets plus 20 s make it false, and a
	/// true-set starts a new cooldown.
	/// </summary>
	public bool enemiesAlerted{
		set {
			if (value) {
				if (Time.time - savedChunkTime >= timeResetAlert && savedChunkNumber >= numberResetAlert) {
					savedChunkNumber = 0;
					savedChunkTime = Time.time;
				}
			} else {
				savedChunkNumber++;
			}
		}
		get {
			if (loading)
				return false;
			else if (Time.time - savedChunkTime >= timeResetAlert && savedChunkNumber >= numberResetAlert)
				return false;
			else
				return true;
		}
	}

	private float spawnTime;

	[HideInInspector]
	public bool loading = false;
	[HideInInspector]
	public bool cancelMovement = false;
	[HideInInspector]
	public bool recalculatePlayerSpawn = false;

	public int forcedAction;

	public int seed;
	public int newSeedUsed;
	[HideInInspector]
	public int nextScene;

	[HideInInspector]
	public int chunckCount;


	[HideInInspector]
	public bool isShowScore;

	[HideInInspector]
	public bool paused;

	public float probCapSyveren = 40f;

	public bool recalculateSeed = true;

	public int multiplicador = 1;

	public int enemiesLimit = 10;

	public float maxVolume = 0.2f;



	#region gameManager
	public static GameManager gManager = null;

	void Awake(){

		Cursor.visible = false;
		Application.targetFrameRate = 30;

		if (gManager == null)
			gManager = this;
		else if (gManager != this) {
			Destroy (gManager.gameObject);
			gManager = this;
		}

		DontDestroyOnLoad(this.gameObject);

		camara = GameObject.Find ("Main Camera").GetComponent<ProCamera2D> ();

		// With recalculateSeed off, the inspector seed is kept, so the random stream repeats
		// between runs.
		if(recalculateSeed)
			seed = Random.Range (int.MinValue, int.MaxValue);

		newSeedUsed = seed;

		spawnTime = Time.time;

		multiplicador = Mathf.Clamp (multiplicador, 1, 32);
		// multiplicador is clamped to 1..32 and 0.15625 is 5/32, so the limit runs from 7
		// (multiplicador 1 to 6) up to 12 (multiplicador 32).
		enemiesLimit = (7 + (int)(0.15625f * multiplicador));
	}

	public void removePlayers(){

		// Removing index 0 until the list is empty clears every target, since each removal shifts
		// the rest down.
		while (camara.CameraTargets.Count > 0) {
			camara.RemoveCameraTarget (camara.CameraTargets [0].TargetTransform);
		}
	}

	public void assignPlayer(BasicPlayer bp, int id){
		// players has two slots, so id must be 0 or 1.
		players [id] = bp;

		// An id past the savedPlayers length means that player is not in the session: it is hidden
		// and the second-player portrait drops to half grey and half alpha.
		if (id >= savedPlayers.Length) {
			bp.gameObject.SetActive (false);
			CameraManager cm = camara.gameObject.GetComponent<CameraManager> ();
			if (cm == null) {
				Debug.Log ("NoCamMan");
				return;
			}
			if (cm.UI2Player != null) {
				cm.UI2Player.SetActive (false);
			}
			if (cm.portrait2Player != null) {
				cm.portrait2Player.GetComponent<UnityEngine.UI.Image>().color = new Color (0.5f, 0.5f, 0.5f, 0.5f);
			}
			if (cm.text2Player != null) {
				cm.text2Player.SetActive (true);
			}
		} else {
			//Camera Things
			if(savedPlayers[id].life >= 0){
				// Only a player whose saved life is zero or more becomes a camera target.
				camara.AddCameraTarget (bp.transform, 1f, 1f, 0f, new Vector2 (0f, 0f));
				if (hasCameraOffset) {
					camara.GetCameraTarget (bp.transform).TargetOffset = offsetCamera;
				}
			}

			// Player 0 leaves the second-player UI untouched.
			if (id == 0)
				return;

			CameraManager cm = camara.gameObject.GetComponent<CameraManager> ();
			if (cm == null) {
				Debug.Log ("NoCamMan");
				return;
			}
			if (cm.UI2Player != null) {
				cm.UI2Player.SetActive (true);
			}
			if (cm.portrait2Player != null) {
				cm.portrait2Player.GetComponent<UnityEngine.UI.Image>().color = new Color (1, 1, 1, 1);
			}
			if (cm.text2Player != null) {
				cm.text2Player.SetActive (false);
			}
		}
	}

	public int getRange(int ini, int fin){
		// Each draw reseeds the global Random with newSeedUsed and saves Random.seed afterwards as
		// the next seed, so the stream is tied to this field instead of whatever other code last
		// did with Random.
		Random.seed = newSeedUsed;
		int aux = Random.Range (ini,fin);
		newSeedUsed = Random.seed;
		return aux;
	}

	public float getRange(float ini, float fin){
		Random.seed = newSeedUsed;
		float aux = Random.Range (ini,fin);
		newSeedUsed = Random.seed;
		return aux;
	}

	public float getValue(){
		Random.seed = newSeedUsed;
		float aux = Random.value;
		newSeedUsed = Random.seed;
		return aux;
	}

	public void setNewSeed(){
		newSeedUsed = Random.seed = System.Environment.TickCount;
	}

	public void getUsedSeed(){
		Random.seed = newSeedUsed;
	}

	public bool probCapAppears(){
		// Draws a threshold from 0 to probCapSyveren divided by player count; with 40 and two
		// players a draw of 12 returns true once 12 s have passed since the last success, which
		// then resets the timer. This uses the global Random, not the seeded stream.
		float aux = Random.Range (0f, probCapSyveren / this.savedPlayers.Length);
		if (aux <= Time.time - spawnTime) {
			spawnTime = Time.time;
			return true;
		}
		return false;
	}

	public void setShake(Vector2 strength, float duration, int vibrato, float smoothness, float randomness){
		if (shake == null) {
			shake = camara.GetComponent<ProCamera2DShake>();
			if (shake == null)
				return;
		}
		// shakeStrength is kept so ShakeCamera can reapply it on each restart.
		shakeStrength = strength;
		shake.Strength = strength;
		shake.Duration = duration;
		shake.Vibrato = vibrato;
		shake.Smoothness = smoothness;
		shake.Randomness = randomness;
		shake.UseRandomInitialAngle = true;
	}

	public void setShake(Vector2 strength, float duration, int vibrato, float smoothness, float randomness, float angle){
		if (shake == null) {
			shake = gManager.camara.GetComponent<ProCamera2DShake>();
			if (shake == null)
				return;
		}
		shakeStrength = strength;
		shake.Strength = strength;
		shake.Duration = duration;
		shake.Vibrato = vibrato;
		shake.Smoothness = smoothness;
		shake.Randomness = randomness;
		shake.UseRandomInitialAngle = false;
		shake.InitialAngle = angle;
	}

	public void ShakeCamera(){
		if (shake == null) {
			shake = gManager.camara.GetComponent<ProCamera2DShake>();
			if (shake == null)
				return;
		}
		// Meant to run every frame: it restarts the shake each 0.5 s of accumulated time and keeps
		// the remainder; at 30 fps the 16th frame reaches 0.533 and leaves 0.033.
		shakeDelta += Time.deltaTime;
		if (shakeDelta > 0.5) {
			shakeDelta -= 0.5f;
			shake.Strength = shakeStrength;
			shake.StopShaking();
			shake.Shake();
		}		
	}

	public void forceShake(Vector2 strength){
		if (shake == null) {
			shake = camara.GetComponent<ProCamera2DShake>();
			if (shake == null) {
				Debug.Log ("No shake found");
				return;
			}
		}
		shake.Strength = strength;
		// Zeroing shakeDelta pushes the next periodic restart a full 0.5 s away; shakeStrength is
		// not changed, so later restarts go back to the setShake strength.
		shakeDelta = 0f;
		shake.StopShaking();
		shake.Shake();
	}

	public void activateSecondPlayer(bool b){
		if (b) {

			//data saving

			if (savedPlayers.Length < 2) {
				// The second data slot is created before the checks below, so the data exists even
				// when the player object cannot be shown yet.
				PlayerData[] auxpd = new PlayerData[2];
				auxpd[0] = savedPlayers[0];
				auxpd[1] = new PlayerData();
				savedPlayers = auxpd;

			}


			if (players == null || players.Length <= 1 || cancelMovement) {
				Debug.Log ("No te pillo el player");
				return;
			}
			if (players [1] != null) {
				players [1].setDead ();
				players [1].transform.position = players [0].transform.position;
				players [1].gameObject.SetActive (true);
			}
			CameraManager cm = camara.gameObject.GetComponent<CameraManager> ();
			if (cm != null) {
				if (cm.UI2Player != null) {
					cm.UI2Player.SetActive (true);
				}
				if (cm.portrait2Player != null) {
					cm.portrait2Player.GetComponent<UnityEngine.UI.Image>().color = new Color (1, 1, 1, 1);
				}
				if (cm.text2Player != null) {
					cm.text2Player.SetActive (false);
				}
			}
			// The target check avoids adding the same transform to the camera twice.
			if (players [1] != null && camara.GetCameraTarget (players [1].transform) == null)
				camara.AddCameraTarget (players [1].transform,1f,1f,0f,new Vector2(0f,0f));

		}else {
			if (savedPlayers.Length <= 1)
				return;

			// Shrinking keeps only player 0's data; slot 1's data is dropped.
			PlayerData[] auxpd = new PlayerData[1];
			auxpd [0] = savedPlayers [0];
			savedPlayers = auxpd;

			if (players == null || players.Length <= 1)
				return;
			players [1].gameObject.SetActive (false);
			CameraManager cm = camara.gameObject.GetComponent<CameraManager> ();
			if (cm != null) {
				if (cm.UI2Player != null) {
					cm.UI2Player.SetActive (false);
				}
				if (cm.portrait2Player != null) {
					cm.portrait2Player.GetComponent<UnityEngine.UI.Image>().color = new Color (0.5f, 0.5f, 0.5f, 0.5f);
				}
				if (cm.text2Player != null) {
					cm.text2Player.SetActive (true);
				}
			}
			if (camara.GetCameraTarget (players [1].transform) != null)
				camara.RemoveCameraTarget (players [1].transform);
		}
	}

	public void Victory(){
		foreach (BasicPlayer p in players) {
			p.anim.SetFloat ("Horizontal", 0f);
			p.anim.SetTrigger ("Victory");
		}
	}

	public void setPlayerY(float y){
		for (int i = 0; i < players.Length; i++) {
			// Spreads players evenly across the camera rect: x = xMin + width/(n+1)*(i+1), so with
			// two saved players and width 30 they sit at offsets 10 and 20; y is measured up from
			// the rect's bottom.
			players [i].transform.position = new Vector3 (camara.screenRect.xMin + camara.screenRect.width / (savedPlayers.Length + 1) * (i + 1),
				camara.screenRect.yMin + y, players [i].transform.position.z);
		}
	}

	public void Save(string name, PlayerData pd){
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
		Debug.Log ("Save at: " + Application.persistentDataPath + "/"+name+".dat");
		// File.Create overwrites any earlier save with the same name.
		System.IO.FileStream file = System.IO.File.Create (Application.persistentDataPath + "/"+name+".dat");
		PlayerSave data = new PlayerSave (pd);
		bf.Serialize (file, data);
		file.Close ();
	}

	/// <summary>
	/// Does nothing when the file is missing; id must index savedPlayers, and the finally closes
	/// the file even if deserializing or the cast throws.
	/// </summary>
	public void Load(string name, int id){
		if (System.IO.File.Exists (Application.persistentDataPath + "/"+name+".dat")) {
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
			System.IO.FileStream file = System.IO.File.Open (Application.persistentDataPath + "/"+name+".dat", System.IO.FileMode.Open);
			try {
				gManager.savedPlayers[id].getSavedData((PlayerSave)bf.Deserialize (file));
			} finally {
				file.Close ();
			}
		} 
	}
	#endregion
}

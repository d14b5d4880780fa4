/*
 * Runs a loading screen. On the first Update it flags GameManager as loading, spawns one randomly
 * chosen enemy group for display, and starts a coroutine that loads the next scene with activation
 * held back. Update animates the text and fades the text and enemies in until the coroutine sets
 * finishing, then fades them out. Near completion the coroutine resets each player's run stats,
 * waits, clears the loading flag and lets the scene activate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour {

	/// <summary>
	/// Set on the first Update so the setup block runs only once.
	/// </summary>
	private bool loadScene = false;
	[SerializeField]
	private int scene;
	[SerializeField]
	private Text loadingText;
	[SerializeField]
	SceneObject[] loadingGokhans;

	private List<GameObject> gokhans;

	private float fadeIn = 0;
	private float fadeOut = 0;

	private bool finishing = false;

	// Update is called once per frame
	void Update () {
	
		if (!loadScene) {
			loadScene = true;
			
			if(GameManager.gManager != null)
			{
				GameManager.gManager.loading = true;
			}

			// Integer Random.Range excludes the max, so r is a valid index when the array has at
			// least one entry.
			int r = Random.Range(0, loadingGokhans.Length);
			gokhans = loadingGokhans [r].spawnEnemies ();
			foreach(GameObject go in gokhans)
			{

				go.SendMessage("toWhite", SendMessageOptions.DontRequireReceiver);
				go.SendMessage("toAlpha", 0, SendMessageOptions.DontRequireReceiver);
				
				FootEnemy foot = go.GetComponent<FootEnemy>();
				// Disabling the FootEnemy component stops its Update from running.
				foot.enabled = false;
				
			}

			if(GameManager.gManager != null)
			{
				scene = GameManager.gManager.nextScene;
			}
			loadingText.text = "Loading";
			StartCoroutine (LoadNewScene ());
		}

		if (loadScene) {
			// The length is int(7.5 + [0, 3.49)), so 7 to 10, cycling through "Loading" to
			// "Loading..." about every 1.16 seconds.
			loadingText.text = "Loading...".Substring (0, (int)(7.5f + Mathf.Repeat (Time.time*3, 3.49f)));
			
			if(!finishing)
			{
				fadeIn = Mathf.Clamp(fadeIn+Time.deltaTime,0,1);
				loadingText.color = new Color(loadingText.color.r,loadingText.color.g,loadingText.color.b,fadeIn);
				
				foreach(GameObject go in gokhans)
				{
					
					go.SendMessage("toAlpha",fadeIn, SendMessageOptions.DontRequireReceiver);
					
				}
			}else
			{
				fadeOut = Mathf.Clamp(fadeOut+Time.deltaTime,0,1);
				loadingText.color = new Color(loadingText.color.r,loadingText.color.g,loadingText.color.b,1-fadeOut);

				foreach(GameObject go in gokhans)
				{
					
					go.SendMessage("toAlpha",1-fadeOut, SendMessageOptions.DontRequireReceiver);
					
				}
			}
		}
	}

	IEnumerator LoadNewScene()
	{
		
		yield return new WaitForSeconds(3f);
		
		AsyncOperation async = SceneManager.LoadSceneAsync(scene);
		async.allowSceneActivation = false;
		
		// With activation disabled, Unity holds progress at 0.9, so waiting for 0.89 detects that
		// loading has finished.
		while(async.progress < 0.89)
		{
			yield return null;
		}
		finishing = true;

		if (GameManager.gManager != null) {
			foreach(PlayerData pd in GameManager.gManager.savedPlayers)
			{
				pd.weapon1 = 0;
				pd.weapon2 = 0;
				pd.life = pd.maxLife;
				pd.ammo1 = 0;
				pd.ammo2 = 0;
				pd.selectedWeapon = 0;
				pd.credits = pd.tempCredits + pd.score/1000;
				pd.score = 0;
				pd.tempCredits = 0;
				pd.special = GameManager.gManager.savedPlayers[pd.id].special = 10 + GameManager.gManager.savedPlayers[pd.id].specialValue[0];
			}
		}

		// The extra second lets fadeOut reach 1, so the fade-out finishes before the scene
		// activates.
		yield return new WaitForSeconds(1f);
		if (GameManager.gManager != null) {
			GameManager.gManager.loading = false;
		}
		async.allowSceneActivation = true;

	}
}

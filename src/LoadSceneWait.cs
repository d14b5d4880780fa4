/*
 * Waits waitTime seconds, starts the camera exit transition, then waits transitionTime more. It
 * then sets the game manager's next scene to planetSceneId and loads the loading scene. Update
 * calls the current step, a delegate that each step replaces.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneWait : MonoBehaviour {

	public float waitTime;
	public float transitionTime;
	public int planetSceneId;
	public int loadingSceneId;

	public Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTransitionsFX fx;

	private delegate void State();
	private float deltaTime;

	private State currentAction;

	// Use this for initialization
	void Start () {
		currentAction = waitTransitionTime;
	}
	
	// Update is called once per frame
	void Update () {
		currentAction ();
	}

	void waitTransitionTime(){
		deltaTime += Time.deltaTime;
		if (deltaTime >= waitTime) {
			fx.TransitionExit ();
			deltaTime = 0;
			currentAction = waitExit;
		}
	}
	void waitExit(){
		deltaTime += Time.deltaTime;
		if (deltaTime >= transitionTime) {
			GameManager.gManager.nextScene = planetSceneId;
			SceneManager.LoadScene (loadingSceneId);
		}
	}
}

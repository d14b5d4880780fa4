/*
 * Keeps a pool of child AudioSources and plays each clip on the first idle one, either once or
 * looped. Awake makes this the static instance, destroying the object of any earlier instance, and
 * then fills the pool. Both play methods return null when every source is busy.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {

	public int numberOfSources;

	public static AudioManager aManager = null;

	AudioSource[] sources = new AudioSource[0];

	void Awake(){
		//Singleton
		if (aManager == null)
			aManager = this;
		else if(aManager != this){
			Destroy (aManager.gameObject);
			aManager = this;
		}
		// With numberOfSources at zero or less, the pool stays empty.
		if (sources.Length < numberOfSources) {
			sources = new AudioSource[numberOfSources];
			for (int i = 0; i < sources.Length; i++) {
				GameObject aux = new GameObject ();
				aux.transform.SetParent (this.transform);
				sources [i] = aux.AddComponent<AudioSource> ();
			}
		}
	}
	public AudioSource playSoundOnce(AudioClip clip){
		AudioSource aS = null;
		for (int i = 0; i < sources.Length; i++) {
			if (!sources [i].isPlaying) {
				aS = sources [i];
				aS.clip = clip;
				aS.loop = false;
				aS.Play ();
				break;
			}
		}
		return aS;
	}
	public AudioSource playSoundLooped(AudioClip clip){
		AudioSource aS = null;
		for (int i = 0; i < sources.Length; i++) {
			if (!sources [i].isPlaying) {
				aS = sources [i];
				aS.clip = clip;
				aS.loop = true;
				aS.Play ();
				break;
			}
		}
		return aS;
	}
}

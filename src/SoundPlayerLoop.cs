using UnityEngine;

public class SoundPlayerLoop : MonoBehaviour {

	public SpriteRenderer spr;
	public AudioClip sound;
	AudioSource aSource;

	// Update is called once per frame
	void Update () {
		// Holds one looped source while visible.
		if(spr.isVisible)
		{
			if(aSource == null)
				aSource = AudioManager.aManager.playSoundLooped(sound);
		}
		else
		{
			if(aSource!=null)
			{
				// loop is cleared as well so the pooled source is not handed out still looping.
				aSource.Stop();
				aSource.loop = false;
				aSource = null;
			}
		}
	}
}

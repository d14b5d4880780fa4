/*
 * Plays one random clip from the `listN`-th category once through AudioManager.
 */
using UnityEngine;

public class SoundPlayerRandom : MonoBehaviour {
	[System.Serializable]
	public class RSound
	{
		public string soundsCategory;
		public AudioClip[] rSounds;
	}
	public RSound[] rSounds;
	void PlayRandomSound(int listN)
	{
		if(rSounds.Length > 0)
		{
			// `Random.Range` with int arguments excludes the maximum, so index runs from 0 to
			// Length-1.
			int index = Random.Range(0,rSounds[listN].rSounds.Length);
			AudioManager.aManager.playSoundOnce(rSounds[listN].rSounds[index]);
		}
	}
}

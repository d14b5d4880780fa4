/*
 * Plays `audioClips[i]` once through AudioManager, ignoring out-of-range indices.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour {
	public AudioClip[] audioClips;
	
	void PlaySound(int i)
	{
		if(i >= audioClips.Length || i < 0)
			return;
		
		AudioManager.aManager.playSoundOnce(audioClips[i]);
	}
}

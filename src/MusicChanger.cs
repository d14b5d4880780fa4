/*
 * Switches the GameManager's shared AudioSource to newClip, once per component. It either fades
 * out the current track, swaps clips and fades in, or jumps straight to full volume for
 * AtBegining. startMusicChange is the single entry point, guarded by begin; it runs from Start,
 * from a player entering the trigger, or from an outside call for the other start types. The
 * process coroutine drives fadeOut and fadeIn one frame at a time, with both scaled by maxVolume.
 */
using UnityEngine;
using System.Collections;

public class MusicChanger : MonoBehaviour {

	public enum StartType {WaitCall, AtBegining, OnTriggerEnter, OnChunkEnter}

	public AudioClip newClip;

	public float changeDeltaMultiplicator = 1;
	public float changeLimitMultiplicator = 0.05f;

	public float waitTime;
	float timeCount;

	public StartType startType;

	AudioClip prevClip;
	AudioSource source;

	float audio1Volume = 1;
	float audio2Volume;

	bool track2Playing;
	bool begin;

	float maxVolume {
		get {
			return GameManager.gManager.maxVolume;
		}
	}

	void Start () {
		if (startType == StartType.AtBegining) {
			startMusicChange();
		}
	}

	void OnTriggerEnter2D (Collider2D col) {
		if (begin || col.GetComponent<BasicPlayer>() == null || startType != StartType.OnTriggerEnter)
			return;
		else
			startMusicChange();
	}

	public void startMusicChange () {
		if (begin)
			return;
	
		begin = true;

		source = GameManager.gManager.GetComponent<AudioSource>();	//this can be changed on any chunk
		source.loop = true;

		// begin stays true on this early return, so a component whose clip is already playing
		// never changes the music later.
		if (source.clip == newClip && source.isPlaying)
			return;

		prevClip = source.clip;

		// The fade-out counts down from maxVolume rather than from the source's current volume.
		audio1Volume = maxVolume;
		
		StartCoroutine(process());
	}

	public void setLoop (bool b) {
		source.loop = b;
	}

IEnumerator process () {

		// Skipped for AtBegining or for a quiet source. With a multiplier of 1 and a limit of
		// 0.05, the fade takes about 0.95 s.
		if (source.isPlaying && source.volume > maxVolume * changeLimitMultiplicator && startType != StartType.AtBegining ) {
			while (fadeOut()) {
				yield return null;
			}
		}
	
		if (newClip == null) {

			// A null clip means silence: the volume is zeroed and the component disabled.
			source.volume = 0;
			this.enabled = false;

		}
		else {

			if (!source.isPlaying) {
				source.Play();
			}
			track2Playing = true;
			
			source.clip = newClip;
			source.Play();

		
			if (startType == StartType.AtBegining) {
				audio2Volume = maxVolume;
				source.volume = audio2Volume;
			}
			else {
				while (fadeIn()) {
					yield return null;
				}
			}
		
		}
		

		
	}

	bool fadeIn () {
		if (audio2Volume < maxVolume) {
			// audio2Volume starts at 0, so with a multiplier of 1 the fade-in lasts about one
			// second; reaching maxVolume disables the component.
			audio2Volume = Mathf.Clamp(audio2Volume + Time.deltaTime * changeDeltaMultiplicator * maxVolume, 0, maxVolume);
			source.volume = audio2Volume;
			return true;
		}
		else {
			this.enabled = false;
			return false;
		}
	}

	bool fadeOut () {

		if (audio1Volume > maxVolume * changeLimitMultiplicator) {
			audio1Volume = Mathf.Clamp(audio1Volume - Time.deltaTime * changeDeltaMultiplicator * maxVolume, 0, maxVolume);
			source.volume = audio1Volume;
			return true;
		}

		return false;
	}
}

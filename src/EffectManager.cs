/*
 * Builds a pool of inactive effect objects at startup and hands them out on request. Awake makes
 * this instance the static eManager, destroying the GameObject of any earlier one, then
 * instantiates each database entry's prefab as many times as its instances count, tagging every
 * copy with the entry's index as its id. The ActivateEffect overloads take the first inactive copy
 * with the requested id, restart it, place it and switch it on. The pool never grows after Awake,
 * so when every copy of an id is active a request returns null or does nothing.
 */
using UnityEngine;

public class EffectManager : MonoBehaviour {

	public static EffectManager eManager;

	public EffectsDatabase database;

	public EffectMan[] effects;

	void Awake(){
		if (eManager == null)
			eManager = this;
		else if (eManager != this) {
			// The earlier manager's whole GameObject goes, pool included, and the newest instance
			// takes over with its own copies.
			Destroy (eManager.gameObject);
			eManager = this;
		}

		for (int j = 0; j < database.effects.Length; j++) {
			for (int i = 0; i < database.effects [j].instances; i++) {
				// Grows the array by one slot per copy, copying old entries each time; entries
				// with 3 and 2 instances end as five slots with ids 0,0,0,1,1, after any entries
				// that effects already held.
				EffectMan[] auxEM = effects;
				effects = new EffectMan[auxEM.Length + 1];

				for (int k = 0; k < auxEM.Length; k++) {
					effects [k] = auxEM [k];
				}

				effects [auxEM.Length] = new EffectMan ();
				effects [auxEM.Length].id = j;
				effects [auxEM.Length].g = Instantiate (database.effects [j].effect);
				effects [auxEM.Length].g.transform.SetParent (this.transform);
				// Copies start inactive, and activeSelf being false is what marks a copy as free.
				effects [auxEM.Length].g.SetActive (false);
				effects [auxEM.Length].effect = effects [auxEM.Length].g.GetComponent<Effect> ();
				effects [auxEM.Length].effect.parent = this.transform;
			}
		}
	}

	public GameObject ActivateEffect(int id, Vector3 position){
		for (int i = 0; i < effects.Length; i++) {
			// Entries whose object or Effect component is gone are passed over instead of handed
			// out.
			if (effects [i].effect == null || effects [i].g == null) {
				continue;
			}
			if (effects [i].id == id && !effects [i].g.activeSelf) {
				effects [i].effect.restartEffect ();
				effects [i].g.transform.position = position;
				effects [i].g.transform.eulerAngles = new Vector3 (effects [i].g.transform.eulerAngles.x, effects [i].g.transform.eulerAngles.y, effects [i].g.transform.eulerAngles.z);
				effects [i].g.SetActive (true);
				return effects [i].g;
			}
		}

		return null;
	}

	public GameObject ActivateEffect(int id, Vector3 position, float angle){
		for (int i = 0; i < effects.Length; i++) {
			if (effects [i].effect == null || effects [i].g == null) {
				continue;
			}
			if (effects [i].id == id && !effects [i].g.activeSelf) {
				effects [i].effect.restartEffect ();
				effects [i].g.transform.position = position;
				// Only the z rotation is replaced, turning the effect by angle degrees about the
				// view axis.
				effects [i].g.transform.eulerAngles = new Vector3 (effects [i].g.transform.eulerAngles.x, effects [i].g.transform.eulerAngles.y, angle);
				effects [i].g.SetActive (true);
				return effects [i].g;
			}
		}

		return null;
	}

	public void ActivateEffect(int id, Vector3 position, Transform tr){
		for (int i = 0; i < effects.Length; i++) {
			if (effects [i].effect == null || effects [i].g == null) {
				continue;
			}
			if (effects [i].id == id && !effects [i].g.activeSelf) {
				// The Effect keeps the manager as its parent field while the object itself is
				// parented under tr after activation, keeping the world position set above and
				// following tr from then on.
				effects [i].effect.parent = this.transform;
				effects [i].effect.restartEffect ();
				effects [i].g.transform.position = position;

				effects [i].g.transform.eulerAngles = new Vector3 (effects [i].g.transform.eulerAngles.x, effects [i].g.transform.eulerAngles.y, effects [i].g.transform.eulerAngles.z);


				effects [i].g.SetActive (true);
				effects [i].g.transform.SetParent (tr);
				break;
			}
		}
	}

	/// <summary>
	/// Puts every copy back under the manager and ends it, so copies attached to other transforms
	/// are reclaimed.
	/// </summary>
	public void recoverEffects(){
		for (int i = 0; i < effects.Length; i++) {
			if (effects [i].effect == null || effects [i].g == null) {
				continue;
			}
			effects [i].effect.transform.parent = this.transform;
			effects [i].effect.EndEffect ();
		}
	}

	[System.Serializable]
	public class EffectMan{
		public int id;
		public GameObject g;
		public Effect effect;
	}
}

/*
 * Flashes a group of sprites when damaged by overriding the shader's hue, saturation and value
 * floats on each renderer's material. After timeDiference seconds it restores the values cached in
 * Start, and it forwards the damage to damageReceiver by message. Start must run before Damage,
 * because the restore arrays are built there.
 */
using UnityEngine;

public class MultipleColorizer : MonoBehaviour {

	public SpriteRenderer[] spriteRenderers;
	public GameObject damageReceiver;

	bool colorize;
	float timer;
	float[] initialHue;
	float[] initialSaturation;
	float[] initialValue;
	public float _hueShift = 3;
	public float _saturation = 2;
	public float _value = 1.2f;
	float timeDiference = 0.1f;
	
	void Start () {
		initialHue = new float[spriteRenderers.Length];
		initialSaturation = new float[spriteRenderers.Length];
		initialValue = new float[spriteRenderers.Length];
		for (int i = 0; i < spriteRenderers.Length; i ++) {
			initialHue[i] = spriteRenderers[i].material.GetFloat("_HueShift");
			initialSaturation[i] = spriteRenderers[i].material.GetFloat("_Sat");
			initialValue[i] = spriteRenderers[i].material.GetFloat("_Val");
		}
	}

	void Update () {
		if (colorize) {
			timer += Time.deltaTime;
			// Damage does not reset timer, so a second hit 0.05 s into a 0.1 s flash is restored
			// only 0.05 s later.
			if (timer >= timeDiference) {
				timer = 0;
				for (int i = 0; i < spriteRenderers.Length; i ++) {
					spriteRenderers[i].material.SetFloat("_HueShift",initialHue[i]);
					spriteRenderers[i].material.SetFloat("_Sat",initialSaturation[i]);
					spriteRenderers[i].material.SetFloat("_Val",initialValue[i]);
				}
				colorize = false;
			}
		}
	}

	protected virtual void Damage (int damage) {
		
		colorize = true;
		for (int i = 0; i < spriteRenderers.Length; i ++) {
			spriteRenderers[i].material.SetFloat("_HueShift", _hueShift);
			spriteRenderers[i].material.SetFloat("_Sat",_saturation);
			spriteRenderers[i].material.SetFloat("_Val", _value);
		}
		if (damageReceiver != null) {
			// SendMessage looks up the handler by name, so the receiver needs a Damage method that
			// takes the int.
			damageReceiver.SendMessage("Damage", damage);
		}
	}

	public void setDamageId (int i) {
		damageReceiver.SendMessage("setDamageId", i);
	}

	/// <summary>
	/// Disabling stops Update while the sprite is off screen, so a pending restore waits until the
	/// sprite is visible again.
	/// </summary>
	void OnBecameInvisible () {
		this.enabled = false;
	}

	void OnBecameVisible () {
		this.enabled = true;
	}
}

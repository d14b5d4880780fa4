/*
 * Shows a slider's value as text in t1 when setValue is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class Value : MonoBehaviour {
	public Text t1;

	public void setValue(Slider slider) {
		t1.text = slider.value + string.Empty;
	}
}

/*
 * Every physics step while enabled, sends a Damage of 4000 to any collider in `kills` that stays
 * inside this trigger.
 */
using UnityEngine;
using ExtensionMethods;

public class DieZone : MonoBehaviour {

	public LayerMask kills;
	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerStay2D (Collider2D other)
	{
		if(!this.enabled)
			return;

		if(kills.IsInLayerMask(other.gameObject))
		{
			other.SendMessage("Damage", 4000 ,SendMessageOptions.DontRequireReceiver);
		}
	}
}

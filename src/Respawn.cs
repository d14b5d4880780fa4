using UnityEngine;

public class Respawn : MonoBehaviour {
	
	
	public GameObject init;

	[HideInInspector]
	public BasicPlayer player;
	
	
	public void setPosition (Vector3 nPos) {
		// Moves the marker so that its init object lands on nPos, keeping their offset.
		Vector3 prevDist = init.transform.position - transform.position;
		
		transform.position = nPos - prevDist;
		
		
	}
	public void destroySelf () {
		
		Destroy(gameObject);
		
	}
	public void activatePlayer () {
		player.reactivate();
	}
	
	
	
}

/*
 * Creates inactive copies of each bullet prefab from the database at Awake, then reuses them by
 * activating a free copy on request. The list index equals the database id, so an id with no
 * prefab still gets an empty entry and later ids stay aligned. getBullet moves and rotates the
 * first inactive copy, activates it, then messages it to set its flip and begin. It returns null
 * for an id past the list or an exhausted pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletManager : MonoBehaviour {

	[System.Serializable]
	public class BulletInstances{
		[HideInInspector]
		public List<GameObject> instances;

		public BulletInstances(){
			instances = new List<GameObject> ();
		}
	}

	[SerializeField]
	private BulletsDatabase database;

	[HideInInspector]
	public List<BulletInstances> bullets;
	public static BulletManager bManager = null;

	void Awake(){
		//Singleton
		if (bManager == null)
			bManager = this;
		else if(bManager != this){
			Destroy (bManager.gameObject);
			bManager = this;
		}
		bullets = new List<BulletInstances> ();
		for (int i = 0; i < database.getNumbersOfIds (); i++) {
			BulletInstances bI = new BulletInstances();

			GameObject g = database.getBullet (i);

			if (g == null) {
				bullets.Add (bI);
				continue;
			}

			int n = database.getNumberOfInstances (i);
			for (int j = 0; j < n; j++) {
				GameObject aux = Instantiate(g);
				aux.transform.SetParent (this.transform);
				aux.SetActive(false);
				bI.instances.Add (aux);
			}

			bullets.Add(bI);
		}
	}

	public GameObject getBullet(int id, Vector3 position, float angle, bool flip){
		
		if (id >= bullets.Count) {
			return null;
		}

		foreach (GameObject g in bullets[id].instances) {
			// A copy counts as free only while it is inactive, so a bullet rejoins the pool once
			// it is deactivated.
			if (g.activeInHierarchy == false) {
				
				g.transform.position = position;
				g.transform.eulerAngles = new Vector3 (g.transform.eulerAngles.x, g.transform.eulerAngles.y, angle);
				g.SetActive (true);
				g.SendMessage ("setFlip", flip, SendMessageOptions.DontRequireReceiver);
				g.BroadcastMessage("Begin", SendMessageOptions.DontRequireReceiver);

				return g;
			}
		}

		return null;
	}
}

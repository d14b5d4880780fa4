/*
 * Spawns a group from the game manager's scene object database when Begin is called, chosen by
 * category, width and level, and tracks what was spawned. An immediate point spawns the whole
 * group inside Begin. A sequential point takes one result per frame from the scene object until it
 * stops updating. Each enemy gets the multiplier and is added to both this point's list and the
 * camera manager's enemy list. When a replacement object is set, it is spawned instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPoint : MonoBehaviour
{
	public SpawnType spawnType;
	public SceneObjectDatabase.TypeCategory typeCategory;
	public SceneObjectDatabase.BiomeCategory biomeCategory;
	public SceneObjectDatabase.PlaceCategory placeCategory;
	[HideInInspector]
	public int lvl;
	public int width;
	public float angle;
	public bool drawWidthOnScreen;

	private SceneObject actualSpawn;
	private bool begin;
	/// <summary>
	/// begin and end together give the state: idle or finished is (false, true), spawning is (true,
	/// false) and replaced is (true, true).
	/// </summary>
	private bool end = true;
	[HideInInspector]
	public List<GameObject> spawnedObjects;
	public int enemyCount{
		get{
			// Zero until Start creates the list.
			return (spawnedObjects != null)?spawnedObjects.Count:0;
		}
	}
	private List<int> selectedObjects;

	private bool spawnCaptain;
	[HideInInspector]
	public int multiplier;
	private int chunkId;
	public GameObject replaceSceneObject;

	public enum SpawnType{
		immediate,
		sequential
	}

	void OnDrawGizmos () {
		if (!drawWidthOnScreen) {
			return;
		}
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere (this.transform.position, 0.5f);
		Gizmos.color = Color.green;
		// The line spans half of width in world units, rotated by angle; width 8 draws a 4-unit
		// line centred on the point.
		Gizmos.DrawLine(
			this.transform.position + Quaternion.Euler(0,0,angle) * new Vector3(-0.25f*width,0), 
			this.transform.position + Quaternion.Euler(0,0,angle) * new Vector3(0.25f*width,0)
		);
	}

	void Start () 
	{
		spawnedObjects = new List<GameObject> ();
		selectedObjects = new List<int> ();
	}

	void Update () 
	{
		if (spawnedObjects.Count > 0) {
			for (int i = 0; i < spawnedObjects.Count; i++) {
				if (spawnedObjects [i] == null) {
					spawnedObjects.RemoveAt (i);
				}
			}
		}
		// Spawning steps run only between a Begin that found a scene object and the end of
		// spawning.
		if (!begin || end) {
			return;
		}
		if (spawnType == SpawnType.sequential) {
			spawningSequential ();
		}
		if (spawnType == SpawnType.immediate) {
			spawningImmediate ();
		}
	}

	void spawningImmediate()
	{
		if(actualSpawn != null){
			List <GameObject> spawned = actualSpawn.spawnEnemies();
			for(int i = 0; i < spawned.Count; i++){
				spawned [i].SendMessage ("setMultiplier", multiplier, SendMessageOptions.DontRequireReceiver);
			}
			// Only the first FootEnemy is offered to spawnCap, and spawnCaptain is cleared
			// afterwards, so this happens at most once per Begin.
			if (spawnCaptain) {
				for (int i = 0; i < spawned.Count; i++) {
					if (spawned [i].GetComponent<FootEnemy> () != null) {
						bool end = false;
						// spawnCap is retried while it returns a ProhSyveren and this chunk is the
						// last one. A ProhSyveren result is always dropped from the list (set to
						// null), so it is not tracked as a group enemy.
						do {
							spawned [i] = actualSpawn.spawnCap (spawned [i]);
							ProhSyveren g = spawned [i].GetComponent<ProhSyveren> ();
							if (g != null) {
								if (chunkId < GameManager.gManager.levelGenerator.chunks.Count - 1) {
									g.chunkId = chunkId;
									end = true;
								}
								spawned [i].SendMessage ("setMultiplier", multiplier, SendMessageOptions.DontRequireReceiver);
								spawned [i] = null;
							} else {
								end = true;
							}
						} while(!end);
						if (spawned [i] != null) {
							spawned [i].SendMessage ("setMultiplier", multiplier, SendMessageOptions.DontRequireReceiver);
						}
						spawnCaptain = false;
						break;
					}
				}
			}
			// A slot nulled above is still added as null. Update here and verifyEnemies both drop
			// null entries.
			spawnedObjects.AddRange (spawned);
			GameManager.gManager.cameraManager.enemies.AddRange(spawned);
			// Destroying the component removes only the SceneObject, not its GameObject.
			Destroy(actualSpawn);
		}
		// begin false with end true lets a later Begin run again.
		begin = false;
		end = true;
	}
	void spawningSequential()
	{
		// A null result adds nothing. Once isUpdating is false the point finishes and drops the
		// scene object component.
		if (actualSpawn.isUpdating ()) {
			GameObject spawned = actualSpawn.UpdateSequential ();
			if (spawned != null && spawnCaptain && spawned.GetComponent<FootEnemy>() != null) {
					bool end = false;
					do {
						spawned = actualSpawn.spawnCap (spawned);
						ProhSyveren g = spawned.GetComponent<ProhSyveren> ();
						if (g != null) {
							if (chunkId < GameManager.gManager.levelGenerator.chunks.Count - 1) {
								g.chunkId = chunkId;
								end = true;
							}
							spawned = null;
						} else {
							end = true;
						}
					} while(!end);
					spawnCaptain = false;
			}
			if(spawned != null){
				spawned.SendMessage ("setMultiplier", multiplier, SendMessageOptions.DontRequireReceiver);
				spawnedObjects.Add (spawned);
				GameManager.gManager.cameraManager.enemies.Add (spawned);
			}
		}
		else{
			begin = false;
			end = true;
			Destroy (actualSpawn);
		}
	}

	/// <summary>
	/// Ignored while begun. spawnCap asks for one captain, and chunkId is compared with the last
	/// chunk index of the level generator.
	/// </summary>
	public void Begin (bool spawnCap, int chunkId)
	{
		if(begin)
			return;
		this.chunkId = chunkId;
		if (replaceSceneObject != null) {
			// Both flags true keep Update idle and block further Begin calls, so the replacement
			// is spawned only once.
			begin = true;
			end = true;
			GameObject g = Instantiate (replaceSceneObject, this.transform.position, Quaternion.identity);
			g.BroadcastMessage ("Begin", SendMessageOptions.DontRequireReceiver);
			spawnedObjects.Add (g);
			return;
		}
		spawnCaptain = spawnCap;
		begin = true; 
		end = false;
		SceneObject spawn = GameManager.gManager.sceneObjectsDatabase.getSceneObject(typeCategory, biomeCategory, placeCategory, width, lvl);
		if (spawn != null) {
			actualSpawn = Instantiate (spawn, this.transform.position, Quaternion.identity);
			actualSpawn.transform.eulerAngles = new Vector3 (0, 0, angle);
			actualSpawn.gameObject.SetActive (true);
			// A sequential scene object gets the multiplier before it begins, while an immediate
			// one's enemies get it one by one in spawningImmediate.
			if (spawnType == SpawnType.sequential) {
				actualSpawn.multiplier = multiplier;
				actualSpawn.Begin ();
			}
			if (spawnType == SpawnType.immediate) {
				spawningImmediate ();
			}
		} else {
			// When nothing matches, the point ends with nothing spawned.
			begin = false;
			end = true;
			Debug.Log ("No SceneObject(lvl: "+lvl+"): "+getName(this.transform.parent, this.gameObject.name));
		}
	}
	/// <summary>
	/// Builds a path from the nearest ancestor that has a Chunk down to this object, such as "A
	/// -&gt; B -&gt; C". Without such an ancestor, every parent up to the root is included.
	/// </summary>
	private string getName(Transform t, string s){
		if (t != null) {
			if (t.GetComponent<Chunk>() != null) {
				return t.name + " -> " + s;
			} else {
				return getName (t.parent, t.name + " -> " + s);
			}
		}else {
			return s;
		}
	}

	/// <summary>
	/// Only while spawning: pause(true) clears begin so Update stops stepping, and pause(false)
	/// sets it again.
	/// </summary>
	public void pause(bool b){
		if (!end) {
			begin = !b;
		}
	}

	public bool isFinish(){
		// True before any Begin, after spawning ends and while a running spawn is paused; false
		// after a replacement.
		return !begin;
	}
	public bool areEnemiesAlive(){
		// Update drops destroyed entries from the list, and a replacement object counts here as
		// well.
		return spawnedObjects.Count > 0;
	}
}

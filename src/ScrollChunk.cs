/*
 * Drives a scrolling section: once begun, a camera influence object moves along the cameraRail
 * waypoints and ScrollObject is moved by the same step. Each rail index also picks a speed, a
 * spawn list, a repeat rule and a limit from parallel lists, so each of those lists needs an entry
 * for every rail point. When the rail point behind the camera has been on screen and leaves it
 * while its rule still allows, doRepeat shifts the container and the influence object by one
 * segment so that stretch plays again. setVel scales the speed and can reverse it, and castDrop
 * spawns items at a fixed interval.
 */
using UnityEngine;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using System;

public class ScrollChunk : Chunk {

	[Header("Objetos de scroll")]
	public ProCamera2DTriggerInfluence influence;
    public GameObject ScrollObject;
	public Vector3 railOffset;
	/// <summary>
	/// Index of the rail point the influence object is moving toward.
	/// </summary>
	int indRail;
	/// <summary>
	/// Signed speed factor from setVel; its sign picks the direction and its absolute value scales
	/// velocity.
	/// </summary>
	float velOffset;
	/// <summary>
	/// True while moving toward higher rail indices.
	/// </summary>
	bool advance;
	bool cameraCol = false;
	/// <summary>
	/// Progress toward the current limit in value: seconds for Time, counted spawn triggers for the
	/// other rules; reset when a rail point is reached.
	/// </summary>
	float valueInd;
    public float vMagnitude;
    /// <summary>
    /// Set once the trailing rail point has entered the camera view; a repeat fires only after it
    /// has left again.
    /// </summary>
    public bool repeatPointEntered;
    [HideInInspector]
    public GameObject container;
    public List<chunkParts> ChunkParts = new List<chunkParts>();
	public List<Transform> cameraRail = new List<Transform>();
	public List<ScrollType> scrollType = new List<ScrollType>();
	public List<float> value = new List<float>();
	public List<SpawnList> spawnList = new List<SpawnList>();
	public List<float> velocity = new List<float>();
    public List<DropItem.Drop> drop;
    public float totalDropTime;
    float dropTime;

	[Serializable]
	public class chunkParts{
		public GameObject terrain;
		public Transform initialPoint;
		public Transform finalPoint;
	}

    [Serializable]
    public class SpawnList{
        public List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
    }

	public enum ScrollType{
		NoRepeats = 0,
		Time,
		Battles,
        Number,
        Infinite
	}

	/// <summary>
	/// Draws the rail with railOffset applied: green links between points, red for a point whose
	/// next entry is missing, and red for the last point.
	/// </summary>
	private void OnDrawGizmosSelected ()
	{
        base.OnDrawGizmosSelected();
		Gizmos.color = Color.green;
		if (influence != null) {
			Gizmos.DrawWireSphere (influence.transform.position, 0.05f);
			if (cameraRail.Count > 0 && cameraRail[0] != null) {
				Gizmos.DrawLine (influence.transform.position, cameraRail [0].position + railOffset);
				Gizmos.DrawWireSphere (cameraRail [0].position + railOffset, 0.05f);
			}
		}
		if (cameraRail.Count > 0) {
			for (int i = 1; i < cameraRail.Count; i++) {
				if (cameraRail [i - 1] != null && cameraRail [i] != null) {
					Gizmos.DrawLine (cameraRail [i - 1].position + railOffset, cameraRail [i].position + railOffset);
					Gizmos.DrawWireSphere (cameraRail [i].position + railOffset, 0.05f);
				} else
				if (cameraRail [i - 1] != null) {
					Gizmos.color = Color.red;
					Gizmos.DrawWireSphere (cameraRail [i - 1].position + railOffset, 0.05f);
					Gizmos.color = Color.green;
				} else
				if (cameraRail [i] != null) {
					Gizmos.DrawWireSphere (cameraRail [i].position + railOffset, 0.05f);
				}

			}
			Gizmos.color = Color.red;
			if (cameraRail [cameraRail.Count - 1] != null) {
				Gizmos.DrawWireSphere (cameraRail [cameraRail.Count - 1].position + railOffset, 0.05f);
			}
		}
	}

    public override void Start()
    {
        base.Start();
        joinParts();
        // Full forward speed until setVel changes it.
        velOffset = 1;

        advance = true;
    }

	private void Update(){
		if (!beginSpawn || endSpawn) return;

		actAfterBegin();
	}

	/// <summary>
	/// Both flags are cleared first so base.Begin, which returns early if either is set, always
	/// runs, even on a chunk that already finished.
	/// </summary>
	public void Begin(){
	    endSpawn = false;
	    beginSpawn = false;
	
	    
		base.Begin();

        if (ScrollObject != null)
        {
            ScrollObject.SetActive(true);
        }
	}

	public void actAfterBegin()
    {
		
		Vector3 posInicial = influence.transform.position;
		// Step length is the target point's velocity times frame time times |velOffset|, so a zero
		// velOffset halts movement.
		influence.transform.position = Vector2.MoveTowards (influence.transform.position, cameraRail[indRail].position + railOffset, velocity[indRail]*Time.deltaTime*Mathf.Abs(velOffset));
		Vector3 offset = influence.transform.position - posInicial;
        if (ScrollObject != null)
        {
            ScrollObject.transform.position += offset;
        }

        // Being within 0.1 units counts as reaching the point.
        if (Vector2.Distance(influence.transform.position, cameraRail[indRail].position + railOffset) < 0.1f)
        {
            if (advance) indRail++;
            else indRail--;

            repeatPointEntered = false;
            valueInd = 0;
            // Running past either end finishes the scroll: Update stops and the influence object
            // is destroyed.
            if (indRail >= cameraRail.Count || indRail < 0)
            {
                endSpawn = true;

				Destroy (influence.gameObject);
                

                if (ScrollObject != null)
                {
                    ScrollObject.SendMessage("finish", SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                // Reaching a point starts its spawn list at once.
                foreach (SpawnPoint sp in spawnList[indRail].spawnPoints)
                {

                    sp.spawnType = SpawnPoint.SpawnType.immediate;
                    sp.Begin(false, chunkID);
                }
                // Rules other than Time count the arrival as one step of their limit.
                if (scrollType[indRail] != ScrollType.Time)
                {
                    valueInd++;
                }
            }
        }
        calcRep();
		castDrop ();

	}

    void calcRep()
    {
        // indFRail is the point just behind and indFRail2 the one behind that; the index test
        // below keeps both inside the list.
        int indFRail = advance ? indRail - 1 : indRail + 1;
        int indFRail2 = advance ? indRail - 2 : indRail + 2;
        if ((advance && indRail > 1) || (!advance && indRail < cameraRail.Count-2))
        {
            if (willRepeat(indFRail))
            {
                if (scrollType[indFRail] == ScrollType.Time)
                {
                    // Under the Time rule, seconds accumulate while the repeat is pending.
                    valueInd += Time.deltaTime;
                }
                ProCamera2D cam = GameManager.gManager.camara;
                Rect c = cam.screenRect;

                // Passing true to Contains also accepts a rect with negative width or height.
                if (!repeatPointEntered && c.Contains(cameraRail[indFRail].position, true))
                {
                    repeatPointEntered = true;
                }
                if (repeatPointEntered && !c.Contains(cameraRail[indFRail].position, true))
                {
                    doRepeat(indFRail, indFRail2);
                }
            }
        }
    }

    void calcRep2()
    {
        int indFRail = advance ? indRail - 1 : indRail + 1;
        int indFRail2 = advance ? indRail - 2 : indRail + 2;

        ProCamera2D cam = GameManager.gManager.camara;
        Rect c = cam.screenRect;
        // As in calcRep, a repeat needs two points behind the camera.
        if (((advance && indRail > 1) || (!advance && indRail < cameraRail.Count-2)) && willRepeat(indFRail) && !c.Contains(cameraRail[indFRail].transform.position))
        {
            doRepeat(indFRail, indFRail2);
        }
    }

    /// <summary>
    /// The offset reduces to rail[indFRail] - rail[indFRail2]. Example: points at x 20 and 10 give
    /// 10, so the container moves +10 while the influence object and ScrollObject move back 10.
    /// </summary>
    void doRepeat(int indFRail, int indFRail2)
    {
        repeatPointEntered = false;
        Vector3 offset = influence.transform.position - cameraRail[indFRail].position;
        offset = cameraRail[indFRail2].position + offset;
        offset = influence.transform.position - offset;
        container.transform.position += offset;
        influence.transform.position += offset * -1;
        if (ScrollObject != null)
        {
            ScrollObject.transform.position += offset * -1;
            ScrollObject.BroadcastMessage("doScrollRepeat", SendMessageOptions.DontRequireReceiver);
        }
        bool alive = false;
        // Under Battles the list fires again only after all its enemies are dead; each spawn point
        // started adds one to valueInd.
        if (scrollType[indFRail] == ScrollType.Battles)
        {

            foreach (SpawnPoint sp in spawnList[indFRail].spawnPoints)
            {
                alive = alive || sp.areEnemiesAlive();
            }
            if (!alive)
            {
                foreach (SpawnPoint sp in spawnList[indFRail].spawnPoints)
                {

                    sp.spawnType = SpawnPoint.SpawnType.immediate;
                    sp.Begin(false, chunkID);
                    valueInd++;
                }
            }
        }

        // Under Number the spawn list fires on every repeat.
        if (scrollType[indFRail] == ScrollType.Number)
        {

                foreach (SpawnPoint sp in spawnList[indFRail].spawnPoints)
                {

                    sp.spawnType = SpawnPoint.SpawnType.immediate;
                    sp.Begin(false, chunkID);
                    valueInd++;
                }
        }
        // The influence object moved back a segment, so the target index steps back too.
        if (advance) indRail--;
        else indRail++;
    }

    /// <summary>
    /// Infinite always repeats and NoRepeats never does; Battles repeats while under its limit or
    /// while enemies live; Time and Number repeat while valueInd is below value[i].
    /// </summary>
    bool willRepeat(int i)
    {
        if (scrollType[i] == ScrollType.Infinite) return true;
        if (scrollType[i] == ScrollType.NoRepeats) return false;
        if (scrollType[i] == ScrollType.Battles)
        {
            bool alive = false;
            foreach (SpawnPoint sp in spawnList[i].spawnPoints)
            {
                alive = alive || sp.areEnemiesAlive();
            }
            return valueInd < value[i] || alive;
        }
        return valueInd < value[i];
    }

	/// <summary>
	/// Only the first call has an effect: it asks GameManager to recalculate the player spawn, with
	/// no camera lock and no spawning.
	/// </summary>
	public void BeginCol(){
		if(cameraCol)return;
		cameraCol=true;

        GameManager.gManager.recalculatePlayerSpawn = true;
	}

	/// <summary>
	/// Chains the parts in order, moving each so its initialPoint meets the previous part's
	/// finalPoint, which has already been moved.
	/// </summary>
	public void joinParts(){
		for (int i = 1; i < ChunkParts.Count; i++) {
			Vector3 offset = ChunkParts[i - 1].finalPoint.position - ChunkParts[i].initialPoint.position;
			ChunkParts[i].terrain.transform.position += offset;
		}
	}

    public void resetParts()
    {
        for (int i = 1; i < ChunkParts.Count; i++)
        {
            // Parts after the first go back to the world origin; the first part stays where it is.
            ChunkParts[i].terrain.transform.position = Vector2.zero;
        }
    }

    /// <summary>
    /// A sign change flips the direction and retargets the point on the other side. Example:
    /// heading forward to index 3, a negative value sets indRail to 2; calcRep2 then repeats at
    /// once if the trailing point is off screen.
    /// </summary>
    public void setVel(float i)
    {
        velOffset = i;
        if (velOffset < 0 && advance)
        {
            advance = false;
            indRail--;
            calcRep2();
        }
        if (velOffset > 0 && !advance)
        {
            advance = true;
            indRail++;
            calcRep2();
        }
    }

	void castDrop(){
		// Nothing drops when the list is empty or the scroll is stopped.
		if (drop.Count == 0 || velOffset == 0) return;
		dropTime += Time.deltaTime;
		if (dropTime > totalDropTime) {
            dropTime = 0;
			Vector2 pos;
			// Drops appear one unit past the screen edge the scroll is heading toward, at mid
			// height.
			if (velOffset > 0)
				pos = new Vector2 (GameManager.gManager.camara.screenRect.xMax + 1, GameManager.gManager.camara.screenRect.center.y);
			else
				pos = new Vector2 (GameManager.gManager.camara.screenRect.xMin - 1, GameManager.gManager.camara.screenRect.center.y);
			Instantiate(DropItem.getDrop(drop.ToArray()), pos, Quaternion.identity);
		}
		
	}

    public void End()
    {
        // Stops Update from calling actAfterBegin.
        endSpawn = true;
    }
}

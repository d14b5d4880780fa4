/*
 * Sets up one level chunk. Start gathers the SpawnPoint children of each child object into spawn
 * groups, spreads difficulty levels over them and flattens them into one list. Begin marks the
 * chunk active so that Update calls actAfterBegin each frame; that method is empty here and left
 * for subclasses. BeginCol locks the camera edges and starts every spawn point once, possibly
 * marking one for a captain. multiplier must be set before Start and BeginCol run, because both
 * read it.
 */
using UnityEngine;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using System;

[System.Serializable]
public class Chunk : MonoBehaviour {

    [Header("Puntos de unión de chunks")]
    public Ferr2DT_PathTerrain FerrPathIni;
    public Transform iniPoint;
    /// <summary>
    /// Index into the raw path vertices of FerrPathIni, or of this object's own path terrain, that
    /// setPointsPosition snaps iniPoint to; an out-of-range value leaves iniPoint where it is.
    /// </summary>
    public int initialPointFerr;
    public Ferr2DT_PathTerrain FerrPathEnd;
    public Transform finPoint;
    /// <summary>
    /// Same as initialPointFerr, but for finPoint and FerrPathEnd.
    /// </summary>
    public int finalPointFerr;


    [Header("Puntos de spawn")]
    public List<SpawnGroup> spawnGroup = new List<SpawnGroup>();

    [Serializable]
    public class SpawnGroup
    {
        public string name;

        [HideInInspector]
        public int removeSP;
        public List<SpawnPoint> spawnPoints = new List<SpawnPoint>();

        public SpawnGroup()
        {
        }

        /// <summary>
        /// Hands out lvl level points over the group's spawn points. Example with minSceneObjectLvl
        /// 4, m 16 and three points: lvl = 4 + (int)(64/32f) = 6; since 6 &gt; 4.5 every point gets
        /// +1 and lvl drops to 3, then those 3 go one at a time to indices from getRange.
        /// </summary>
        public void setDifficulty(int m)
        {
            // With no spawn points the loop below would subtract zero and never end.
            if (spawnPoints.Count == 0) return;
            int lvl = GameManager.gManager.sceneObjectsDatabase.minSceneObjectLvl + (int)(GameManager.gManager.sceneObjectsDatabase.minSceneObjectLvl*m/32f);
            // Whole rounds are given evenly while lvl exceeds one and a half rounds, so only a
            // small remainder is spread by index.
            while (lvl > spawnPoints.Count*1.5f)
            {
                lvl -= spawnPoints.Count;
                foreach (SpawnPoint sp in spawnPoints)
                {
                    sp.lvl += 1;
                }
            }
            while (lvl > 0)
            {
                int p = GameManager.gManager.getRange(0, spawnPoints.Count);
                spawnPoints[p].lvl += 1;
                lvl--;
            }
        }
    }

    [HideInInspector]
    public List<SpawnPoint> spawnPoints;
    protected bool beginSpawn = false;
    [HideInInspector]
    public bool endSpawn = false;

	
	[Header("Conecciones")]
	public bool hasConnectionUp = false;
	public GameObject conectionUp;
	public bool hasConnectionDown = false;
	public GameObject conectionDown;

	[Header("Control de camara")]
	public bool left = false;
	public bool right = false;
	public bool up = false;
	public bool down = false;

    [HideInInspector]
    public int chunkID = 0;

    protected bool probCapSyveren = false;
    protected int waveAppeareance = 0;
    
    public bool CanSpawnCaptain = true;


   [HideInInspector]
   public int multiplier;

	protected bool spawnedCap;
    protected int capContainer;

    public virtual void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject cont = transform.GetChild(i).gameObject;
            SpawnGroup group = new SpawnGroup();
            group.name = cont.name;
            bool save = false;
            // A container is dropped as soon as one of its spawn points is found in any existing
            // group, including groups added earlier in this loop, so no spawn point is listed
            // twice.
            for (int j = 0; j < cont.transform.childCount; j++)
            {
                SpawnPoint spn = cont.transform.GetChild(j).GetComponent<SpawnPoint>();
                if (spn != null)
                {
                    bool found = false;
                    foreach (SpawnGroup tempGroup in spawnGroup)
                    {
                        foreach (SpawnPoint tempSp in tempGroup.spawnPoints) if (tempSp == spn) { found = true; break; }
                        if (found) break;
                    }
                    if (!found)
                    {
                        save = true;
                        group.spawnPoints.Add(spn);
                    }
                    else
                    {
                        save = false;
                        break;
                    }
                }
            }
            if (save) spawnGroup.Add(group);
        }
        
        // Flattened list that BeginCol starts and picks the captain index from.
        spawnPoints = new List<SpawnPoint>();
        foreach (SpawnGroup cont in spawnGroup)
        {
            // Difficulty is applied per group, so each group gets the full lvl budget whatever its
            // size.
            cont.setDifficulty(multiplier);
            foreach (SpawnPoint sp in cont.spawnPoints)
            {
                spawnPoints.Add(sp);
            }
        }
    }

    protected void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.magenta;

        if (iniPoint != null)
        {
            Gizmos.DrawWireSphere(iniPoint.position, 1f);
        }
        if (finPoint != null)
        {
            Gizmos.DrawWireSphere(finPoint.position, 1f);
        }
    }

    private void Update()
    {
		
        // actAfterBegin runs only between Begin and the end of spawning.
        if (!beginSpawn || endSpawn) return;
        actAfterBegin();
    }

    public virtual void Begin()
    {
        // One-shot: a repeat call, or a call after BeginCol has set endSpawn, does nothing.
        if (beginSpawn || endSpawn) return;

        beginSpawn = true;
        endSpawn = false;
        calcCapSyveren();
    }

	public virtual void BeginCol(){
        // Camera edges are locked even on a repeat call, since this runs before the early return.
        setCameraBlock();
		if(beginSpawn || endSpawn) return;
        calcCapSyveren();
        GameManager.gManager.enemiesAlerted = false;
        
        // -1 matches no index, so no point gets a captain unless probCapSyveren is true.
        int indexSyveren = -1;

        if (probCapSyveren)
        {

            indexSyveren = UnityEngine.Random.Range(0, spawnPoints.Count);

        }

        for (int i=0; i < spawnPoints.Count; i++ ){

			SpawnPoint spnSpecific = spawnPoints[i];
            spnSpecific.multiplier = multiplier;
            spnSpecific.Begin(indexSyveren == i, chunkID);
		}
        // Marks spawning as done so Begin, Update and later BeginCol calls skip their work.
        beginSpawn = false;
        endSpawn = true;
        
        GameManager.gManager.recalculatePlayerSpawn = false;
	}

    protected virtual void calcCapSyveren()
    {
        if (CanSpawnCaptain)
        {
            probCapSyveren = GameManager.gManager.probCapAppears();
        }
        else probCapSyveren = false;
    }

	/// <summary>
	/// Fixes the chosen camera edges at the current visible screen edges. Example: a camera at x 10
	/// with a screen 20 units wide gives LeftBoundary 0 and RightBoundary 20.
	/// </summary>
	protected void setCameraBlock(){
		ProCamera2DNumericBoundaries boundaries = GameManager.gManager.camara.gameObject.GetComponent<ProCamera2DNumericBoundaries> ();
		if (boundaries == null)
			return;

		ProCamera2D cam = GameManager.gManager.camara;

		if (left) {
			boundaries.LeftBoundary = cam.transform.position.x - cam.ScreenSizeInWorldCoordinates.x / 2f;
		}
		if (right)
			boundaries.RightBoundary = cam.transform.position.x + cam.ScreenSizeInWorldCoordinates.x / 2f;
		
		if (up) {
			boundaries.TopBoundary = cam.transform.position.y + cam.ScreenSizeInWorldCoordinates.y / 2f;
		}

		if (down)
			boundaries.BottomBoundary = cam.transform.position.y - cam.ScreenSizeInWorldCoordinates.y / 2f;
	}

    /// <summary>
    /// Per-frame hook called from Update between Begin and endSpawn.
    /// </summary>
    public virtual void actAfterBegin()
    {

    }


    /// <summary>
    /// Raw vertices are treated as offsets from the path object, so only its position is added; its
    /// rotation and scale are not applied.
    /// </summary>
    public void setPointsPosition()
    {
        List<Vector2> iniVerts = null;
        List<Vector2> finVerts = null;
        if (iniPoint != null)
        {
            if (this.FerrPathIni != null)
            {
                iniVerts = FerrPathIni.Path.GetVertsRaw();
            }
            else
            {
                Ferr2DT_PathTerrain ferr = GetComponent<Ferr2DT_PathTerrain>();
                iniVerts = ferr.Path.GetVertsRaw();
            }
        }
        if (finPoint != null)
        {
            if (this.FerrPathEnd != null)
            {
                finVerts = FerrPathEnd.Path.GetVertsRaw();
            }
            else
            {
                Ferr2DT_PathTerrain ferr = GetComponent<Ferr2DT_PathTerrain>();
                finVerts = ferr.Path.GetVertsRaw();
            }
        }
        // The index check skips the move when the vertex index is negative or past the end of the
        // path.
        if (iniVerts != null && iniPoint != null && initialPointFerr >= 0 && initialPointFerr < iniVerts.Count)
        {
            iniPoint.position = iniVerts[initialPointFerr] + (FerrPathIni==null?(Vector2)transform.position : (Vector2)FerrPathIni.transform.position);
        }
        if (finVerts != null && finPoint != null && finalPointFerr >= 0 && finalPointFerr < finVerts.Count)
        {
            finPoint.position = finVerts[finalPointFerr] + (FerrPathEnd==null?(Vector2)transform.position : (Vector2)FerrPathEnd.transform.position);
        }
    }

}

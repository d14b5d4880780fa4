/*
 * Builds a random bunker at this object's position on Start. A tower is stacked from a base,
 * towerSize-2 middle parts and a top, each placed at the TOWERPART point of the part below. Middle
 * parts may get side pieces at their SIDE points, and afterwards every recorded part may get
 * turrets at its TURRET points. Every generated piece except the base turret goes through addPart,
 * which links it back to this Bunker and appends it to bunkerParts, the array GenerateTurrets
 * walks.
 */
using UnityEngine;

public class Bunker : MonoBehaviour 
{
    public BunkerDatabase database;
	public int seed;
	public int maxTowerSize;
	public int towerSize;
    public int sideSpawnRate;
    public int weaponSpawnRate;
    public BunkerPart[] bunkerParts;
    //sonidos de explosion
    public AudioClip[] explosionSounds;

    private Vector3 nextPoint;


	// Use this for initialization
	void Start () 
    {
        Generate();
	}

    public void Generate()
    {
        // Integer Random.Range excludes the max, so Range(0, 1) is always 0 and the tower is
        // always built.
        int type = Random.Range(0, 1);
        if (type == 0)
        {
            GenerateTower();
        }
    }

    public void GenerateTower()
    {
        //Generar el bunker base
        GameObject partFab = Instantiate(database.GetRandomBunkerByType(BunkerPartType.TOWERBASE), transform.position, Quaternion.identity);
        BunkerPart part = partFab.GetComponent<BunkerPart>();
        BunkerPart lastpart = part;
        addPart(part);
        //generar torreta en el piso de la parte inferior
        int weaponID = Mathf.RoundToInt(100/weaponSpawnRate);
        int weaponRand = Random.Range(0, weaponID);
        if (weaponRand == 0)
        {
            partFab = Instantiate(database.GetRandomBunkerByType(BunkerPartType.BASETURRET), part.GetFirstPointByType(BunkerPartType.BASETURRET), Quaternion.identity);
            // Under its point, like the turrets, so the base's death reaches it.
            BunkerPart.BunkerPoint[] basePoints = part.GetPointsByType(BunkerPartType.BASETURRET);
            // GetFirstPointByType returns the last matching point, so position and parent both
            // refer to the last BASETURRET point.
            partFab.transform.SetParent(basePoints[basePoints.Length - 1].point);
        }

        //generacion de numero aleatorio de plataformas de la torre
        for (int i = 0; i < towerSize-2; i++)
        {
            // Each part sits on the previous part's TOWERPART point; towerSize 5 gives 3 middle
            // parts, and 2 or less gives none, so the top sits on the base.
            partFab = Instantiate(database.GetRandomBunkerByType(BunkerPartType.TOWERPART), part.GetFirstPointByType(BunkerPartType.TOWERPART), Quaternion.identity);
            part = partFab.GetComponent<BunkerPart>();
            lastpart = part;
            addPart(part);
            //generador de puntos laterales
                GenerateSides(part);
        }

        //generacion de la plataforma superior de la torre
        partFab = Instantiate(database.GetRandomBunkerByType(BunkerPartType.TOWERTOP), lastpart.GetFirstPointByType(BunkerPartType.TOWERPART), Quaternion.identity);
        part = partFab.GetComponent<BunkerPart>();
        addPart(part);

        //generacion de torretas
        GenerateTurrets();
    }

    private void GenerateSides(BunkerPart b)
    {
        BunkerPart.BunkerPoint[] points = b.GetPointsByType(BunkerPartType.SIDE);
        for (int i = 0; i < points.Length; i++)
        {
            // Same chance rule as turrets, rolled once per side point: sideSpawnRate 50 gives
            // Range(0,2), one in two.
            int sideRate = Mathf.RoundToInt(100 / sideSpawnRate);
            int sideRand = Random.Range(0, sideRate);
            if (sideRand == 0)
            {
                GameObject partFab = Instantiate(database.GetRandomBunkerByType(BunkerPartType.SIDE), points[i].point.position, Quaternion.identity);
                BunkerPart part = partFab.GetComponent<BunkerPart>();
                // Parented to its point so the owning part's Die broadcast reaches it; its sorting
                // orders are shifted by the point's layer.
                partFab.transform.SetParent(points[i].point);
                part.OrderLayers(points[i].pointLayer);
                addPart(part);
            }
            sideRand = Random.Range(0, sideRate);
        }
    }

    private void GenerateTurrets()
    {
        //for each part, by each point
        for (int i = 0; i < bunkerParts.Length; i++)
        {
            // bunkerParts.Length is re-read each pass and addPart appends turrets, so new turrets
            // are also scanned for TURRET points, as are parts set in the Inspector.
            BunkerPart.BunkerPoint[] points = bunkerParts[i].GetPointsByType(BunkerPartType.TURRET);
            for (int j = 0; j < points.Length; j++)
            {
                int weaponSpawn = Mathf.RoundToInt(100 / weaponSpawnRate);
                int weaponRandom = Random.Range(0, weaponSpawn);
                if (weaponRandom == 0)
                {
                    GameObject partFab = Instantiate(database.GetRandomBunkerByType(BunkerPartType.TURRET), points[j].point.position, Quaternion.identity);
                    partFab.transform.SetParent(points[j].point);
                    BunkerPart part = partFab.GetComponent<BunkerPart>();
                    part.OrderLayers(points[j].pointLayer);
                    addPart(part);
                }
            }
        }
    }

    private void addPart(BunkerPart b)
    {
        //guardar referencia del bunker
        b.bunk = this;

        // Grows the array by one per call, copying old entries so insertion order is kept.
        BunkerPart[] partsCopy = bunkerParts;
        bunkerParts = new BunkerPart[partsCopy.Length + 1];
        for (int i = 0; i < partsCopy.Length; i++)
        {
            bunkerParts[i] = partsCopy[i];
        }
        bunkerParts[partsCopy.Length] = b;
    }

	public void GenerateBunker()
	{
	}
}

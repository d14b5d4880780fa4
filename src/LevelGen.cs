/*
 * Builds a level out of prefab chunks: a main path laid end to end from initialPoint, plus
 * optional upper and lower side paths that start inactive. generarChunks first clears any earlier
 * build, then draws chunk indices through getRange, honouring forced chunks, a per-zone limit on
 * special chunks, and zone-changer chunks that switch which zone table later draws come from. As
 * main-path chunks are placed, their up and down connections are recorded by slot. The side paths
 * are then filled slot by slot so that connection pieces line up with those slots, padded with
 * nulls before the first one. destruirChunks tears the result down, and the getChunk*Pos lookups
 * map a Chunk back to its slot index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelGen : MonoBehaviour
{
    /// <summary>
    /// Source of prefabs: backgrounds and, per zone index, chunk arrays, zone changers, side-path
    /// pieces and final chunks.
    /// </summary>
    public LevelPool pool;
    /// <summary>
    /// Index into pool.zones; generarChunks overwrites it when a zone changer is placed, so after a
    /// build it holds the zone the path ended in.
    /// </summary>
    public int zone;
    /// <summary>
    /// Main path in placement order, with index 0 nearest initialPoint.
    /// </summary>
    public List<ChunkRef> chunks;
    /// <summary>
    /// Null when the zone has no upper or lower path; the path loops and getChunkUpPos and
    /// getChunkDownPos assume they were built.
    /// </summary>
    private List<ChunkRef> chunksUp, chunksDown;
    /// <summary>
    /// The count target for the next zone change, the chunks laid since the last one, and the
    /// special chunks used in this zone.
    /// </summary>
    private int changeZoneIn, chunksInZone, tempSpecialChunks;

    [Header("Level atributes")]
    public GameObject initialPoint;
    [Header("Seed atributes")]
    public bool useSeed = true;
    public int seed;

    /// <summary>
    /// In play mode it is copied from GameManager before each build, and it sets the slot count;
    /// e.g. 16 gives 15 + 5 = 20 slots.
    /// </summary>
    public int multiplicador;

    /// <summary>
    /// Parent of the main-path instances; each build destroys it and creates a new one.
    /// </summary>
    public GameObject normalPathContainer;
    public GameObject upperPathContainer;
    public GameObject lowerPathContainer;

	// Use this for initialization
	void Start () {
        // Registers this generator on GameManager, then builds the level at once.
        GameManager.gManager.levelGenerator = this;
        generarChunks();
    }

    /// <summary>
    /// Draws from GameManager.getRange when a GameManager exists, otherwise from
    /// UnityEngine.Random.Range, whose int form excludes fin; callers pass max + 1 so that the
    /// maximum can come up.
    /// </summary>
    private int getRange(int ini, int fin)
    {
        if (GameManager.gManager != null)
            return GameManager.gManager.getRange(ini, fin);
        return UnityEngine.Random.Range(ini, fin);
    }

    [Header("Force chunks")]
    public bool bossAtBegining;
    /// <summary>
    /// Chunk indices used in order for the first slots instead of random draws; no zone change is
    /// tried until all of them are used.
    /// </summary>
    public List<int> forcedChunks;
    /// <summary>
    /// Can run again on the same object, because it destroys the previous containers and chunk
    /// instances before building.
    /// </summary>
    public void generarChunks()
    {
        //añadir scroll de fondo
        if (GameManager.gManager != null && GameManager.gManager.camara != null)
        {
            // Backgrounds are parented to the camera at local z 11, and the parallax layer is
            // shifted by the pool's offset.
            GameObject temp = Instantiate(pool.background);

            if(temp != null)
            {
                temp.transform.SetParent(GameManager.gManager.camara.transform);
                temp.transform.localPosition = new Vector3(0, 0, 11);
            }

            temp = Instantiate(pool.parallaxBackground);

            if (temp != null)
            {
                temp.transform.SetParent(GameManager.gManager.camara.transform);
                temp.transform.localPosition = new Vector3(pool.parallaxBackOffset.x, pool.parallaxBackOffset.y, 11);
            }
        }

        // Seeding happens only outside play mode; it affects the draws that fall through to
        // UnityEngine.Random.
        if (!Application.isPlaying && useSeed)
            UnityEngine.Random.seed = seed;

        //resetear chunks
        if (chunks != null && chunks.Count > 0)
        {
            if (normalPathContainer != null)
                DestroyImmediate(normalPathContainer);

            foreach (ChunkRef c in chunks)
            {
                DestroyImmediate(c.gameObject);
            }
        }
        if (chunksUp != null && chunksUp.Count > 0)
        {
            if (upperPathContainer != null)
                DestroyImmediate(upperPathContainer);

            foreach (ChunkRef c in chunksUp)
            {
                if (c != null)
                    DestroyImmediate(c.gameObject);
            }
        }

        if (chunksDown != null && chunksDown.Count > 0)
        {
            if (lowerPathContainer != null)
                DestroyImmediate(lowerPathContainer);

            foreach (ChunkRef c in chunksDown)
            {
                if (c != null)
                    DestroyImmediate(c.gameObject);
            }
        }

        normalPathContainer = new GameObject();
        normalPathContainer.name = "Normal Path";
        // The container sits under this generator, so a later rebuild destroys the old path and
        // keeps the generator.
        normalPathContainer.transform.SetParent(transform);
        chunks = new List<ChunkRef>();

        if (Application.isPlaying)
            multiplicador = GameManager.gManager.multiplicador;

        // Slot count for the whole run: 15 plus 5/16 of multiplicador, truncated; e.g. 10 gives 15
        // + 3 = 18.
        int maxLevel = (15 + (int)(multiplicador * 0.3125f));

        // Per-slot flags, indexed by position in chunks, that tell the side-path pass where a
        // connection piece must go.
        bool[] hasConUp = new bool[maxLevel], hasConDown = new bool[maxLevel];

        // Number of chunks to lay in this zone before a zone change is tried.
        changeZoneIn = getRange(pool.zones[zone].changeZoneMin, (pool.zones[zone].changeZoneMax + 1));

        int lastChunk = -1;
        // GameManager.chunckCount counts chunks already in the run, so this build adds only the
        // slots left below maxLevel.
        while (!bossAtBegining && (chunks.Count + GameManager.gManager.chunckCount) < maxLevel)
        {
            ChunkRef temp = new ChunkRef();
            GameObject tempGameObj;
            int ranVar;
            bool changingZone = false;
            // A zone change is tried only in zones that allow it, after every forced chunk is used
            // and once the zone has reached its quota.
            if (pool.zones[zone].canChangeZone && chunks.Count >= forcedChunks.Count && chunksInZone >= changeZoneIn)
            {
                ranVar = getRange(0, pool.zones[zone].zoneChangers.Length);

                // Slots left after the changer and the chunks it requires; e.g. maxLevel 20, 12
                // placed and chunkRequired 6 leave 2, so the change goes ahead, while a negative
                // result falls back to a normal chunk.
                int auxMax = maxLevel - (chunks.Count + GameManager.gManager.chunckCount + pool.zones[zone].zoneChangers[ranVar].chunkRequired);
                
                if (auxMax >= 0)
                {
                    tempGameObj = pool.zones[zone].zoneChangers[ranVar].chunk;
                    changingZone = true;
                    chunksInZone = 0;
                    // Clearing lastChunk lets the next draw match any index, since later draws
                    // come from the new zone's table.
                    lastChunk = -1;
                }
                else
                {
                    // Counted before the reroll checks, so a rejected draw still adds to
                    // chunksInZone.
                    chunksInZone++;

                    if (chunks.Count < forcedChunks.Count)
                    {
                        // Resetting lastChunk means a forced index is never rejected as a repeat.
                        ranVar = forcedChunks[chunks.Count];
                        lastChunk = -1;
                    }
                    else
                    {
                        ranVar = getRange(0, pool.zones[zone].chuncks.Length);
                    }

                    // Rerolls when the same chunk index comes up twice in a row, unless the zone
                    // has a single chunk.
                    if (ranVar == lastChunk && pool.zones[zone].chuncks.Length > 1)
                        continue;

                    lastChunk = ranVar;
                    tempGameObj = pool.zones[zone].chuncks[ranVar];
                }

                
            }
            else
            {
                chunksInZone++;

                if (chunks.Count < forcedChunks.Count)
                {
                    ranVar = forcedChunks[chunks.Count];
                    lastChunk = -1;
                }
                else
                {
                    ranVar = getRange(0, pool.zones[zone].chuncks.Length);
                }

                if (ranVar == lastChunk && pool.zones[zone].chuncks.Length > 1)
                    continue;

                lastChunk = ranVar;
                tempGameObj = pool.zones[zone].chuncks[ranVar];
            }

            Chunk refp = tempGameObj.GetComponent<Chunk>();
            // Operator precedence makes this (not changing zone and BattleChunk) or ScrollChunk:
            // battle chunks count as special except when placed as zone changers, and scroll
            // chunks always count.
            if (refp != null && (!changingZone && tempGameObj.GetComponent<BattleChunk>() != null || tempGameObj.GetComponent<ScrollChunk>() != null))
            {
                // Over the zone's limit, the draw is dropped and the loop draws again.
                if (tempSpecialChunks >= pool.zones[zone].maxSpecialChunks)
                    continue;

                tempSpecialChunks++;
            }

            // A prefab without a Chunk or without both end points is never instantiated, and the
            // loop draws again.
            if (refp != null && refp.iniPoint != null && refp.finPoint != null) {

                temp.gameObject = Instantiate(tempGameObj);
                // Reads the component from the instance rather than the prefab, so the settings
                // below apply to the placed copy.
                refp = temp.gameObject.GetComponent<Chunk>();

                temp.ini = refp.iniPoint;
                temp.fin = refp.finPoint;
                refp.multiplier = GameManager.gManager.multiplicador;
                // The ID is the slot index across the run; e.g. the fourth chunk here, after 10
                // earlier ones, gets 13.
                refp.chunkID = (chunks.Count + GameManager.gManager.chunckCount);

                chunks.Add(temp);

                temp.gameObject.transform.SetParent(normalPathContainer.transform);

                if (pool.zones[zone].hasUpperZone)
                {
                    // Flags are recorded only while the current zone has that side path; other
                    // slots stay false.
                    hasConUp[chunks.Count - 1] = refp.hasConnectionUp;
                }
                if (pool.zones[zone].hasLowerZone)
                {
                    hasConDown[chunks.Count - 1] = refp.hasConnectionDown;
                }

                ScrollChunk scrollRef = temp.gameObject.GetComponent<ScrollChunk>();
                if (scrollRef != null)
                    scrollRef.container = normalPathContainer;

                if(changingZone)
                {
                    // The zone switches after the changer is placed, so the changer comes from the
                    // old zone's table and later draws use the new one; the special-chunk tally
                    // starts again at zero.
                    zone = pool.zones[zone].zoneChangers[ranVar].newZone;
                    chunksInZone = 0;
                    tempSpecialChunks = 0;
                    changeZoneIn = getRange(pool.zones[zone].changeZoneMin, (pool.zones[zone].changeZoneMax + 1));
                }

            }
        }


        // The final chunk comes from the zone reached at the end, and it gets no fin and no
        // chunkID.
        if (pool.zones[zone].finalChunk != null)
        {
            ChunkRef temp = new ChunkRef();

            temp.gameObject = Instantiate(pool.zones[zone].finalChunk);

            Chunk refp = temp.gameObject.GetComponent<Chunk>();

            refp.multiplier = GameManager.gManager.multiplicador;

            temp.ini = refp.iniPoint;

            chunks.Add(temp);

            temp.gameObject.transform.SetParent(normalPathContainer.transform);

            ScrollChunk scrollRef = temp.gameObject.GetComponent<ScrollChunk>();
            if (scrollRef != null)
                scrollRef.container = normalPathContainer;
        }

        if (chunks.Count > 0)
        {
            // Each chunk's ini is chained onto the previous fin: offset is root minus entry point,
            // e.g. root (0,0) and ini (-5,0) give (5,0), so with a previous fin at (20,0) the root
            // goes to (25,0) and ini lands on (20,0).
            Vector3 offset = chunks[0].gameObject.transform.position - chunks[0].ini.position;
            
            chunks[0].gameObject.transform.position = initialPoint.transform.position + offset;

            for (int i = 1; i < chunks.Count; i++)
            {
                offset = chunks[i].gameObject.transform.position - chunks[i].ini.position;

                chunks[i].gameObject.transform.position = chunks[i - 1].fin.position + offset;
            }
        }

        // The side paths are made for the zone they are built for, the last one the main path reached.
        if (pool.zones[zone].hasUpperZone)
        {
            chunksUp = new List<ChunkRef>();
            // Unlike the main container, the side containers are not parented under the generator.
            upperPathContainer = new GameObject();
            upperPathContainer.name = "Upper Path";
        }
        else
            chunksUp = null;

        if (pool.zones[zone].hasLowerZone)
        {
            chunksDown = new List<ChunkRef>();
            lowerPathContainer = new GameObject();
            lowerPathContainer.name = "Lower Path";
        }
        else
            chunksDown = null;

        if (pool.zones[zone].hasUpperZone)
        {
            // Leading nulls fill the slots before the first upper connection, keeping chunksUp
            // indices aligned with chunks; if no slot connects, the list ends up as all nulls.
            for (int i = 0; i < maxLevel; i++)
            {
                if (!hasConUp[i])
                    chunksUp.Add(null);
                else
                    break;
            }

            // Each remaining slot up to maxLevel gets a piece: a connection prefab where the main
            // path connects upward, and a plain upper chunk elsewhere.
            while (chunksUp.Count < maxLevel)
            {
                int ranVar;
                ChunkRef temp;
                if (hasConUp[chunksUp.Count])
                {
                    ranVar = getRange(0, pool.zones[zone].UpperConnections.Length);

                    temp = new ChunkRef();

                    temp.gameObject = Instantiate(pool.zones[zone].UpperConnections[ranVar]);
                }
                else
                {
                    ranVar = getRange(0, pool.zones[zone].UpperChunks.Length);

                    temp = new ChunkRef();

                    temp.gameObject = Instantiate(pool.zones[zone].UpperChunks[ranVar]);
                }

                Chunk refp = temp.gameObject.GetComponent<Chunk>();

                if (refp != null && refp.iniPoint != null && refp.finPoint != null)
                {
                    temp.ini = refp.iniPoint;
                    temp.fin = refp.finPoint;
                    refp.multiplier = GameManager.gManager.multiplicador;
                    chunksUp.Add(temp);

                    temp.gameObject.transform.SetParent(upperPathContainer.transform);

                    ScrollChunk scrollRef = temp.gameObject.GetComponent<ScrollChunk>();
                    if (scrollRef != null)
                        scrollRef.container = upperPathContainer;
                }
                else
                {
                    // An instance without end points is destroyed, and the same slot is drawn
                    // again.
                    DestroyImmediate(temp.gameObject);
                }
            }

            // Appended after the maxLevel slots, with no fin.
            if (pool.zones[zone].finalChunkUp != null)
            {
                ChunkRef temp = new ChunkRef();

                temp.gameObject = Instantiate(pool.zones[zone].finalChunkUp);

                Chunk refp = temp.gameObject.GetComponent<Chunk>();

                refp.multiplier = GameManager.gManager.multiplicador;
                temp.ini = refp.iniPoint;

                chunksUp.Add(temp);

                temp.gameObject.transform.SetParent(upperPathContainer.transform);
            }

            if (chunksUp.Count > 0)
            {
                // Only the first slot's piece is deactivated on its own, before the whole
                // container.
                if (chunksUp[0] != null)
                    chunksUp[0].gameObject.SetActive(false);
                for (int i = 1; i < chunksUp.Count; i++)
                {
                    // A piece that follows a null keeps the position it was instantiated at; only
                    // pieces after a real piece are chained to that piece's fin.
                    if (chunksUp[i - 1] == null)
                    {
                        if (chunksUp[i] == null)
                            continue;
                    }
                    else
                    {
                        Vector3 offset = chunksUp[i].gameObject.transform.position - chunksUp[i].ini.position;

                        chunksUp[i].gameObject.transform.position = chunksUp[i - 1].fin.position + offset;
                    }
                }

                // The whole upper path starts inactive.
                upperPathContainer.SetActive(false);
            }

        }

        // Uses the same steps as the upper path, with the down-connection flags and the lower
        // prefab sets.
        if (pool.zones[zone].hasLowerZone)
        {
            for (int i = 0; i < maxLevel; i++)
            {
                if (!hasConDown[i])
                    chunksDown.Add(null);
                else
                    break;
            }

            while (chunksDown.Count < maxLevel)
            {
                int ranVar;
                ChunkRef temp;

                if (hasConDown[chunksDown.Count])
                {
                    ranVar = getRange(0, pool.zones[zone].LowerConnections.Length);

                    temp = new ChunkRef();

                    temp.gameObject = Instantiate(pool.zones[zone].LowerConnections[ranVar]);
                }
                else
                {
                    ranVar = getRange(0, pool.zones[zone].LowerChunks.Length);

                    temp = new ChunkRef();

                    temp.gameObject = Instantiate(pool.zones[zone].LowerChunks[ranVar]);
                }

                Chunk refp = temp.gameObject.GetComponent<Chunk>();

                if (refp != null && refp.iniPoint != null && refp.finPoint != null)
                {
                    refp.multiplier = GameManager.gManager.multiplicador;
                    temp.ini = refp.iniPoint;
                    temp.fin = refp.finPoint;

                    chunksDown.Add(temp);

                    temp.gameObject.transform.SetParent(lowerPathContainer.transform);

                    ScrollChunk scrollRef = temp.gameObject.GetComponent<ScrollChunk>();
                    if (scrollRef != null)
                        scrollRef.container = lowerPathContainer;
                }
                else
                {
                    DestroyImmediate(temp.gameObject);
                }
            }

            if (pool.zones[zone].finalChunkDown != null)
            {
                ChunkRef temp = new ChunkRef();

                temp.gameObject = Instantiate(pool.zones[zone].finalChunkDown);

                Chunk refp = temp.gameObject.GetComponent<Chunk>();

                refp.multiplier = GameManager.gManager.multiplicador;

                temp.ini = refp.iniPoint;

                chunksDown.Add(temp);

                temp.gameObject.transform.SetParent(lowerPathContainer.transform);

            }

            if (chunksDown.Count > 0)
            {
                if (chunksDown[0] != null)
                    chunksDown[0].gameObject.SetActive(false);
                for (int i = 1; i < chunksDown.Count; i++)
                {
                    if (chunksDown[i - 1] == null)
                    {
                        if (chunksDown[i] == null)
                            continue;
                    }
                    else
                    {
                        Vector3 offset = chunksDown[i].gameObject.transform.position - chunksDown[i].ini.position;
                    
                        chunksDown[i].gameObject.transform.position = chunksDown[i - 1].fin.position + offset;
                    }
                }

                lowerPathContainer.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Leaves chunks as an empty list, so getChunkPos still returns -1, while both side lists
    /// become null.
    /// </summary>
    public void destruirChunks()
    {
        if (chunks != null)
        {
            if (normalPathContainer != null)
                DestroyImmediate(normalPathContainer);

            foreach (ChunkRef c in chunks)
            {
                if (c != null)
                    DestroyImmediate(c.gameObject);
            }
        }

        if (chunksUp != null)
        {
            if (upperPathContainer != null)
                DestroyImmediate(upperPathContainer);

            foreach (ChunkRef c in chunksUp)
            {
                if (c != null)
                    DestroyImmediate(c.gameObject);
            }
        }
        if (chunksDown != null)
        {
            if (lowerPathContainer != null)
                DestroyImmediate(lowerPathContainer);

            foreach (ChunkRef c in chunksDown)
            {
                if (c != null)
                    DestroyImmediate(c.gameObject);
            }
        }

        chunks = new List<ChunkRef>();
        chunksUp = null;
        chunksDown = null;
    }

    /// <summary>
    /// Linear search by the instance ID of the Chunk component; returns the slot in chunks, or -1
    /// if absent.
    /// </summary>
    public int getChunkPos(Chunk c)
    {
        for (int i = 0; i < chunks.Count; i++)
        {
            if (chunks[i].gameObject.GetComponent<Chunk>().GetInstanceID() == c.GetInstanceID())
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Indices include the leading null padding, so a match here has the same index as the
    /// main-path slot it connects to.
    /// </summary>
    public int getChunkUpPos(Chunk c)
    {
        for (int i = 0; i < chunksUp.Count; i++)
        {
            if (chunksUp[i] != null && chunksUp[i].gameObject.GetComponent<Chunk>().GetInstanceID() == c.GetInstanceID())
                return i;
        }
        return -1;
    }

    public int getChunkDownPos(Chunk c)
    {
        for (int i = 0; i < chunksDown.Count; i++)
        {
            if (chunksDown[i] != null && chunksDown[i].gameObject.GetComponent<Chunk>().GetInstanceID() == c.GetInstanceID())
                return i;
        }
        return -1;
    }

}

//Clase auxiliar
public class ChunkRef
{
    /// <summary>
    /// Placed instance; ini and fin are its entry and exit points, and fin stays null for final
    /// chunks.
    /// </summary>
    public GameObject gameObject;
    public Transform ini;
    public Transform fin;
}

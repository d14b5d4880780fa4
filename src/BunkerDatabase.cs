/*
 * Stores arrays of bunker-part prefabs by category and returns a random prefab for a requested
 * part type. Each BunkerPartType value tested below reads exactly one array, and the pick is a
 * uniform index within that array.
 */
using UnityEngine;

public class BunkerDatabase : ScriptableObject
{
    public GameObject[] towerBases;
    public GameObject[] towerParts;
    public GameObject[] turrets;
    public GameObject[] sides;

    public GameObject[] baseBunkers;
    public GameObject[] baseTurrets;
    public GameObject[] towerPartTurrets;
    public GameObject[] towerTops;

    /// <summary>
    /// Each type test is separate and at most one matches, so a type with no branch returns null.
    /// Integer Random.Range excludes its upper bound, so with three towerBases the index is 0, 1 or
    /// 2. The array for the requested type must be non-empty, because index 0 of an empty array is
    /// out of range.
    /// </summary>
    public GameObject GetRandomBunkerByType(BunkerPartType type)
    {
        GameObject returnObj = null;
        int range = 0;

        if (type == BunkerPartType.TOWERBASE)
        {
            range = Random.Range(0, towerBases.Length);
            returnObj = towerBases[range];
        }

        if (type == BunkerPartType.TOWERPART)
        {
            range = Random.Range(0, towerParts.Length);
            returnObj = towerParts[range];
        }

        if (type == BunkerPartType.TURRET)
        {
            range = Random.Range(0, turrets.Length);
            returnObj = turrets[range];
        }

        if (type == BunkerPartType.SIDE)
        {
            range = Random.Range(0, sides.Length);
            returnObj = sides[range];
        }

        if (type == BunkerPartType.BASEBUNKER)
        {
            range = Random.Range(0, baseBunkers.Length);
            returnObj = baseBunkers[range];
        }

        if (type == BunkerPartType.BASETURRET)
        {
            range = Random.Range(0, baseTurrets.Length);
            returnObj = baseTurrets[range];
        }

        if (type == BunkerPartType.TOWERPARTTURRET)
        {
            range = Random.Range(0, towerPartTurrets.Length);
            returnObj = towerPartTurrets[range];
        }

        if (type == BunkerPartType.TOWERTOP)
        {
            range = Random.Range(0, towerTops.Length);
            returnObj = towerTops[range];
        }

        return returnObj;
    }
}

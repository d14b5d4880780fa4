/*
 * Holds a serialized table of bullet prefabs, each with an instance count, looked up by array
 * position. Out-of-range ids return null or 0 instead of throwing. Reordering entries changes
 * which prefab each id returns.
 */
using UnityEngine;

public class BulletsDatabase : ScriptableObject
{
    public BulletList[] bulletsList;

    public int getNumbersOfIds()
    {
        return bulletsList.Length;
    }

    public GameObject getBullet(int id)
    {
        if (id >= bulletsList.Length || id < 0)
            return null;
        return bulletsList[id].bullet;
    }

    public int getNumberOfInstances(int id)
    {
        if (id >= bulletsList.Length || id < 0)
            return 0;
        return bulletsList[id].numberOfInstances;
    }

    [System.Serializable]
    public class BulletList
    {
        public GameObject bullet;
        public int numberOfInstances;
    }
}

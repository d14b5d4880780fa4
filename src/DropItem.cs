/*
 * Spawns one weighted-random drop when the BasicEntity on the same object dies. It also spawns one
 * when this component is destroyed outside loading. Update handles the death case and sets dropped
 * before removing itself, so OnDestroy does not spawn a second item. OnApplicationQuit sets the
 * same flag so that quitting spawns nothing.
 */
using UnityEngine;

public class DropItem : MonoBehaviour
{
    private BasicEntity enemy;
    public Drop[] drops = new Drop[5];

    [System.Serializable]
    public struct Drop
    {
        public GameObject gameObject;
        public float prob;
    }

    private float totalProb
    {
        get
        {
            float prob = 0;
            foreach (Drop d in drops)
                prob += d.prob;
            return prob;
        }
    }

    private bool dropped = false;

    /// <summary>
    /// Subtracts each weight in turn. With weights 2 and 1, a roll of 2.5 is above 2, becomes 0.5,
    /// and picks the second drop. Returns null if the roll is larger than every remaining weight.
    /// </summary>
    private GameObject getDrop(float i)
    {
        foreach (Drop d in drops)
        {
            if (i <= d.prob)
                return d.gameObject;
            i -= d.prob;
        }
        return null;
    }

    void Start()
    {
        enemy = GetComponent<BasicEntity>();
        if (enemy == null)
            Destroy(this);
    }

    // Update is called once per frame
    void Update()
    {
        if (enemy != null && enemy.dead)
        {
            float range = Random.Range(0, totalProb);
            Instantiate(getDrop(range), transform.position, Quaternion.identity);
            dropped = true;
            Destroy(this);
        }
    }

    void OnApplicationQuit()
    {
        dropped = true;
    }

    void OnDestroy()
    {
        if (dropped || GameManager.gManager.loading)
            return;
        float range = Random.Range(0, totalProb);
        Instantiate(getDrop(range), transform.position, Quaternion.identity);
    }


    /// <summary>
    /// Static variant that works on a caller's own table. It uses strict &lt;, so a zero-weight
    /// entry is never chosen, and it falls back to the first entry instead of null. drops must
    /// therefore be non-empty.
    /// </summary>
    public static GameObject getDrop(Drop[] drops)
    {
        float total = 0;
        foreach (Drop d in drops)
            total += d.prob;

        float randVal = Random.Range(0, total);
        foreach (Drop d in drops)
        {
            if (randVal < d.prob)
                return d.gameObject;
            randVal -= d.prob;
        }
        return drops[0].gameObject;
    }
}

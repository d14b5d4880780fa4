/*
 * Breakable rock that scatters credit pickups as it takes damage, then plays a particle burst and
 * removes itself. Start rolls a life total. Each Damage call spawns one bounty per point of life
 * actually removed, chosen by weight from bounties and launched upward. At zero life the sprite
 * hides, the object moves to the Ignore Raycast layer and the emitters start. Update then stops
 * emission after 0.1 s and destroys the object after 2 s.
 */
using UnityEngine;

public class CreditsRock : MonoBehaviour
{
    
    public int minLife;
    public int maxLife;
    private int life;
    public float velBounty;
    public int effectId;
    private float deltaTime = 0;

    public SpriteRenderer spr;
    public ParticleSystem[] partsEm;
    public BountyProb[] bounties;

    [System.Serializable]
    public struct BountyProb
    {
        public GameObject gameObject;
        public int prob;
    }


    private float totalProb
    {
        get
        {
            float prob = 0;
            foreach (BountyProb b in bounties)
                prob += b.prob;
            return prob;

        }
    }


    // Use this for initialization
    void Start()
    {
        // Integer Random.Range excludes maxLife, so minLife 3 and maxLife 6 gives a life of 3 to
        // 5.
        life = Random.Range(minLife, maxLife);
    }

    // Update is called once per frame
    void Update()
    {
        if (life > 0)
            return;
        if (deltaTime > 0.1f)
        {
            foreach (ParticleSystem p in partsEm)
            {
                ParticleSystem.EmissionModule em = p.emission;
                em.enabled = false;
            }
        }
        deltaTime += Time.deltaTime;
        if (deltaTime > 2)
            Destroy(this.gameObject);
    }

    public void Damage(int i)
    {
        // Spawns are capped by the life remaining: with life 2 and a hit of 5, two bounties spawn
        // and life becomes -3.
        int loop = Mathf.Min(i, life);
        life -= i;
        for (int j = 0; j < loop; j++)
        {
            // Integer range of 30 to 149 degrees, so every bounty leaves upward from the rock.
            float angle = Random.Range(30, 150);
            GameObject bounty = Instantiate(getSpawn(), transform.position, Quaternion.identity);
            // Each bounty prefab must carry a Credits component on itself or a child for the
            // launch call below.
            Credits c = bounty.GetComponentInChildren<Credits>();
            c.move(angle, velBounty);


        }
        if (life <= 0)
        {
            this.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            spr.enabled = false;
            foreach (ParticleSystem p in partsEm)
            {
                ParticleSystem.EmissionModule em = p.emission;
                em.enabled = true;
            }
        }
    }

    private GameObject getSpawn()
    {
        // Weighted pick. With probs 1 and 3 the total is 4. A roll of 2.5 is above the first
        // weight, drops to 1.5, and returns the second prefab.
        float range = Random.Range(0, totalProb);
        foreach (BountyProb b in bounties)
        {
            if (range <= b.prob)
                return b.gameObject;
            range -= b.prob;
        }
        return null;
    }
}

/*
 * One destructible piece of a generated bunker. It stays disabled except while visible, so its
 * Update only runs on screen. Die tells everything parented under its points to die and starts
 * either the death animation or the explosion particles. Once life is at or below zero, Update
 * plays explosion sounds as particles appear, then after one second optionally leaves a debris
 * sprite and destroys itself. Bunker uses the point queries to place pieces and OrderLayers to
 * sort sprites by mount point.
 */
using UnityEngine;

public class BunkerPart : BasicEntity 
{
    [System.Serializable]
    public class BunkerPoint
    {
        public BunkerPartType pointType;
        public int pointLayer;
        public bool pointFlip;
        public Transform point;
    }

    public BunkerPartType type;
    public BunkerPoint[] points;
    public SpriteRenderer[] renderers;
    public Vector2 spawnOffset;
    //debris
    [Header("Debris")]
    public bool leavesDebris;
    public Sprite Debris;
    [Header("Die")]
    public bool hasDieAnimation;
    public ParticleSystem explosions;
    [HideInInspector]
    public Bunker bunk;
    [HideInInspector]
    public BunkerPart[] child;
    private float cont;
    private float contF;
    private float emmisionRate;
    private AudioClip[] explosionSounds;
    private Animator anim;
    private ParticleSystem.EmissionModule emission;
    private int particlesCount;

	// Use this for initialization
	void Start () 
    {
        if (explosions != null)
        {
            emission = explosions.emission;
        }
        anim = GetComponent<Animator>();
        if (bunk != null)
        {
            explosionSounds = bunk.explosionSounds;
        }
        // Starts disabled; OnBecameVisible turns it on, so the death countdown only advances while
        // this object is visible.
        enabled = false;
	}

    public override void Die()
    {
        base.Die();
        foreach (var p in points)
        {
            // Sends Die with 4000 to each point's GameObject and all its children, where Bunker
            // parents sides and turrets; receivers without Die are skipped.
            p.point.BroadcastMessage("Die", 4000, SendMessageOptions.DontRequireReceiver);
        }
        if (anim != null && hasDieAnimation)
            anim.SetTrigger("Die");
        else if (explosions != null)
        {
            // EmissionModule is a struct, but Unity's modules write through to the particle
            // system, so enabling the cached copy starts emission.
            emission.enabled = true;
        }
    }

    void Update()
    {
        if (life <= 0)
        {
            contF += Time.deltaTime;
            if (explosions != null)
            {
                int count = explosions.particleCount;
                // A sound plays in each frame where particleCount rose since the previous frame,
                // picked at random from the Bunker's clips.
                if ((count > particlesCount) && (explosionSounds != null) && (explosionSounds.Length > 0))
                {
                    //sonido de explosion
                    int rand = Random.Range(0, explosionSounds.Length);
                    playSound(explosionSounds[rand]);
                }
                particlesCount = count;
            }
            // contF only grows while dead and enabled, so destruction comes about one visible
            // second after life reaches zero.
            if (contF >= 1f)
            {
                if (leavesDebris)
                {
                    GameObject debris = new GameObject();
                    debris.transform.position = transform.position;
                    SpriteRenderer r = debris.AddComponent<SpriteRenderer>();
                    r.sprite = this.Debris;
                    r.sortingLayerName = "Buildings";
                    r.sortingOrder = 1;
                }
                Destroy(gameObject);
            }
        }
    }

    public Vector3 GetFirstPointByType(BunkerPartType t)
    {
        Vector3 retorno = Vector3.zero;
        // Keeps overwriting on each match, so the last point of that type wins; with no match the
        // result is Vector3.zero.
        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].pointType == t)
            {
                retorno = points[i].point.position;
            }
        }
        return retorno;
    }

    public BunkerPoint[] GetPointsByType(BunkerPartType t)
    {
        // Builds a new array per match, copying earlier matches, so the result keeps the order of
        // points; no match gives an empty array.
        BunkerPoint[] retorno = new BunkerPoint[0];
        int counter = 0;
        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].pointType == t)
            {
                BunkerPoint[] retornoCopy = retorno;
                counter++;
                retorno = new BunkerPoint[counter];
                for (int j = 0; j < retornoCopy.Length; j++)
                {
                    retorno[j] = retornoCopy[j];
                }
                retorno[counter - 1] = points[i];
            }
        }
        return retorno;
    }

    //Ordena los sprites.sortingOrder para un punto determinado (servira para las torretas del bunker)
    public void OrderLayers(int baseLayer)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            // Adds to the current order, so calling twice shifts by baseLayer twice.
            renderers[i].sortingOrder = renderers[i].sortingOrder + baseLayer;
        }
    }

    void OnBecameInvisible()
    {
        enabled = false;
    }

    void OnBecameVisible()
    {
        enabled = true;
    }
}

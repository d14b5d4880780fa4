/*
 * Spawns enemies from a pool in a fixed number of bursts once a player comes within distance, then
 * blinks out and destroys itself. Update waits for the player, then every delay seconds fires the
 * Spawn animation and counts a spawn. spawning stays true until finishSpawn clears it, so only one
 * spawn cycle runs at a time. SpawnEnemy creates the enemy at the spawner, passes on the
 * multiplier set through setMultiplier and adds it to the camera's enemy list.
 */
using UnityEngine;

public class Vine : MonoBehaviour
{
    public Animator anim;
    public GameObject spawner;
    //enemies possibilities
    public EnemiesDatabase pool;
    public SpriteRenderer spr;
    //enemies fields
    public int SyverenId;
    public float distance;
    //spawn fields
    public int numberOfSpawns;
    private int spawnedTimes;
    public float delay;
    private float deltaTime;
    private bool activated;
    private bool spawning;
    //destroying
    private bool destroy;
    //multiplicador
    private int multiplier;

	// Update is called once per frame
	void Update () 
    {
        if (GameManager.gManager.paused)
        {
            return;
        }
        if (destroy)
        {
            destroying();
            return;
        }
        if (!activated)
        {
            float dist = EnemFunc.GetNearestPlayerDistance(transform.position).magnitude;
            //si la distancia con el jugador es menor a la establecida
            if (dist <= distance)
            {
                activated = true;
                // Starting at delay makes the first spawn fire on the next frame rather than after
                // a full delay.
                deltaTime = delay;
            }
        }
        else
        {
            if (spawnedTimes < numberOfSpawns)
            {
                if (!spawning)
                {
                    deltaTime += Time.deltaTime;
                    if (deltaTime >= delay)
                    {
                        anim.SetTrigger("Spawn");
                        spawning = true;
                        // spawnedTimes counts triggered animations, not created enemies.
                        spawnedTimes++;
                        deltaTime = 0;
                    }
                }
            }
        }
        // Once all spawns are counted and the last cycle has finished, the vine starts dying; with
        // numberOfSpawns 0 this happens on the first frame, before any player comes near.
        if (spawnedTimes >= numberOfSpawns)
        {
            if (!destroy)
            {
                if (!spawning)
                {
                    destroy = true;
                    activated = false;
                    deltaTime = 0;
                }
            }
        }
	}

    private void destroying()
    {
        if (destroy)
        {
            deltaTime += Time.deltaTime;
            // Blinks for one second: deltaTime % 0.2 above 0.1 hides the sprite, so it shows from
            // 0 to 0.1, hides from 0.1 to 0.2, and so on.
            if (deltaTime > 1f)
            {
                Destroy(gameObject);
            }
            else if (deltaTime % 0.2 > 0.1)
                spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, 0f);
            else
                spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, 1f);
        }
    }

    private void finishSpawn()
    {
        spawning = false;
    }

    private void SpawnEnemy()
    {
        //Obtiene un nuevo enemigo del pool de enemigos
        GameObject instance = Instantiate(pool.getEnemy(SyverenId, GameManager.gManager.multiplicador), spawner.transform.position, Quaternion.identity);
        instance.SendMessage("setMultiplier", multiplier, SendMessageOptions.DontRequireReceiver);
        instance.SendMessage("Activate", multiplier, SendMessageOptions.DontRequireReceiver);
        GameManager.gManager.cameraManager.enemies.Add(instance);
    }

    public void setMultiplier(int i)
    {
        multiplier = i;
    }
}

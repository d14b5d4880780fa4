/*
 * Controls a shielded enemy that advances on players, takes damage only from one side, and turns
 * into another enemy once its shield is gone. Damage only records a pending amount. If AttackPos
 * runs first, it applies that amount when the hit comes from the allowed side and then clears it;
 * otherwise Update subtracts whatever is still pending. Update also runs the current state
 * (idling, or moving until inside engageRange), turns toward the nearest player after a delay, and
 * reacts to shield hits. Reaching zero life while the shield exists triggers forceDie, while
 * losing the shield starts the Transform animation and scatters debris.
 */
using UnityEngine;

public class ShieldSyveren : BasicEntity
{
    public Animator anim;
    public Rigidbody2D rigid;
    public Shield shield;
    /// <summary>
    /// prefabs[0] is the replacement spawned at spawnPoints[0]; each later prefab is debris spawned
    /// at the spawn point with the same index.
    /// </summary>
    public GameObject[] prefabs;
    public Transform[] spawnPoints;

    public float detectionRange;
    bool playerDetected;
    public float engageRange;
    public float moveVelocity;
    public float flipTime;
    /// <summary>
    /// Time spent facing away from the nearest player, counted toward flipTime.
    /// </summary>
    float flipTimeDelta;

    Vector3 posReq;
    /// <summary>
    /// Damage waiting to be applied, either by AttackPos or by the next Update.
    /// </summary>
    int reqDamage;

    delegate void State();
    State currentState;

    void Start()
    {
        currentState = new State(StartIdle);
    }

    void Update()
    {
        if (GameManager.gManager.paused)
        {
            return;
        }

        // Damage that AttackPos has not already handled in this frame is applied here in full,
        // whatever its direction.
        life -= reqDamage;
        reqDamage = 0;

        // The shield is checked for null so that forceDie, which destroys it, does not run on a
        // second frame before the object is gone.
        if (life <= 0 && shield != null)
        {
            forceDie();
        }

        FlipToPlayer();
        // Start always sets a state, and every state method replaces it with another one, so it is
        // never null here.
        currentState();

        if(shield.GetDamaged())
        {
            anim.SetTrigger("ShieldHit");
        }

        // The Transform bool makes this branch run once; the animation then calls Transform to
        // finish the change.
        if (shield == null && !anim.GetBool("Transform"))
        {
            anim.SetBool("Transform", true);
            SpawnObjects();
        }
    }

    void StartMoving()
    {
        anim.SetBool("Moving", true);
        currentState = new State(Moving);
    }

    void Moving()
    {
        // Walks in the direction given by flipMultiplier, which FlipToPlayer keeps pointed at the
        // nearest player.
        rigid.velocity = new Vector2(moveVelocity * flipMultiplier, rigid.velocity.y);

        if(DetectPlayer(engageRange))
        {
            rigid.velocity = new Vector2(0, rigid.velocity.y); 
            anim.SetBool("Moving", false);
            currentState = new State(StartIdle);
        }
    }

    void StartIdle()
    {
        currentState = new State(Idling);
    }

    void Idling()
    {
        if (!playerDetected)
        {
            // Once set, playerDetected is never cleared, so the enemy keeps hunting after the
            // player leaves detectionRange.
            if (GameManager.gManager.enemiesAlerted || DetectPlayer(detectionRange))
            {
                playerDetected = true;
            }
        }
        else
        {
            // Only a player outside engageRange makes it advance; Moving stops it again once any
            // player is within range.
            if(!DetectPlayer(engageRange))
            {
                currentState = new State(StartMoving);
            }
        }
    }

    public override void Damage(int damage)
    {
        // Assigns instead of adding, so a second hit before the amount is applied replaces the
        // first.
        reqDamage = damage;
    }

    public override void DamageTypes(int type)
    {
        damageType = type;
    }

    public override void AttackPos(Vector3 v)
    {
        // Example: an unflipped enemy at x = 5 takes the hit from an attack at x = 7 but ignores
        // one at x = 3. Flipping swaps the sides.
        if ((v.x > transform.position.x && !flipped) || (v.x < transform.position.x && flipped))
        {
            life -= reqDamage;
        }

        // Cleared either way, so a blocked hit is not applied again by Update.
        reqDamage = 0;
    }

    public override void Die()
    {
        base.Die();
        DieShout();
        Destroy(gameObject);
    }

    void forceDie()
    {
        GameObject obj = Instantiate(prefabs[0], spawnPoints[0].position, Quaternion.identity);
        // The replacement must have a FootEnemy component; it dies at once with the stored damage
        // type.
        obj.GetComponent<FootEnemy>().forceDie(damageType);
        Destroy(shield.gameObject);
        SpawnObjects();
        Die();
    }

    /// <summary>
    /// Called when the transform animation ends: it swaps this enemy for prefabs[0] and removes
    /// itself.
    /// </summary>
    public void Transform()
    {
        Instantiate(prefabs[0], spawnPoints[0].position, Quaternion.identity);
        Die();
    }

    public void SpawnObjects()
    {
        // Starts at 1 because index 0 is the replacement enemy. spawnPoints needs at least as many
        // entries as prefabs, and each debris prefab needs a DisposableObject.
        for (int i = 1; i < prefabs.Length; i++)
        {
            GameObject obj = Instantiate(prefabs[i], spawnPoints[i].position, Quaternion.identity);
            DisposableObject debris = obj.GetComponent<DisposableObject>();
            // Debris flies up at 2 to 6 units and sideways at up to 3 units either way.
            debris.directionVel = new Vector2(Random.Range(-3.0f, 3.0f), Random.Range(2.0f, 6.0f));
        }
    }

    public override void Flip()
    {
        base.Flip();
        transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
    }

    public void setMultiplier(int i)
    {
        float percent = 0.035f * i;

        anim.speed = (0.7f + percent);
        
        moveVelocity *= (0.8f + percent / 2);

        // Life is replaced rather than scaled. Example with i = 10: percent is 0.35, life becomes
        // 1 + (int)1.4 = 2, and the score is 2000.
        life = 1 + (int)(4 * percent);

        score = life * 100 * i;

        // The shield's life is scaled in its place. Example: a shield with 10 life at i = 10 gets
        // (int)9.75 = 9.
        shield.life = (int)(shield.life * (0.8f + percent / 2));
    }

    public void Activate()
    {
        playerDetected = true;
    }

    public void Frighten()
    {
        if(!playerDetected)
        {
            playerDetected = true;
            Shout();
        }
    }

    //ENEMY DETECTION//
    bool DetectPlayer(float dr)
    {
        // Only horizontal distance counts, and any one saved player within range is enough.
        bool detected = false;

        for (int i = 0; i < GameManager.gManager.savedPlayers.Length; i++)
        {
            if (Mathf.Abs(GameManager.gManager.savedPlayers[i].position.x - transform.position.x) <= dr)
            {
                detected = true;
            }
        }

        return detected;
    }

    float GetNearestPlayerDistance()
    {
        // Needs at least one saved player. Index 0 is checked again in the loop, which leaves the
        // result unchanged.
        float nearest = Mathf.Abs(GameManager.gManager.savedPlayers[0].position.x - transform.position.x);

        for (int i = 0; i < GameManager.gManager.savedPlayers.Length; i++)
        {
            float dist = Mathf.Abs(GameManager.gManager.savedPlayers[i].position.x - transform.position.x);

            if (dist < nearest)
            {
                nearest = dist;
            }
        }

        return nearest;
    }

    PlayerData GetNearestPlayer()
    {
        // On a tie the earlier player in the array is kept, because only a strictly smaller
        // distance replaces it.
        float nearest = Mathf.Abs(GameManager.gManager.savedPlayers[0].position.x - transform.position.x);
        PlayerData pl = GameManager.gManager.savedPlayers[0];

        for (int i = 0; i < GameManager.gManager.savedPlayers.Length; i++)
        {
            float dist = Mathf.Abs(GameManager.gManager.savedPlayers[i].position.x - transform.position.x);

            if (dist < nearest)
            {
                nearest = dist;
                pl = GameManager.gManager.savedPlayers[i];
            }
        }

        return pl;
    }

    void FlipToPlayer()
    {
        // The enemy turns only after facing the wrong way for flipTime seconds. The counter is not
        // reset while it faces correctly, so earlier time spent facing away carries over and can
        // make a later flip come sooner.
        if (GetNearestPlayer().position.x < transform.position.x && flipped)
        {
            if (flipTimeDelta < flipTime)
            {
                flipTimeDelta += Time.deltaTime;
            }
            else
            {
                flipTimeDelta = 0;
                Flip();
            }
        }
        else if (GetNearestPlayer().position.x > transform.position.x && !flipped)
        {
            if (flipTimeDelta < flipTime)
            {
                flipTimeDelta += Time.deltaTime;
            }
            else
            {
                flipTimeDelta = 0;
                Flip();
            }
        }
    }
}

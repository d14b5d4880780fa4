/*
 * Ground enemy driven by a delegate state machine; each unpaused frame Update refreshes the
 * grounded flag and then runs the state while the enemy is alive. It starts falling, shakes the
 * camera on landing and then parks in wait, and only toIdle or toMove move it on from there. Idle
 * counts a random delay once a player is detected. Moving walks toward the nearest player and,
 * within attackRange, either dashes or shoots. Turning, shooting and landing all park in wait
 * again.
 */
using UnityEngine;

public class GoSmekyah : BasicEntity {
    private delegate void State();

    [Header("Components")]
    public Animator anim;
    public AudioClip landSound;
    public AudioClip[] explosionSound;
    public BoxCollider2D box;
    public Rigidbody2D rigid;

    public GameObject spawner;

    public EnemiesDatabase pool;
    public int SyverenId;

    [Header("Raycast Fields")]
    public LayerMask groundLayer;
    public float raycastDistance;

    [Header("Movement fields")]
    public float detectRange;
    bool playerDetected;
    public float attackRange;
    public EnemProj projectile;
    public float velocity;
    public float dashVelocity;
    public float fixedWaitTime;
    public float randomWaitTime;
    float deltaTime;
    float finalWaitTime;
    bool grounded;
    /// <summary>
    /// Holds one of the state methods; a new assignment runs from the next Update.
    /// </summary>
    State currentState;

    void Start()
    {
        currentState = falling;   
    }

    void Update()
    {
        if (GameManager.gManager.paused)
            return;
        detectGround();
        if(!dead)
            currentState();
    }

    /// <summary>
    /// Runs as a state for a single frame, so the reset that toIdle asks for happens on the next
    /// Update.
    /// </summary>
    void setIdle()
    {
        deltaTime = 0;
        finalWaitTime = fixedWaitTime + Random.Range(0, randomWaitTime);
        currentState = idle;
    }

    void idle()
    {
        if (playerDetected)
        {
            if (!grounded)
            {
                currentState = falling;
                return;
            }
            deltaTime += Time.deltaTime;
            if (deltaTime > finalWaitTime)
            {
                currentState = moving;
            }
        }//if
        else
        {
            // Detection needs a distance under detectRange or the global enemiesAlerted flag; once
            // detected, idle only counts its wait.
            float dist = EnemFunc.GetNearestPlayerDistance(transform.position).magnitude;
            if(dist < detectRange || GameManager.gManager.enemiesAlerted)
            {
                playerDetected = true;
                Shout();
            }
        }//else
    }

    void moving()
    {
        if (!grounded)
        {
            currentState = falling;
            return;
        }//if

        Vector3 plpos = EnemFunc.GetNearestPlayer(transform.position).position;
        // When flipped it walks with +velocity toward a player on the right; otherwise it walks
        // with -velocity. A player on the other side triggers Turn instead of walking.
        if(plpos.x > transform.position.x)
        {
            if (flipped)
            {
                if(Mathf.Abs(plpos.x - transform.position.x) < attackRange)
                {
                    anim.SetBool("Walk", false);
                    // Random.Range(0, 3) returns 0, 1 or 2, so a dash is one chance in three and a
                    // shot two in three.
                    int i = Random.Range(0, 3);
                    if (i == 0)
                        currentState = startDash;
                    else
                    {
                        anim.SetTrigger("Shoot");
                        currentState = wait;
                    }
                }
                else
                {
                    rigid.velocity = new Vector2(velocity, rigid.velocity.y);
                    anim.SetBool("Walk", true);
                }
            }
            else
            {
                anim.SetBool("Walk", false);
                anim.SetTrigger("Turn");
                currentState = wait;
            }
        }
        else
        {
            if (flipped)
            {
                anim.SetBool("Walk", false);
                anim.SetTrigger("Turn");
                currentState = wait;
            }
            else if (Mathf.Abs(plpos.x - transform.position.x) < attackRange)
            {
                anim.SetBool("Walk", false);
                int i = Random.Range(0, 3);
                if (i == 0)
                    currentState = startDash;
                else
                {
                    anim.SetTrigger("Shoot");
                    currentState = wait;
                }
            }
            else
            {
                anim.SetBool("Walk", true);
                rigid.velocity = new Vector2(-velocity, rigid.velocity.y); 
            }
        }//else
    }

    /// <summary>
    /// Does nothing, so the enemy holds here until toIdle or toMove is called from outside.
    /// </summary>
    void wait()
    {

    }

    void falling()
    {
        anim.SetBool("Walk", false);
        if(grounded)
        {
            // The shake and the sound play once, because the state leaves falling on this same
            // frame.
            shakeCamera();
            currentState = wait;
            if(landSound != null)
                playSound(landSound);
        }//if
    }

    public void expSound(int i)
    {
        playSound(explosionSound[i]);
    }

    void startDash()
    {
        deltaTime = 0;
        currentState = dashing;
        anim.SetTrigger("Dash");
    }

    /// <summary>
    /// Dashing has no exit of its own and continues until toIdle or toMove replaces it.
    /// </summary>
    void dashing()
    {
        RaycastHit2D hit;
        if (flipped)
            rigid.velocity = new Vector2(dashVelocity, 0);
        else
            rigid.velocity = new Vector2(-dashVelocity, 0);
        // A downward cast of 0.5 snaps the body onto the ground beneath it. With box.size.y 2,
        // box.offset.y 0.5 and a hit at y 3, the transform goes to 3.5, which puts the bottom of
        // the collider at 3.
        hit = Physics2D.BoxCast((Vector2)transform.position 
            + box.offset, box.size, 0, Vector2.down, 0.5f, groundLayer);
        if (hit)
        {
            transform.position = new Vector3(transform.position.x
                , hit.point.y + box.size.y / 2 - box.offset.y
                , transform.position.z);
        }
    }

    void detectGround()
    {
        RaycastHit2D hit;
        // Casts the lower half of the collider 0.1 down, so only ground directly beneath counts.
        // It runs even after death and keeps the Grounded animator bool current.
        hit = Physics2D.BoxCast((Vector2)transform.position
            + box.offset + new Vector2(0, -box.size.y / 4)
            , new Vector2(box.size.x, box.size.y / 2), 0, Vector2.down,
            0.1f, groundLayer);
        anim.SetBool("Grounded", hit);
        grounded = hit;
    }

    public override void Die()
    {
        base.Die();
        DieShout();
        rigid.velocity = Vector2.zero;
        anim.SetTrigger("Die");
    }

    public void toIdle()
    {
        currentState = setIdle;
        rigid.velocity = new Vector2(0, rigid.velocity.y);
    }

    public void toMove()
    {
        currentState = moving;
    }

    public override void Flip()
    {
        base.Flip();
        // Mirrors the body by a 180 degree y rotation instead of scale, rounding the current angle
        // to a whole degree before adding.
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x
            , Mathf.RoundToInt(transform.localEulerAngles.y) + 180
            , transform.localEulerAngles.z);
    }

    public void Shoot()
    {
        EnemFunc.FireProjectile(projectile.id, spawner.transform.position,
                flipped, projectile.velocity, spawner.transform.eulerAngles.z);
    }

    public void instantiateSyveren()
    {
        // The Syveren comes from the pool at the global multiplicador level and spawns at the
        // spawner. It faces the same way as this enemy and has setExplosionDie applied.
        GameObject current = Instantiate(
            pool.getEnemy(SyverenId, GameManager.gManager.multiplicador),
            spawner.transform.position, Quaternion.identity);
        FootEnemy soldier = current.GetComponent<FootEnemy>();
        if (flipped)
            soldier.Flip();

        soldier.setExplosionDie();
    }//instantiateSyveren

    public void shakeCamera()
    {
        GameManager.gManager.setShake(new Vector2(0, 0.2f),0.4f
            , 3, 0.2f, 0, 90);
        GameManager.gManager.forceShake(new Vector2(0, .7f));
    }//shakeCamera

    public void setMultiplier(int i) {
        // For i = 10, mul is 0.35. velocity is scaled twice, by 0.975 and then by 0.875, about
        // 0.853 overall, and both wait times grow by 1.025.
        float mul = 0.035f * i;
        anim.speed = 0.7f + mul / 2;
        life = (int)((0.8f + mul / 2) * life);
        score = life * 100 * i;
        velocity *= 0.8f + mul / 2;
        dashVelocity *= 0.8f + mul / 2;
        fixedWaitTime *= 1.2f - mul / 2;
        randomWaitTime *= 1.2f - mul / 2;

        velocity *= (0.7f + mul / 2);
        projectile.velocity *= (0.8f + mul / 2);
    }

    public override void Damage(int damage)
    {
        base.Damage(damage);
        // Damage alerts an enemy that has not yet detected a player, and it shouts only that first
        // time.
        if (!playerDetected)
        {
            playerDetected = true;
            Shout();
        }//if
    }//Damage

    public void Activate()
    {
        // Marks detection without the shout that Frighten and Damage give.
        playerDetected = true;
    }

    public void Frighten()
    {
        playerDetected = true;
        Shout();
    }
}

/*
 * EnemProj describes one projectile by id, speed and angle. Gohido is a hovering shooter whose
 * Update runs a delegate state each unpaused frame while alive. Idling waits for detection and a
 * random cooldown, ChooseAttack picks a point beside the nearest player, MoveToPoint glides there,
 * Shooting plays the shot, and StartIdle draws a new cooldown. Alongside the states, Update turns
 * the body toward the player through a flip animation, and reaching the point does not count while
 * a flip is pending. After death, physics takes over and leaving the screen destroys it.
 */
using UnityEngine;
using ExtensionMethods;

[System.Serializable]
public class EnemProj
{
    public int id;
    public float velocity;
    public float angle;
}

public class Gohido : BasicEntity {
    private delegate void State();

    public PolygonCollider2D box;
    public Rigidbody2D rigid;
    public Animator anim;
    public Vector2 distanceFromGround;
    public Vector2 distanceFromSides;
    public float detectRange;
    public float velocity;
    public LayerMask Grounds;

    public Transform shooter;

    public EnemProj[] projectiles;

    public Vector2 cooldown;

    State currentState;
    Vector2 position;

    float cont;
    [SerializeField]
    bool flipping;
    float currentCooldown;
    float currentDistanceFromGround;
    float currentDistanceFromSides;
    bool playerDetected;

    void Start()
    {
        currentState = Idling;
    }

    void Update ()
    {
        if (GameManager.gManager.paused)
            return;
        if (!dead)
        {
            currentState();
            if (!flipping)
            {
                FlipToPlayer();
            }
            else
            {
                // Once the flip clip has played through, Action returns to 0. When the animator
                // has left Gohido_Flip with Action at 0, StartFlip mirrors the sprite and clears
                // flipping.
                if(anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                    anim.SetInteger("Action", 0);

                if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Gohido_Flip")
                    && anim.GetInteger("Action") == 0)
                {
                    StartFlip();
                }
            }
        }
	}

	public override void Die()
	{
		base.Die();
        DieShout();
        anim.SetInteger("Action", -2);//dying.
        // Turning isKinematic off hands the body to gravity so it can fall and reach the ground.
        rigid.isKinematic = false;
	}

    void ChooseAttack()
    {
        int rand = Random.Range(0, 2);

        currentDistanceFromGround = Random.Range(distanceFromGround.x, distanceFromGround.y);
        currentDistanceFromSides = Random.Range(distanceFromSides.x, distanceFromSides.y);

        PlayerData pl = EnemFunc.GetNearestPlayer(transform.position);

        if (rand == 0)
        {
            // The point is currentDistanceFromSides to the right or left of the player, one in two
            // each, and currentDistanceFromGround above the player's savedPoint.y. With a side
            // distance of 3 and the player at x 10, the point's x is 13 or 7.
            position = new Vector2(pl.position.x + currentDistanceFromSides, currentDistanceFromGround + pl.savedPoint.y);
        }
        else
        {
            position = new Vector2(pl.position.x - currentDistanceFromSides, currentDistanceFromGround + pl.savedPoint.y);
        }
        currentState = MoveToPoint;
    }//ChooseAttack

    void MoveToPoint()
    {
        cont += Time.deltaTime;
        // t is cont * velocity, which grows each frame, and Lerp clamps it at 1. With velocity 2,
        // the body reaches the point by 0.5 s, because each step starts from the current position.
        transform.position = Vector3.Lerp(transform.position, position, cont * velocity);

        if(Vector3.Distance(transform.position, position) <= 0.1f && !flipping)
        {
            currentState = startShooting;
            // cont is shared with Idling, so resetting it here starts the cooldown count from 0.
            cont = 0;
        }
    }//MoveToPoint

    void startShooting()
    {
        anim.SetInteger("Action", 2);//Goes in state shooting.
        currentState = Shooting;
    }//startShooting

    void Shooting()
    {
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
        {
            currentState = StartIdle;
        }//The animation is over so idle.
    }//Shooting

    void StartIdle()
    {
        anim.SetInteger("Action", 0);
        currentCooldown = Random.Range(cooldown.x, cooldown.y);
        currentState = Idling;
    }//StartIdle

    void Idling()
    {
        // cont also rises before detection. currentCooldown starts at 0 because Start skips
        // StartIdle, so the first attack begins the frame after detection.
        cont += Time.deltaTime;
        if (playerDetected)
        {

            if (cont >= currentCooldown)
            {
                cont = 0;
                currentState = ChooseAttack;
            }
        }//if
        else
        {
            float dist = EnemFunc.GetNearestPlayerDistance(transform.position).magnitude;
            if(dist <= detectRange || GameManager.gManager.enemiesAlerted)
            {
                playerDetected = true;
                Shout();
            }
            
        }//else
    }//Idling

    void FlipToPlayer()
    {
        if (EnemFunc.GetNearestPlayer(transform.position).position.x < transform.position.x && flipped)
        {
            anim.SetInteger("Action", 1);//Time to flip.
            flipping = true;
        }
        else if (EnemFunc.GetNearestPlayer(transform.position).position.x > transform.position.x && !flipped)
        {
            anim.SetInteger("Action", 1);
            flipping = true;
        }
    }//FlipToPlayer

    void FireProjectile(int i)
    {
        EnemFunc.FireProjectile(projectiles[i].id, shooter.position, 
            flipped, projectiles[i].velocity, projectiles[i].angle);
    }//FireProjectile

    void StartFlip()
    {
        flipping = false;
        Flip();
    }//StartFlip

    void DestroyItself()
    {
        Destroy(gameObject);
    }//DestroyItself

    public override void Flip()
    {
        base.Flip();
        transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
    }//Flip

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (Grounds.IsInLayerMask(coll.gameObject))
        {
            anim.SetInteger("Action", -3);//Landing.
        }
    }//OnCollisionEnter2D
    void OnBecameInvisible()
    {
        if (dead)
            Destroy(gameObject);
    }//OnBecameInvisible

    public void setMultiplier(int i)
    {
        float mul = 0.035f * i;

        anim.speed = 0.7f + mul / 2;
        life = (int)((0.8f + mul / 2) * life);

        // For i = 10, mul is 0.35: each cooldown bound drops by about 11.7%, velocity is scaled by
        // 0.875, and every projectile's speed is scaled in place by 0.975.
        cooldown.x -= (cooldown.x / 3) * mul;
        cooldown.y -= (cooldown.y / 3) * mul;

        velocity *= 0.7f + mul / 2;

        score = life * 100 * i;

        foreach (EnemProj current in projectiles)
        {
            current.velocity *= 0.8f + mul / 2;
        }

    }//setMultiplier
    public override void Damage(int damage)
    {
        base.Damage(damage);
        if (!playerDetected)
        {
            playerDetected = true;
            Shout();
        }//if
    }//Damage

    public void Activate()
    {
        playerDetected = true;
    }

    public void Frighten()
    {
        playerDetected = true;
        Shout();
    }
}//Gohido.cs

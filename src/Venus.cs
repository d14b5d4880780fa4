/*
 * Drives a ground enemy through a state machine held in the currentAction delegate, which Update
 * calls each frame after refreshing grounded, unless the game is paused. Idle waits until the
 * enemy is alerted and its wait is over, or a player is detected or near, then picks walk, jump or
 * strafe. Walk closes in and switches to wait in attack range, strafe backs off for a second
 * before walking, and jump launches and hands over to fall. Leaving the ground goes to fall, which
 * returns to Idle with a fresh random wait.
 */
using UnityEngine;

public class Venus : BasicEntity
{
    private delegate void State();
	[Header("Used objects")]
	public Animator anim;
    public BoxCollider2D box;
    public Rigidbody2D rigid;
	[Header("Actions fields")]
    public float detectRange;
    public float attackRange;
    public float velocity;
    public float strafeVelocity;
    public Vector2 jumpVelocity;
    public float fixedWait;
    public float randomWait;
    /// <summary>
    /// Idle's current wait in seconds: fixedWait plus a random part, re-rolled whenever Idle is
    /// entered from fall or endAttack.
    /// </summary>
    private float finalWait;
    private float waitDelta;
    private bool playerDetected;
    private bool grounded;
    private bool waiting;

    [Header("Raycast fields")]
    public float raycastDistance;
    public LayerMask groundLayer;

    /*Este script representa un enemigo, Venus, 
     * que posee diferentes formas de avanzar:*/
    private State currentAction;

    // Use this for initialization
    void Start ()
    {
        //inicializa la accion actual como un idle
        currentAction = Idle;
        //inicializa el tiempo de espera al principio
        finalWait = fixedWait + Random.Range(0, randomWait);
        // Starting waitDelta at finalWait lets an alerted enemy act on its first Idle frame
        // instead of waiting.
        waitDelta = finalWait;
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (GameManager.gManager.paused)
        {
            return; 
        }
        detectGround();
        currentAction();
    }

    private void Idle()
    {
        if (!grounded)
        {
            currentAction = fall;
            return;
        }

        waitDelta += Time.deltaTime;
        //busque si hay algun jugador cerca..
        float relDistance = EnemFunc.GetNearestPlayerDistance(transform.position).magnitude;
        // Alerted enemies act on a timer; otherwise they act once a player is within detectRange
        // or already detected, and after that they act on every Idle frame with no wait.
        if (((GameManager.gManager.enemiesAlerted) && (waitDelta >= finalWait)) ||
            ((!GameManager.gManager.enemiesAlerted) && (playerDetected || (relDistance < detectRange))))
        {
            if (!playerDetected)
            {
                playerDetected = true;
                Shout();
            }
            // Integer Range(0,5) yields 0 to 4 stored as float: 0 and 1 walk (two in five), 2
            // jumps (one in five), 3 and 4 strafe (two in five).
            float option = Random.Range(0, 5);
            if (option <= 1)
                currentAction = walk;
            else if (option == 2)
                currentAction = jump;
            else if (option >= 3)
                currentAction = startStrafe;
        }

        anim.SetBool("Walking", false);
    }

    private void walk()
    {
        if (!grounded)
        {
            currentAction = fall;
            return;
        }

        // Flip runs when the player is on the side not faced; flipped true means facing +x, as the
        // jump velocity shows.
        Vector3 playerPos = EnemFunc.GetNearestPlayer(transform.position).position;
        //comprobar si su posicion esta en sentido contrario al enemigo, y guardarla
        if ((playerPos.x < transform.position.x && flipped) || (playerPos.x > transform.position.x && !flipped))
            Flip();

        // Only horizontal distance counts, so a player directly above within attackRange still
        // triggers an attack.
        if (Mathf.Abs(playerPos.x - transform.position.x) > attackRange)
        {
            anim.SetBool("Walking", true);
            //movimiento hacia el jugador mientras este fuera de la zona
            if (playerPos.x > transform.position.x)
                rigid.velocity = new Vector2(velocity, 0);
            else
                rigid.velocity = new Vector2(-velocity, 0);
        }
        else
        {
                //comenzar a pegarle al jugador
            currentAction = wait;
                // wait does nothing, so the enemy stays put until endAttack puts it back in Idle.
                waiting = true;
                anim.SetTrigger("Attack");
                anim.SetBool("Walking", false);
                waitDelta = 0;
            
        }
    }

    private void wait()
    {
    }

    private void startStrafe()
    {
        waitDelta = 0;
        currentAction = strafe;
    }

    private void strafe()
    {
        if (!grounded)
        {
            currentAction = fall;
            return;
        }

        // Backs away for one second of grounded frames, then waitDelta resets and walk takes over.
        waitDelta += Time.deltaTime;

        if (waitDelta < 1)
        {
            Vector3 playerPos = EnemFunc.GetNearestPlayer(transform.position).position;
            //comprobar si su posicion esta en sentido contrario al enemigo, y guardarla
            if ((playerPos.x < transform.position.x && flipped) || (playerPos.x > transform.position.x && !flipped))
                Flip();

            anim.SetBool("Walking", true);
            //movimiento alejandose del jugador usando strafeVelocity
            if (playerPos.x > transform.position.x)
                rigid.velocity = new Vector2(-strafeVelocity, 0);
            else
                rigid.velocity = new Vector2(strafeVelocity, 0);
        }
        else
        {
            waitDelta = 0;
            currentAction = walk;
        }
    }

    private void jump()
    {
        // Switches to fall at once; fall ignores grounded while velocity.y is positive, so the
        // enemy is not sent back to Idle before it leaves the ground.
        currentAction = fall;
        waitDelta = 0;

        Vector3 playerPos = EnemFunc.GetNearestPlayer(transform.position).position;
        //orientar a venus en dirección al jugador
        if ((playerPos.x < transform.position.x && flipped) || (playerPos.x > transform.position.x && !flipped))
            Flip();

        //lanzamiento del enemigo en direccion al jugador
        if (flipped)
            rigid.velocity = new Vector2(jumpVelocity.x, jumpVelocity.y);
        else
            rigid.velocity = new Vector2(-jumpVelocity.x, jumpVelocity.y);
    }

    private void fall()
    {
        if (grounded)
        {
            if (rigid.velocity.y <= 0)
            {
                finalWait = fixedWait + Random.Range(0, randomWait);
                currentAction = Idle;
            }
        }    
    }

    private void endAttack()
    {
        finalWait = fixedWait + Random.Range(0, randomWait);
        currentAction = Idle;
    }

    public override void Flip()
    {
        base.Flip();
        transform.localScale = new Vector3(transform.localScale.x *-1, transform.localScale.y, transform.localScale.z);
    }

    private void detectGround()
    {
        // Casts from the bottom centre of the box (offset minus half its height, ignoring scale)
        // straight down for raycastDistance against groundLayer; a hit converts to true.
        var tileHit = Physics2D.Raycast(transform.position + (Vector3)box.offset + new Vector3(0, -box.size.y/2, 0), Vector2.down, raycastDistance, groundLayer);
        grounded = tileHit;
        anim.SetBool("OnAir", !grounded);
    }

    public override void Die()
    {
        base.Die();
        DieShout();
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        anim.SetTrigger("Die");
        // wait is empty, so the dead enemy stops acting; downward speed is cleared while upward
        // speed is kept.
        currentAction = wait;
        rigid.velocity = new Vector2(0, Mathf.Max(0, rigid.velocity.y));
    }

    public void destroySelf()
    {
        Destroy(gameObject);
    }

    public void setMultiplier(int i)
    {
        // Example with i = 10: multiplier 0.35, anim.speed 0.875, life and velocity times 0.975
        // (life 100 becomes 97), score 97 * 100 * 10 = 97000, both waits cut by about 11.7%; score
        // uses the already scaled life.
        float multiplier = 0.035f * i;
        anim.speed = 0.7f + (multiplier/2);
        life = (int)((0.8f + (multiplier / 2)) * life);
        velocity = (0.8f + (multiplier / 2)) * velocity;
        score = life * 100 * i;
        fixedWait -= (fixedWait/3) * multiplier;
        randomWait -= (randomWait/3) * multiplier;
    }

    public override void Damage(int damage)
    {
        base.Damage(damage);
        // Only the first hit shouts; later hits find playerDetected already set.
        if (!playerDetected)
        {
            playerDetected = true;
            Shout();
        }
    }

    public void Activate()
    {
        playerDetected = true;
    }

    public void Frighten()
    {
        if (!playerDetected)
        {
            playerDetected = true;
            Shout();
        }
    }
}

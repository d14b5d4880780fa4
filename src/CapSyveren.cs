/*
 * Drives an enemy through a delegate state machine: Update runs currentState each frame while life
 * is positive, and each state method assigns the next one. It idles until a player is detected,
 * then picks by distance between a close attack, an order animation followed by strafing, or
 * walking in, and returns to chooseAction after each strafe. The Animator integer Action follows
 * the state, and some transitions wait on animation progress (normalizedTime). After death, Update
 * runs a timed alpha toggle and then destroys the object.
 */
using UnityEngine;

public class CapSyveren : BasicEntity
{

    public Animator anim;
    public Rigidbody2D rigid;
    public BoxCollider2D box;
    public SpriteRenderer spr;

    public float detectionRange;
    public float attackRange;
    public float closeRange;
    public float moveVelocity;
    public float strafeVelocity;
    public Vector2 strafeTimeR;
    public GameObject[] drops;

    /// <summary>
    /// Rolled anew for each strafe, between strafeTimeR.x and strafeTimeR.y.
    /// </summary>
    private float strafeTime;

    /// <summary>
    /// Shared timers: strafe clocks while alive, and removal timers after Die resets them.
    /// </summary>
    float timeCount;
    float timeCount2;
    private State currentState;

    /// <summary>
    /// If the game manager has already alerted enemies, idling is skipped and the enemy acts at
    /// once.
    /// </summary>
    protected void Start()
    {
        if (!GameManager.gManager.enemiesAlerted)
            currentState = startIdle;
        else
            currentState = chooseAction;
    }

    protected void Update()
    {
        if (GameManager.gManager.paused)
            return;
        
        if (life > 0)
        {
            currentState();
        }
        else
        {
            // While dead, removal only advances on frames where the current animation is more than
            // 90% through.
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
            {
                DestroyItself();
            }
        }
    }

    private void startIdle() {
        currentState = idling;
    }

    private void idling()
    {
        if (EnemFunc.DetectPlayerXY(transform.position, detectionRange)) 
        {

            anim.SetInteger("Action", 1);

            currentState = chooseAction;

            Shout();
        }
    }

    /// <summary>
    /// Chooses by distance band. Within closeRange it starts an attack. Between closeRange and
    /// attackRange it plays the order animation. Beyond attackRange the int Random.Range excludes
    /// its max, so it rolls 0 or 1 and picks order or move with equal odds.
    /// </summary>
    private void chooseAction() {
        if(EnemFunc.DetectPlayer(transform.position, closeRange)){
            int action = Random.Range(0, 1);
            if (action == 0) {
                currentState = startAttack;
            }
        }
        else if(!EnemFunc.DetectPlayer(transform.position, closeRange) && EnemFunc.DetectPlayer(transform.position, attackRange)) {
            int action = Random.Range(0, 1);
            if (action == 0) {
                currentState = startAttackOrder;
            }
        }else if(!EnemFunc.DetectPlayer(transform.position, attackRange)){
            int action = Random.Range(0, 2);
            if(action == 0){
                currentState = startAttackOrder;
            }else if(action == 1){
                currentState = startMove;
            }
        }

    }

    /// <summary>
    /// Attacking only holds Action 4. It is left when StartStrafe is called from outside, as
    /// CapSyverenActions.toStrafe does.
    /// </summary>
    private void startAttack() {
        currentState = Attacking;
    }
    private void Attacking() {
        anim.SetInteger("Action", 4);
    }

    private void startAttackOrder() {
        anim.SetInteger("Action", 3);
        FlipToPlayer();
        currentState = attackOrder;
    }

    /// <summary>
    /// Waits until the order animation is 90% through before strafing.
    /// </summary>
    private void attackOrder() {
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
        {
            currentState = StartStrafe;
        }
    }

    private void startMove() {
        anim.SetInteger("Action", 5);
        FlipToPlayer();
        currentState = Moving;
    }

    /// <summary>
    /// Walks horizontally at moveVelocity, keeping the current vertical velocity, until a player is
    /// within attackRange.
    /// </summary>
    private void Moving() {
        rigid.velocity = new Vector2(moveVelocity * -flipMultiplier, rigid.velocity.y);

        if (EnemFunc.DetectPlayer(transform.position, attackRange))
        {
            currentState = StartStrafe;
        }
    }

    /// <summary>
    /// Public so it can be triggered from outside. It resets both clocks and rolls the duration;
    /// for example, strafeTimeR (1, 3) gives a strafe of 1 to 3 seconds.
    /// </summary>
    public void StartStrafe()
    {
        currentState = Strafing;
        strafeTime = Random.Range(strafeTimeR.x, strafeTimeR.y);
        timeCount = 0f;
        timeCount2 = 0f;
        anim.SetInteger("Action", 2);

        FlipToPlayer();

        
    }


    /// <summary>
    /// timeCount measures the whole strafe, and timeCount2 the time since the last change of
    /// direction.
    /// </summary>
    void Strafing()
    {       
        timeCount += Time.deltaTime;
        timeCount2 += Time.deltaTime;

        rigid.velocity = new Vector2(strafeVelocity, rigid.velocity.y);

        

        // The threshold is re-rolled every frame, so a reversal comes after a random 0.3 to 1.4 s.
        // The sign of strafeVelocity carries over into later strafes.
        if (timeCount2 >= Random.Range(0.3f, 1.4f)) {
            timeCount2 = 0f;
            strafeVelocity *= -1;
        }

        if (timeCount >= strafeTime) {
            currentState = chooseAction;
        }

    }

    public override void Die()
    {
        base.Die();

        DieShout();

        anim.SetTrigger("Die");
        timeCount = 0f;
        timeCount2 = 0f;
        // Putting the collider's object on Ignore Raycast keeps raycasts from hitting the dying
        // enemy.
        box.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    /// <summary>
    /// For the first second only timeCount grows. After that, timeCount2 grows, and timeCount is
    /// pulled back to 1 each time it reaches 1.03, which negates the sprite alpha about every 0.03
    /// s. After 1.5 s more, the object is destroyed.
    /// </summary>
    public void DestroyItself()
    {
        timeCount += Time.deltaTime;
        if (timeCount > 1.0f)
        {
            timeCount2 += Time.deltaTime;

            if (timeCount >= 1.03f)
            {
                timeCount = 1f;
                spr.color = new Color(1f, 1f, 1f, -spr.color.a);
            }

            if (timeCount2 >= 1.5f)
            {

                Destroy(gameObject);
            }
        }
    }

    private void FlipToPlayer() {
        if (EnemFunc.GetNearestPlayer(transform.position).position.x < transform.position.x && flipped)
        {
            Flip();
        }
        else if (EnemFunc.GetNearestPlayer(transform.position).position.x > transform.position.x && !flipped)
        {
            Flip();
        }
    }

    public override void Flip() {
        base.Flip();
        transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
    }

    /// <summary>
    /// Scales stats by level i. With i = 10: multip = 0.35, anim speed 1.05, both velocities
    /// multiplied by 0.975, life += (int)0.7 = 0, and score = life * 100 * 10.
    /// </summary>
    public void setMultiplier(int i) {

        float multip = 0.035f * i;

        anim.speed = 0.7f + multip;

        moveVelocity *= 0.8f + (multip/2);
        strafeVelocity *= 0.8f + (multip/2);

        life += (int)(multip * 2);

        score = life * 100 * i;
    }

    /// <summary>
    /// A hit wakes an idling, living enemy the same way detection does, shout included.
    /// </summary>
    public override void Damage(int damage)
    {
        base.Damage(damage);

        if (currentState == idling && !dead)
        {
            anim.SetInteger("Action", 1);

            currentState = chooseAction;

            Shout();

        }
    }

    /// <summary>
    /// Activate wakes an idling enemy silently, while Frighten also shouts. Neither method checks
    /// dead.
    /// </summary>
    public void Activate() {
        if (currentState == idling)
        {
            anim.SetInteger("Action", 1);
            currentState = chooseAction;
        }
    }
    public void Frighten()
    {
        if (currentState == idling)
        {
            anim.SetInteger("Action", 1);
            currentState = chooseAction;

            Shout();
        }
    }

    private delegate void State();
}

/*
 * Melee-and-jump enemy run by a delegate state machine that Update advances each frame while life
 * is above 0. It stays inert until playState starts it with an advance or a jump. From then on,
 * SelectMove picks an action by distance bands to the nearest player. Each action sets the
 * animator's State integer and faces the player. It returns to SelectMove near the end of its
 * clip, when the player comes within range, or on landing from a jump.
 */
using UnityEngine;

public class Gogouhnja : BasicEntity {

    public int selectState;
    public Rigidbody2D rigid;
    public Animator anim;
    public BoxCollider2D box;
    public float attackRange;
    public float backOffRange;
    public float detectionRange;
    public float velocity;
    public float jumpVelocity;
    public float backoff;
    public float delay;
    [HideInInspector]
    public bool canAdvance;

    private delegate void State();
    private State currentState;

    void Start()
    {
        // voidFunc keeps the enemy inert until playState is called. playState 0 starts an advance,
        // 1 starts a jump, and any other value does nothing.
        currentState = voidFunc;
    }

    void SelectMove()
    {
        // Within backOffRange it chooses melee or backstep, one in two each. Between backOffRange
        // and attackRange it chooses advancing melee, shoot or jumping melee, one in three each.
        // Beyond attackRange it advances. If no branch matches, SelectMove stays and retries next
        // frame.
        if (EnemFunc.DetectPlayer(transform.position, backOffRange))
        {
            int rand = Random.Range(0, 2);
            if (rand == 0)
                currentState = StartMelee;
            else if (rand == 1)
                currentState = StartBackstep;
        }//backOffRange
        else if (!EnemFunc.DetectPlayer(transform.position, backOffRange)
            && EnemFunc.DetectPlayer(transform.position, attackRange))
        {
            int rand = Random.Range(0, 3);
            if(rand == 0)
                currentState = StartAdvanceMelee;
            else if(rand == 1)
                currentState = StartShoot;
            else if (rand == 2)
                currentState = StartJumpMelee;
        }//attackRange
        else if (!EnemFunc.DetectPlayer(transform.position, attackRange))
            currentState = StartAdvance;
    }//SelectMove

    void StartAdvanceMelee() { startState(6, AdvanceMelee); }

    void AdvanceMelee() { Advance(); endState(); }

    void StartJumpMelee() { startState(7, JumpMelee); }

    void JumpMelee() { Jump(); }

    void StartMelee() { startState(4, Melee); }

    void Melee() { rigid.velocity = new Vector2(0, rigid.velocity.y); endState(); }

    void StartBackstep() { startState(5, Backstep); }

    /// <summary>
    /// Pushes with the opposite sign to Advance's walking push.
    /// </summary>
    void Backstep() { rigid.velocity = new Vector2(backoff * flipMultiplier, rigid.velocity.y); endState(); }

    /// <summary>
    /// Starts a state as StartAdvance does: its animation, the state, facing the player.
    /// </summary>
    void startState(int animState, State next)
    {
        anim.SetInteger("State", animState);
        currentState = next;
        FlipToPlayer();
    }

    /// <summary>
    /// Back to SelectMove once the state's animation has played.
    /// </summary>
    void endState()
    {
        // A layer 0 normalizedTime of 0.9 means 90% through the current clip, so each state ends
        // just before its animation finishes.
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
            currentState = SelectMove;
    }

    void StartAdvance()
    {
        anim.SetInteger("State", 1);
        currentState = Advance;
        FlipToPlayer();
    }//StartAdvance

    void Advance()
    {
        // canAdvance is toggled from outside. While it is false the body holds still horizontally,
        // but the state keeps running.
        if (canAdvance)
        {
            rigid.velocity = new Vector2(velocity * -flipMultiplier, rigid.velocity.y);
        }
        else
        {
            rigid.velocity = new Vector2(0, rigid.velocity.y);
        }
        // As a state of its own, it hands back to SelectMove once the player is within attackRange.
        if (currentState == new State(Advance) && EnemFunc.DetectPlayer(transform.position, attackRange))
            currentState = SelectMove;
    }//Advance

    void StartAdvanceShooting() { startState(9, AdvanceShooting); }

    void AdvanceShooting() { Advance(); endState(); }

    void StartShoot() { startState(8, Shoot); }

    void Shoot() { rigid.velocity = new Vector2(0, rigid.velocity.y); endState(); }

    void StartJumping()
    {
        anim.SetInteger("State", 2);
        currentState = Jump;
    }//StartJumping

    void Jump()
    {
        // Falling with no ground within 0.01 under the collider switches State to 3. Once State is
        // 3, touching ground sets it back to 2 and hands over to Landing, which returns to
        // SelectMove on the next frame.
        if(rigid.velocity.y < 0 && anim.GetInteger("State") != 3)
        {
            if (!Physics2D.BoxCast(new Vector2(transform.position.x + box.offset.x
                , transform.position.y + box.offset.y), box.size, 0
                , Vector2.down, 0.01f, LayerMask.GetMask("Ground")))
            {
                anim.SetInteger("State", 3);
            }
        }
        if (anim.GetInteger("State") == 3)
        {
            if (Physics2D.BoxCast(new Vector2(transform.position.x + box.offset.x
                , transform.position.y + box.offset.y), box.size, 0
                , Vector2.down, 0.01f, LayerMask.GetMask("Ground")))
            {
                anim.SetInteger("State", 2);
                currentState = Landing;
            }
        }
    }//Jump

    void Landing()
    {
        currentState = SelectMove;
    }

    void Update()
    {
        if (life > 0)
            currentState();
    }//Update

    void FlipToPlayer()
    {
        if (EnemFunc.GetNearestPlayer(transform.position).position.x < transform.position.x && flipped)
            Flip();
        else if (EnemFunc.GetNearestPlayer(transform.position).position.x > transform.position.x && !flipped)
            Flip();
    }//FlipToPlayer

    public override void Flip()
    {
        base.Flip();
        transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
    }//Flip

    void voidFunc() { }

    public void playState(int i)
    {
        if (i == 0)
        {
            currentState = StartAdvance;
        }
        else if(i == 1)
        {
            currentState = StartJumping;
        }
    }

    public void JumpToPlayer()
    {
        // Vertical speed is jumpVelocity, and horizontal speed is the x of the nearest-player
        // distance, signed by -flipMultiplier.
        rigid.velocity = new Vector2(EnemFunc.GetNearestPlayerDistance(transform.position).x * -flipMultiplier * jumpVelocity / jumpVelocity, jumpVelocity);
    }
}

/*
 * Runs one ground enemy's behaviour as a state machine. currentState holds the method that Update
 * calls each frame while life is above zero, and the state methods replace it to move on. After
 * the enemy wakes from idle by sight, damage, Activate or Frighten, chooseAction walks it back
 * inside the screen area or picks at random between shooting, a grenade, moving and waiting. The
 * shoot and grenade states set currentState to null, and it stays null until startWait is called;
 * KohtniActions.toChoose does this. Once life reaches zero, Update waits for the death animation
 * to near its end and then blinks the sprite and destroys the object.
 */
using UnityEngine;

public class Kohtni : BasicEntity
{
	public Animator anim;
	public Rigidbody2D rigid;
	public BoxCollider2D box;
	public SpriteRenderer spr;
    public GameObject shooter;
    public EnemProj proj;
    public float detectionRange;
    public float granadeRange;
    public float attackRange;
    public float moveVelocity;
    public float strafeVelocity;
    /// <summary>
    /// Minimum (x) and maximum (y) seconds of one strafe, passed to Random.Range in StartStrafe.
    /// </summary>
    public Vector2 strafeTimeR;
    /// <summary>
    /// Assigned only in StartStrafe, but Moving and Wait also read it as their timeout, so they use
    /// the last strafe's length, or zero before any strafe.
    /// </summary>
    float strafeTime;
    /// <summary>
    /// Shared timer: Moving, Wait and Strafing each reset and use it, and after death it drives the
    /// fade in DestroyItself.
    /// </summary>
    float timeCount;
    /// <summary>
    /// Measures time since the last strafe direction swap, and the fade's total length after death.
    /// </summary>
    float timeCount2;

    delegate void State();

    /// <summary>
    /// While null, Update does nothing for a living enemy; the enemy waits for an outside call to
    /// restart it.
    /// </summary>
    State currentState;

	void Start ()
    {
        // If the game has already raised the alert, the enemy skips idling and engages at once.
        if(!GameManager.gManager.enemiesAlerted)
        { 
            currentState = new State(startIdle);
        }
        else
        {
            anim.SetTrigger("StartEngage");
            currentState = new State(chooseAction);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(GameManager.gManager.paused)
        {
            return;
        }

        if (life > 0)
        {
            if (currentState != null)
            {
                currentState();
            }
        }
        else
        {
            // A dead enemy lets the death animation reach 90% before fading out.
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
            {
                DestroyItself();
            }
        }
	}

    void startIdle()
    {
        currentState = new State(idling);
    }

    void idling()
    {
        if (EnemFunc.DetectPlayer(transform.position, detectionRange))
        {
            anim.SetTrigger("StartEngage");
            currentState = new State(chooseAction);
            Shout();
        }
    }

    void chooseAction()
    {
        FlipToPlayer();
        // Screen rectangle shrunk by the collider size, so the whole body fits on screen inside
        // it. Example: a screen 20 wide with a box 2 wide gives a zone 18 wide, with its edges 1
        // unit inside each side.
        Rect zone = new Rect();
        zone.size = GameManager.gManager.camara.screenRect.size - box.size;
        zone.center = GameManager.gManager.camara.screenRect.center;

        // The state is not changed here, so this branch repeats every frame and keeps walking
        // until the enemy is back inside the zone.
        if(this.transform.position.x > zone.xMax)
        {
            if(flipped)
            {
                Flip();
            }

            anim.SetBool("Walk", true);
            rigid.velocity = new Vector2(-moveVelocity, 0);
        }
        else if(this.transform.position.x < zone.xMin)
        {
            if (!flipped)
            {
                Flip();
            }

            anim.SetBool("Walk", true);
            rigid.velocity = new Vector2(moveVelocity, 0);
        }
        else if(EnemFunc.DetectPlayer(transform.position, granadeRange))
        {
            // The int Random.Range excludes its maximum, so rand is 0 to 4: attack, grenade and
            // move each have 1 in 5, and wait has 2 in 5.
            int rand = Random.Range(0, 5);

            if (rand == 0)
            {
                currentState = new State(startAttack);
            }
            else if (rand == 1)
            {
                currentState = new State(startGranade);
            }
            else if (rand == 2)
            {
                currentState = new State(startMove);
            }
            else 
            {
                currentState = new State(startWait);
            }
        }
        else if(EnemFunc.DetectPlayer(transform.position, attackRange))
        {
            // Values 0 to 3 give attack 1 in 4, move 1 in 4 and wait 1 in 2, the same odds as the
            // final branch.
            int rand = Random.Range(0, 4);

            if (rand == 0)
            {
                currentState = new State(startAttack);
            }
            else if (rand == 1)
            {
                currentState = new State(startMove);
            }
            else 
            {
                currentState = new State(startWait);
            }
        }
        else
        {
            int rand = Random.Range(0, 4);

            if (rand == 0)
            {
                currentState = new State(startAttack);
            }
            else if (rand == 1)
            {
                currentState = new State(startMove);
            }
            else 
            {
                currentState = new State(startWait);
            }
        }
    }

    void startAttack()
    {
        anim.SetBool("Walk", false);
        anim.SetTrigger("Shoot");
        // The animation now controls timing; the state loop resumes only when startWait is called.
        currentState = null;
    }

    void startGranade()
    {
        anim.SetBool("Walk", false);
        anim.SetTrigger("Granade");
        currentState = null;
    }

    void startMove()
    {
        anim.SetBool("Walk", true);
        FlipToPlayer();
        currentState = new State(Moving);
        timeCount = 0;
    }

    void Moving()
    {
        anim.SetBool("Walk", true);
        // The sign of flipMultiplier sets which way the enemy walks. The vertical speed is kept so
        // gravity still acts.
        rigid.velocity = new Vector2(moveVelocity * -flipMultiplier, rigid.velocity.y);

        // Getting inside attack range ends the walk early and switches to strafing.
        if (EnemFunc.DetectPlayer(transform.position, attackRange))
        {
            currentState = new State(StartStrafe);
            return;
        }

        timeCount += Time.deltaTime;

        if (timeCount >= strafeTime)
        {
            currentState = new State(chooseAction);
        }
    }

    /// <summary>
    /// Public so the animation relay can call it to return from an attack to the state loop.
    /// </summary>
    public void startWait()
    {
        anim.SetBool("Walk", false);
        timeCount = 0;

        currentState = new State(Wait);
    }

    void Wait()
    {
        anim.SetBool("Walk", false);
        timeCount += Time.deltaTime;
        rigid.velocity = new Vector2(0, rigid.velocity.y);

        if (timeCount >= strafeTime)
        {
            timeCount = 0;
            currentState = new State(chooseAction);
        }
    }

    public void StartStrafe()
    {
        anim.SetBool("Walk", true);
        FlipToPlayer();
        currentState = new State(Strafing);
        // The float Random.Range includes both ends of strafeTimeR.
        strafeTime = Random.Range(strafeTimeR.x, strafeTimeR.y);
        timeCount = 0;
        timeCount2 = 0;
        anim.SetInteger("Action", 2);
        // FlipToPlayer is called a second time here after the animation and timers are set.
        FlipToPlayer();
    }

    void Strafing()
    {
        anim.SetBool("Walk", true);
        timeCount += Time.deltaTime;
        timeCount2 += Time.deltaTime;
        rigid.velocity = new Vector2(strafeVelocity, rigid.velocity.y);
        // The threshold is drawn again every frame. The swap can happen any time after 0.3 s, and
        // it has surely happened once timeCount2 reaches 1.4 s.
        if (timeCount2 >= Random.Range(0.3f, 1.4f))
        {
            timeCount2 = 0;
            // The sign change is stored in the field, so the next strafe starts in whichever
            // direction this one ended.
            strafeVelocity *= -1;
        }

        if (timeCount >= strafeTime)
        {
            currentState = new State(chooseAction);
        }
    }

    public override void Die()
    {
        base.Die();
        DieShout();

        anim.SetTrigger("Die");
        // The timers are cleared so that DestroyItself starts counting from zero.
        timeCount = 0;
        timeCount2 = 0;
        // The collider's object moves to the Ignore Raycast layer, so raycasts stop finding the
        // corpse.
        box.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    /// <summary>
    /// Called every frame once the death animation passes 90%. Nothing visible happens for the
    /// first second.
    /// </summary>
    public void DestroyItself()
    {
        timeCount += Time.deltaTime;

        if (timeCount > 1)
        {
            timeCount2 += Time.deltaTime;

            // After the first second, timeCount is pinned back to 1 each time it reaches 1.03. The
            // alpha's sign flips every 0.03 s, so the sprite blinks for 1.5 s until timeCount2
            // ends it.
            if (timeCount >= 1.03f)
            {
                timeCount = 1;
                spr.color = new Color(1, 1, 1, -spr.color.a);
            }

            if (timeCount2 >= 1.5f)
            {
                Destroy(gameObject);
            }
        }
    }

    public void FireProjectile()
    {
        // The shooter child's z rotation sets the firing angle, and flipped sets the side it fires
        // to.
        EnemFunc.FireProjectile(proj.id, shooter.transform.position, flipped, proj.velocity, shooter.transform.eulerAngles.z);
    }

    void FlipToPlayer()
    {
        // The enemy flips only when the nearest player is on the side it is not facing, so it
        // never flips twice in a row.
        if (EnemFunc.GetNearestPlayer(transform.position).position.x < transform.position.x && flipped)
        {
            Flip();
        }
        else if (EnemFunc.GetNearestPlayer(transform.position).position.x > transform.position.x && !flipped)
        {
            Flip();
        }
    }

    public override void Flip()
    {
        base.Flip();
        // Negating the x scale mirrors the sprite and every child, including the shooter, around
        // the pivot.
        transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
    }

    /// <summary>
    /// Scales the enemy by difficulty level i. Example with i = 10: percent is 0.35, animation
    /// speed is 1.05, both velocities are multiplied by 0.975, and life gains (int)0.7 = 0. The
    /// velocities are multiplied, so calling this twice compounds the change.
    /// </summary>
    public void setMultiplier(int i)
    {
        float percent = 0.035f * i;
        anim.speed = (0.7f + percent);
        moveVelocity *= (0.8f + percent / 2);
        strafeVelocity *= (0.8f + percent / 2);
        life = life + (int)(percent * 2);
        // The score comes from the adjusted life, so it grows both with life and with i.
        score = life * 100 * i;
    }
    public override void Damage(int damage)
    {
        base.Damage(damage);
        // Delegates compare equal by target and method, so a new delegate for idling matches when
        // the enemy is still idle.
        if (currentState == new State(idling) && !dead)
        {
            anim.SetInteger("Action", 1);
            currentState = new State(chooseAction);
            Shout();
        }
    }

    public void Activate()
    {
        // Same wake-up as Frighten, but without the shout.
        if (currentState == new State(idling))
        {
            anim.SetInteger("Action", 1);
            currentState = new State(chooseAction);
        }
    }


    public void Frighten()
    {
        if (currentState == new State(idling))
        {
            anim.SetInteger("Action", 1);
            currentState = new State(chooseAction);
            Shout();
        }
    }
}

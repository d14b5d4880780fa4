/*
 * Runs a ground enemy as a state machine held in a delegate: Update calls currentState once per
 * frame while life is above zero, and each state method either keeps working or assigns the next
 * state. Most behaviours come in pairs. A Start method runs for one frame to set the animator's
 * "Action" integer, the velocity and the timers, and the paired method then waits for ground
 * contact, a timer or the clip's normalizedTime before switching. startEngaging is the hub that
 * picks the next behaviour from the personality, the player's distance band and onCamera. The
 * timers timeCount and timeCount2 are shared and reused by many states, so each Start method
 * resets the ones it needs. Once life reaches zero, Update stops the state machine, lands an
 * explosion-thrown body and fades the object out.
 */
using UnityEngine;
using Rewired;
using Rewired.UI.ControlMapper;

/// <summary>
/// Animator states are chosen through the "Action" integer, and several values are reused. For
/// example, 2 drives both running and the melee charge, and 6 drives both the plunge and the end of
/// the rat attack.
/// </summary>
[System.Serializable]
public class FootEnemy : BasicEntity
{
    /// <summary>
    /// Every state is a parameterless method of this instance, so comparing a State with == matches
    /// only when both the target and the method are the same.
    /// </summary>
    public delegate void State();

    /// <summary>
    /// Start can replace the inspector value with any member except BRAVE, so BRAVE survives only
    /// when it was set on the prefab and the 1-in-3 reroll does not happen.
    /// </summary>
    public enum Personalities
    {
        BRAVE, COWARD, AGRESSIVE, CAUTIOUS, FLANKER
    }

    [SerializeField]
    private Animator anim;
    [SerializeField]
    private Rigidbody2D rigid;
    [SerializeField]
    private BoxCollider2D box;
    [SerializeField]
    private SpriteRenderer spr;
    /// <summary>
    /// Radius used only while chatting, through EnemFunc.DetectPlayerXY, to notice a player.
    /// </summary>
    public float detectionRange;
    /// <summary>
    /// Minimum (x) and maximum (y) for the attackRange rolled in Start.
    /// </summary>
    public Vector2 rAttackRange;
    /// <summary>
    /// Overwritten in Start by a roll inside rAttackRange, so a value set in the inspector does not
    /// survive.
    /// </summary>
    public float attackRange;
    public float moveVelocity;
    public LayerMask ground;
    public bool canDetectEnemy = true;
    public Transform shooter;
    public int selectedProj;
    /// <summary>
    /// Inner distance band: a player within it counts as close, and close players trigger
    /// back-steps or melee.
    /// </summary>
    public float backStepRange;
    public Vector2 backStepVelocity;
    public Vector2 jumpForwardVelocity;
    public Vector2 toProneVelocity;
    [HideInInspector]
    public FootEnemyActions fa;
    /// <summary>
    /// Rolled 0 to 2 in StartMoving. A value of 0 lets Moving try to climb even when the player is
    /// not higher.
    /// </summary>
    int randomMoveAction;
    Vector2 knockback;
    float strafeTime;
    public float strafeVelocity;
    public float strafeTimeLow;
    public float strafeTimeHigh;
    public AudioClip[] dieSounds;
    public AudioClip[] sounds;
    /// <summary>
    /// Indexed by selectedProj in the calc methods and by the int argument of the Fire and Launch
    /// methods. Every index must be in range.
    /// </summary>
    public EnemProj[] projectiles = new EnemProj[1];
    /// <summary>
    /// timeCount and timeCount2 are shared by many states, each with its own meaning: elapsed time,
    /// a reversal timer, a charge length or the fade clock after death.
    /// </summary>
    float timeCount, timeCount2, chatThreshold;
    public State currentState;
    /// <summary>
    /// When false, the ranged choices in startEngaging's far band are skipped.
    /// </summary>
    public bool onCamera;
    /// <summary>
    /// Set by searchItems. startEngaging and moveToObject give it priority over fighting until it
    /// is cleared.
    /// </summary>
    GameObject target;
    public Personalities personality;
    PlayerData selectedPlayer;
    public float rayCastFrontRange, rayCastUpRange;

    private void Start()
    {
        // Int Random.Range excludes the maximum, so 0 comes up with a 1-in-3 chance, and a reroll
        // then picks one of four personalities with 1-in-4 each.
        int ran = Random.Range(0, 3);
        if(ran == 0)
        {
            ran = Random.Range(0, 4);
            if (ran == 0)
                personality = Personalities.AGRESSIVE;
            else if (ran == 1)
                personality = Personalities.CAUTIOUS;
            else if (ran == 2)
                personality = Personalities.COWARD;
            else if (ran == 3)
                personality = Personalities.FLANKER;
        }

        // For example, with rAttackRange (3, 6) each enemy gets its own range somewhere between 3
        // and 6.
        attackRange = Random.Range(rAttackRange.x, rAttackRange.y);
        // A state already assigned, for example by SetAction, is kept instead of the default chat
        // or engage.
        if (currentState != null) return;
        // Without a game manager, or before the global alert, the enemy starts idle. Otherwise it
        // plays the engage trigger and enters the hub immediately.
        if (GameManager.gManager == null || !GameManager.gManager.enemiesAlerted)
            currentState = new State(StartChat);
        else
        {
            currentState = new State(startEngaging);
            anim.SetTrigger("StartEngage");
            FlipToPlayer();
        }
    }

    private void Update()
    {
        if (GameManager.gManager.paused) return;
        if (life > 0)
            currentState();
        else
        {
            // An enemy killed by setExplosionDie has damageType -1 and hitCount 1. While it is
            // airborne this box cast looks for ground, and on landing it snaps to the hit point,
            // clears the z rotation and sets hitCount to 2 so the landing runs once.
            if (damageType == -1 && hitCount != 2)
            {
                // The cast uses half the collider size and only 0.05 units of travel, so it
                // reports ground only when the body is nearly touching it.
                RaycastHit2D ray = Physics2D.BoxCast(new Vector2(transform.position.x + box.offset.x, transform.position.y + box.offset.y), box.size / 2, 0, Vector2.down, 0.05f, ground);
                if (ray)
                {
                    anim.SetInteger("Action", 2);
                    rigid.velocity = Vector2.zero;
                    transform.position = ray.point;
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
                    hitCount = 2;
                    box.enabled = true;
                }
            }
            // Once the death clip passes 90 %, DestroyItself is called every frame to run the
            // blink-out timer.
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
            {
                DestroyItself();
            }
        }
    }

    public void searchItems()
    {
        // Clearing first means a search that finds nothing leaves target null and the current
        // state unchanged.
        target = null;
        Rect sr = GameManager.gManager.camara.screenRect;
        // Casts a box the size of the camera's screen rectangle over the "Pickupables" layer, so
        // only items in that area are considered.
        RaycastHit2D[] rays = Physics2D.BoxCastAll(sr.center, sr.size, 0, Vector2.up, 0.05f, LayerMask.GetMask("Pickupables"));
        foreach (RaycastHit2D ray in rays)
        {
            if (ray.collider.gameObject.GetComponentInChildren<EnemyPickupable>() != null)
            {
                // Keeps the nearest object that has an EnemyPickupable in its children. The first
                // match is taken as is, and each later match replaces it only if it is closer.
                if (target == null)
                    target = ray.collider.gameObject;
                else if (Vector2.Distance(transform.position, ray.collider.transform.position) < Vector2.Distance(transform.position, target.transform.position))
                    target = ray.collider.gameObject;
            }

        }
        if (target != null)
            currentState = new State(moveToObject);

    }

    private void startEngaging()
    {
        // Clears the kinematic flag that Climbing sets, so physics applies again once the enemy is
        // back in the hub.
        rigid.isKinematic = false;
        // Nothing is chosen until the current clip, such as the engage or landing clip, is 90 %
        // done.
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
        {
            FlipToPlayer();
            // Decisions are made in priority order: a pickup target first, then a global forced
            // action, then the personality table.
            if (target != null)
            {
                currentState = new State(moveToObject);
                return;
            }

            // StartForcedAction is called directly rather than assigned. For a forced action it
            // does not handle, the state stays startEngaging and this check repeats on the next
            // frame.
            if (GameManager.gManager.forcedAction != 0)
            {
                StartForcedAction();
                return;
            }

            // Each personality tests three distance bands: within backStepRange (close), within
            // attackRange (mid) or beyond it (far). When a branch assigns nothing, the enemy stays
            // here and rolls again on a later frame.
            switch (personality)
            {
                case Personalities.BRAVE:
                    if (EnemFunc.DetectPlayer(transform.position, backStepRange))
                    {
                        int ran = Random.Range(0, 2);
                        if (ran == 0)
                            currentState = new State(StartBackStepping);
                        else if (ran == 1)
                            currentState = new State(StartMeleeAttack);
                    }
                    else if (!EnemFunc.DetectPlayer(transform.position, backStepRange) && EnemFunc.DetectPlayer(transform.position, attackRange))
                    {
                        int ran = Random.Range(0, 6);
                        if (ran == 0)
                            currentState = new State(StartGranadeAttack);
                        else if (ran == 1)
                            currentState = new State(StartProne);
                        else if (ran == 2)
                            currentState = new State(StartPistolAttack);
                        else if (ran == 3)
                            currentState = new State(StartMeleeAttack);
                        else if (ran == 4)
                            currentState = new State(StartPlunge);
                        else if (ran == 5)
                            currentState = new State(StartRatAttack);
                    }
                    else if (!EnemFunc.DetectPlayer(transform.position, attackRange))
                    {
                        // In the far band, the two ranged choices need onCamera. When it is false
                        // they fall back to StartMoving for BRAVE only.
                        int ran = Random.Range(0, 4);
                        if (ran == 0)
                            currentState = new State(StartMoving);
                        else if (ran == 1)
                            currentState = new State(StartFrontJump);
                        else if (ran == 2 && onCamera)
                            currentState = new State(StartPistolAttack);
                        else if (ran == 3 && onCamera)
                            currentState = new State(StartRatAttack);
                        else
                            currentState = new State(StartMoving);
                    }
                    break;
                case Personalities.AGRESSIVE:
                    if (EnemFunc.DetectPlayer(transform.position, backStepRange))
                    {
                        int ran = Random.Range(0, 2);
                        if (ran == 0)
                            currentState = new State(StartBackStepping);
                        else if (ran == 1)
                            currentState = new State(StartMeleeAttack);
                    }
                    else if (!EnemFunc.DetectPlayer(transform.position, backStepRange) && EnemFunc.DetectPlayer(transform.position, attackRange))
                    {
                        int ran = Random.Range(0, 4);
                        if (ran == 0)
                            currentState = new State(StartGranadeAttack);
                        else if (ran == 1)
                            currentState = new State(StartProne);
                        else if (ran == 2)
                            currentState = new State(StartMeleeAttack);
                        else if (ran == 3)
                            currentState = new State(StartPlunge);
                    }
                    else if (!EnemFunc.DetectPlayer(transform.position, attackRange))
                    {
                        int ran = Random.Range(0, 2);
                        if (ran == 0)
                            currentState = new State(StartMoving);
                        else if (ran == 1)
                            currentState = new State(StartFrontJump);
                    }
                    break;
                case Personalities.CAUTIOUS:
                    if (EnemFunc.DetectPlayer(transform.position, backStepRange))
                    {
                        currentState = new State(StartBackStepping);
                    }
                    else if (!EnemFunc.DetectPlayer(transform.position, backStepRange) && EnemFunc.DetectPlayer(transform.position, attackRange * 1.1f))
                    {
                        int ran = Random.Range(0, 6);
                        if (ran == 0)
                            currentState = new State(StartGranadeAttack);
                        else if (ran == 1)
                            currentState = new State(StartProne);
                        else if (ran == 2)
                            currentState = new State(StartPistolAttack);
                        else if (ran == 3)
                            currentState = new State(StartMeleeAttack);
                        else if (ran == 4)
                            currentState = new State(StartPlunge);
                        else if (ran == 5)
                            currentState = new State(StartRatAttack);
                    }
                    else if (!EnemFunc.DetectPlayer(transform.position, attackRange*1.1f))
                    {
                        // Out of five outcomes, only 0 and, when on camera, 2 to 4 pick a
                        // behaviour. The other rolls leave the enemy in startEngaging to roll
                        // again.
                        int ran = Random.Range(0, 5);
                        if (ran == 0)
                            currentState = new State(StartMoving);
                        else if (ran == 2 && onCamera)
                            currentState = new State(StartPistolAttack);
                        else if (ran == 3 && onCamera)
                            currentState = new State(StartRatAttack);
                        else if (ran == 4 && onCamera)
                            currentState = new State(StartProne);
                    }
                    break;
                case Personalities.FLANKER:
                    if(EnemFunc.DetectPlayer(transform.position, backStepRange))
                    {
                        currentState = new State(StartBackStepping);
                    }
                    else if (!EnemFunc.DetectPlayer(transform.position, backStepRange) && EnemFunc.DetectPlayer(transform.position, attackRange))
                    {
                        // Int Random.Range(0, 1) returns only 0, so FLANKER in the mid band always
                        // throws a grenade and in the far band always moves.
                        int ran = Random.Range(0, 1);
                        if (ran == 0)
                            currentState = new State(StartGranadeAttack);
                    }
                    else if (!EnemFunc.DetectPlayer(transform.position, attackRange))
                    {
                        int ran = Random.Range(0, 1);
                        if (ran == 0)
                            currentState = new State(StartMoving);
                    }

                    break;
                case Personalities.COWARD:
                    if (EnemFunc.DetectPlayer(transform.position, backStepRange))
                    {
                        int ran = Random.Range(0, 2);
                        if (ran == 0)
                            currentState = new State(StartBackStepping);
                        else if (ran == 1)
                            currentState = new State(StartMeleeAttack);
                    }
                    else if (!EnemFunc.DetectPlayer(transform.position, backStepRange) && EnemFunc.DetectPlayer(transform.position, attackRange))
                    {
                        int ran = Random.Range(0, 6);
                        if (ran == 0)
                            currentState = new State(StartGranadeAttack);
                        else if (ran == 1)
                            currentState = new State(StartProne);
                        else if (ran == 2)
                            currentState = new State(StartPistolAttack);
                        else if (ran == 3)
                            currentState = new State(StartMeleeAttack);
                        else if (ran == 4)
                            currentState = new State(StartPlunge);
                        else if (ran == 5)
                            currentState = new State(StartRatAttack);
                    }
                    else if (!EnemFunc.DetectPlayer(transform.position, attackRange))
                    {
                        int ran = Random.Range(0, 4);
                        if (ran == 0)
                            currentState = new State(StartMoving);
                        else if (ran == 1)
                            currentState = new State(StartFrontJump);
                        else if (ran == 2 && onCamera)
                            currentState = new State(StartPistolAttack);
                        else if (ran == 3 && onCamera)
                            currentState = new State(StartRatAttack);
                    }
                    break;
            }
        }
    }

    private void StartBackStepping()
    {
        timeCount = 0;
        // Jumps away from the facing direction, because the x component is negated against
        // flipMultiplier.
        rigid.velocity = new Vector2(backStepVelocity.x * -flipMultiplier, backStepVelocity.y);
        anim.SetInteger("Action", 0);
        currentState = new State(BackStepping);
    }

    private void BackStepping()
    {
        RaycastHit2D ray = Physics2D.BoxCast(new Vector2(transform.position.x + box.offset.x, transform.position.y + box.offset.y), box.size, 0, Vector2.down, 0.04f, ground);
        if (ray)
        {
            // Requiring a non-positive vertical velocity stops the check from ending the back-step
            // on its first frames, while the enemy is still touching the ground and rising.
            if (rigid.velocity.y <= 0)
            {
                currentState = new State(StartStrafe);
            }
        }
    }

    private void StartGranadeAttack()
    {
        anim.SetInteger("Action", 1);
        currentState = new State(GranadeAttack);
        // Zeroes horizontal speed and keeps the vertical part, so an enemy still in the air
        // finishes its fall.
        rigid.velocity = new Vector2(0, rigid.velocity.y);
    }

    private void GranadeAttack()
    {
        // A close player can cancel the throw. The end-of-clip check below runs afterwards, so
        // once the clip is 90 % done StartStrafe overrides that choice.
        if (EnemFunc.DetectPlayer(transform.position, backStepRange))
        {
            int ran = Random.Range(0, 3);
            if (ran == 0)
                currentState = new State(StartBackStepping);
            else if (ran == 1)
                currentState = new State(StartMeleeAttack);
            else if (ran == 2)
                currentState = new State(StartProne);
        }
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
        {
            int ran = Random.Range(0, 1);
            if (ran == 0)
                currentState = new State(StartStrafe);

        }
    }

    private void StartPistolAttack()
    {
        anim.SetInteger("Action", 4);
        currentState = new State(PistolAttack);
        FlipToPlayer();
    }

    private void PistolAttack()
    {
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
        {
            int ran = Random.Range(0, 1);
            if (ran == 0)
                currentState = new State(StartStrafe);

        }
    }
    private void StartMeleeAttack()
    {

        anim.SetInteger("Action", 2);
        currentState = new State(MeleeAttack);
        FlipToPlayer();
    }

    private void MeleeAttack()
    {
        // The attack ends only after the close-range swing (Action 5) has played, not while the
        // enemy is still charging in.
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f && anim.GetInteger("Action") == 5)
        {
            int ran = Random.Range(0, 1);
            if (ran == 0)
                currentState = new State(StartStrafe);

        }
        // Action 2 is the charge phase: the enemy runs in its facing direction until the player
        // enters backStepRange, then it stops and swings.
        if (anim.GetInteger("Action") == 2)
        {
            rigid.velocity = new Vector2(moveVelocity * flipMultiplier, rigid.velocity.y);
        }
        if (EnemFunc.DetectPlayer(transform.position, backStepRange))
        {
            anim.SetInteger("Action", 5);
            rigid.velocity = Vector2.zero;
        }
    }

    private void StartMoving()
    {
        anim.SetInteger("Action", 2);
        randomMoveAction = Random.Range(0, 3);
        currentState = new State(Moving);
        // Locks onto the nearest player when the move starts, and Moving keeps chasing that
        // player.
        selectedPlayer = EnemFunc.GetNearestPlayer(transform.position);
        FlipToPlayer();
    }

    private void Moving()
    {
        if(selectedPlayer == null)
        {
            selectedPlayer = EnemFunc.GetNearestPlayer(transform.position);
        }
        FlipToSelectedPlayer();
        rigid.velocity = new Vector2(moveVelocity * flipMultiplier, rigid.velocity.y);
        // The code treats flipped as facing right, so it casts right when flipped and left
        // otherwise. A wall within rayCastFrontRange ahead switches to a front jump.
        if (Physics2D.Raycast((Vector2)transform.position + box.offset, flipped ? Vector2.right : Vector2.left, rayCastFrontRange, ground))
        {
            currentState = new State(StartFrontJump);
        }
        // The enemy looks for a climb when the move roll was 0, when the y from
        // GetNearestPlayerDistance exceeds its own y, or always for FLANKER.
        if (randomMoveAction == 0 || (EnemFunc.GetNearestPlayerDistance(transform.position).y - transform.position.y > 0 || personality == Personalities.FLANKER))
        {
            // Casts straight up from the collider centre to just past its top edge (half height
            // plus 0.01), so only ground directly overhead starts a climb.
            RaycastHit2D ray = Physics2D.Raycast(new Vector2(transform.position.x + box.offset.x, transform.position.y + box.offset.y), Vector2.up, box.size.y / 2 + 0.01f, ground);
            if (ray)
            {
                if (rigid.velocity.y <= 0)
                    currentState = new State(StartClimb);
            }
        }
        // Later checks in this method overwrite earlier ones in the same frame, so reaching attack
        // range takes priority over jumping or climbing.
        if (EnemFunc.DetectPlayer(transform.position, attackRange))
        {
            if(GameManager.gManager.forcedAction != 0)
            {
                currentState = new State(StartForcedAction);
                return;
            }
            int ran = Random.Range(0, 3);
            if (ran == 0)
                currentState = new State(StartGranadeAttack);
            else if (ran == 1)
                currentState = new State(StartStrafe);
            else if (ran == 2)
                currentState = new State(StartProne);
        }


    }

    private void StartClimb()
    {
        timeCount = 0;
        anim.SetInteger("Action", 3);
        currentState = new State(Climbing);
        // Jumps straight up using only the y component of jumpForwardVelocity.
        rigid.velocity = new Vector2(0, jumpForwardVelocity.y);

    }

    private void Climbing()
    {
        // The x offset is mirrored when flipped to follow the localScale.x negation in Flip.
        // Touching ground above grabs it: the body turns kinematic and moves at fa.fixedVelocity.
        if (Physics2D.BoxCast((Vector2)transform.position + (flipped ? new Vector2(-box.offset.x, box.offset.y) : box.offset) , box.size, 0, Vector2.up, 0.01f, ground)
            && !rigid.isKinematic)
        {
            anim.SetInteger("Action", 8);
            rigid.isKinematic = true;
            rigid.velocity = fa.fixedVelocity;
        }
        else if(Physics2D.BoxCast((Vector2)transform.position + (flipped ? new Vector2(-box.offset.x, box.offset.y) : box.offset) + new Vector2(0, (box.size.y/4)-0.04f), new Vector2(box.size.x, box.size.y/2), 0, flipped ? Vector2.right : Vector2.left, 0.03f, ground) 
            && !rigid.isKinematic)
        {
            rigid.isKinematic = true;
            transform.position += new Vector3(flipped ? box.size.x*2/3 : -box.size.x*2/3, 0);
            anim.SetInteger("Action", 8);
            rigid.velocity = fa.fixedVelocity;
        }
        else
        {
            if (rigid.isKinematic)
                rigid.velocity = fa.fixedVelocity;

            // The climb ends when the "Alien_Climb" clip reaches 99 %. Resetting Action to 0
            // leaves the hub in a neutral animation.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("Alien_Climb"))
            {
                if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f)
                {
                    currentState = new State(startEngaging);
                    anim.SetInteger("Action", 0);
                }
            }
        }
    }

    private void StartFrontJump()
    {
        timeCount = 0;
        anim.SetInteger("Action", 3);
        currentState = new State(FrontJumping);
        rigid.velocity = new Vector2(jumpForwardVelocity.x * flipMultiplier, jumpForwardVelocity.y);

    }

    private void FrontJumping()
    {
        // rayFront runs at the top edge of the collider and rayAbove runs rayCastUpRange higher. A
        // wall at head height with open space above is a ledge, so the enemy climbs.
        RaycastHit2D rayFront = Physics2D.Raycast((Vector2)transform.position + (flipped ? new Vector2(-box.offset.x, box.offset.y) : box.offset) + new Vector2(0, box.size.y / 2), flipped ? Vector2.right : Vector2.left, rayCastFrontRange, ground);
        RaycastHit2D rayAbove = Physics2D.Raycast((Vector2)transform.position + (flipped ? new Vector2(-box.offset.x, box.offset.y) : box.offset) + new Vector2(0, box.size.y / 2 + rayCastUpRange), flipped ? Vector2.right : Vector2.left, rayCastFrontRange, ground);
        if (rayFront && !rayAbove)
        {
            currentState = new State(StartClimb);
        }

        // Runs after the ledge test, so landing while falling overrides a climb chosen in the same
        // frame.
        RaycastHit2D ray = Physics2D.BoxCast((Vector2)transform.position + (flipped ? new Vector2(-box.offset.x, box.offset.y) : box.offset), box.size, 0, Vector2.down, 0.04f, ground);
        if (ray)
        {
            if (rigid.velocity.y <= 0)
            {
                currentState = new State(StartStrafe);
            }
        }
    }

    private void StartPlunge()
    {
        Vector2 dis = EnemFunc.GetNearestPlayerDistance(transform.position);
        // Adds a fixed upward term of gravity times gravityScale divided by 2.5. With gravity
        // -9.81 and scale 1 that is 3.924, so a distance of (4, 1) launches at (4 ×
        // flipMultiplier, 4.924).
        Vector2 direction = new Vector2(dis.x * flipMultiplier, dis.y + (-Physics2D.gravity.y * rigid.gravityScale / 2.5f));
        rigid.velocity = direction;
        anim.SetInteger("Action", 6);
        currentState = new State(Plunge);
    }

    private void Plunge()
    {
        // Action -1 marks that the enemy has landed. The strafe starts only after the landing clip
        // is 90 % done.
        if(anim.GetInteger("Action") == -1)
        {
            if(anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
            {
                currentState = new State(StartStrafe);
            }
        }
        RaycastHit2D ray = Physics2D.BoxCast(new Vector2(transform.position.x + box.offset.x, transform.position.y + box.offset.y), box.size, 0, Vector2.down, 0.04f, ground);
        if (ray)
        {
            if (rigid.velocity.y <= 0)
            {
                anim.SetInteger("Action", -1);
            }
        }
    }

    private void StartStrafe()
    {
        // With strafeTimeLow 1 and strafeTimeHigh 3, the strafe lasts a random time between 1 and
        // 3 seconds.
        strafeTime = Random.Range(strafeTimeLow, strafeTimeHigh);
        timeCount = 0;
        timeCount2 = 0;
        anim.SetInteger("Action", 20);
        currentState = new State(Strafe);
        FlipToPlayer();
    }

    private void Strafe()
    {
        timeCount += Time.deltaTime;
        timeCount2 += Time.deltaTime;
        // Moves along world x by strafeVelocity regardless of facing. The sign flips persist in
        // the field from one strafe to the next.
        rigid.velocity = new Vector2(strafeVelocity, rigid.velocity.y);
        // The limit is re-rolled every frame, so direction changes come at irregular times rather
        // than on a fixed period.
        if (timeCount2 >= Random.Range(0.3f, 1.4f))
        {
            timeCount2 = 0;
            strafeVelocity *= -1;
        }
        if (timeCount >= strafeTime)
        {
            // Enters Moving directly without StartMoving, so Action, selectedPlayer and
            // randomMoveAction keep the values they last had.
            if (EnemFunc.GetNearestPlayerDistance(transform.position).y - transform.position.y > 0)
                currentState = new State(Moving);
            else
                currentState = new State(startEngaging);
        }
    }

    public void StartChat()
    {
        timeCount = 0;
        chatThreshold = Random.Range(0.6f, 1.5f);
        anim.SetBool("Chatting", true);
        // Int range, so the idle variant is 0, 1 or 2.
        anim.SetInteger("RandomIdle", Random.Range(0, 3));
        currentState = new State(Chatting);
    }

    /// <summary>
    /// A non-negative argument plays that idle variant. -1 queues a plunge and -2 a front jump. Any
    /// other negative value only stops chatting and faces the player, leaving the state unchanged.
    /// </summary>
    public void SetAction(int randomIdle)
    {
        timeCount = 0;
        if (randomIdle >= 0)
        {
            chatThreshold = Random.Range(0.6f, 1.5f);
            anim.SetBool("Chatting", true);
            anim.SetInteger("RandomIdle", randomIdle);
            currentState = new State(Chatting);
        }
        else
        {
            anim.SetBool("Chatting", false);
            FlipToPlayer();
            if (randomIdle == -1)
            {
                currentState = new State(StartPlunge);
            }
            else if(randomIdle == -2)
            {
                currentState = new State(StartFrontJump);
            }
        }
    }

    public void Chatting()
    {
        timeCount += Time.deltaTime;
        // When the threshold passes, StartChat rolls a new idle variant and a new threshold, so
        // idles keep changing.
        if(timeCount >= chatThreshold)
        {
            currentState = new State(StartChat);

        }

        // Runs after the idle timer and overrides it. A global alert engages even when
        // canDetectEnemy is false, and Shout is called only while enemiesAlerted is still false.
        if (GameManager.gManager.enemiesAlerted || (canDetectEnemy && EnemFunc.DetectPlayerXY(transform.position, detectionRange)))
        {
            timeCount = 0;
            anim.SetBool("Chatting", false);
            anim.SetTrigger("StartEngage");
            FlipToPlayer();
            currentState = new State(startEngaging);
            if(!GameManager.gManager.enemiesAlerted)
                Shout();
        }
    }

    private void StartProne()
    {
        timeCount = 0;
        anim.SetInteger("Action", 21);
        currentState = new State(ProneLand);
        // Dives forward: the x component follows flipMultiplier, like the front jump.
        rigid.velocity = new Vector2(toProneVelocity.x * flipMultiplier, toProneVelocity.y);
    }

    private void ProneLand()
    {
        RaycastHit2D ray = Physics2D.BoxCast(new Vector2(transform.position.x + box.offset.x, transform.position.y + box.offset.y), box.size, 0, Vector2.down, 0.04f, ground);
        if (ray)
        {
            // After landing while falling, Action 22 plays the landing clip. Crawling starts only
            // when that clip is 90 % done.
            if (rigid.velocity.y <= 0)
            {
                anim.SetInteger("Action", 22);
                if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
                {
                    currentState = new State(StartStrafeProne);
                }
            }
        }
    }

    private void StartStrafeProne()
    {
        anim.SetInteger("Action", 23);
        strafeTime = Random.Range(strafeTimeLow, strafeTimeHigh);
        timeCount = 0;
        timeCount2 = 0;
        currentState = new State(StrafeProne);
        FlipToPlayer();
    }

    private void StrafeProne()
    {
        timeCount += Time.deltaTime;
        timeCount2 += Time.deltaTime;
        rigid.velocity = new Vector2(strafeVelocity, rigid.velocity.y);
        if (timeCount2 >= Random.Range(0.3f, 1.4f))
        {
            timeCount2 = 0;
            strafeVelocity *= -1;
        }
        if (timeCount >= strafeTime)
        {
            // Four equal outcomes: keep crawling, throw a grenade from prone, fire from prone, or
            // melee, which brings the enemy back to its feet.
            int ran = Random.Range(0, 4);
            if (ran == 0)
                currentState = new State(StartStrafeProne);
            else if (ran == 1)
                currentState = new State(StartProneGranadeAttack);
            else if (ran == 2)
                currentState = new State(StartPronePistolAttack);
            else if (ran == 3)
                currentState = new State(StartMeleeAttack);

        }
    }

    private void StartProneGranadeAttack()
    {
        anim.SetInteger("Action", 24);
        currentState = new State(ProneGranadeAttack);
    }

    private void ProneGranadeAttack()
    {
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
        {
            // After a prone attack, crawl again or get up and move, with equal odds.
            int ran = Random.Range(0, 2);
            if (ran == 0)
                currentState = new State(StartStrafeProne);
            else
                currentState = new State(StartMoving);
        }
    }

    public void StartPronePistolAttack()
    {
        anim.SetInteger("Action", 25);
        currentState = new State(PronePistolAttack);
        FlipToPlayer();
    }

    public void PronePistolAttack()
    {
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
        {
            int ran = Random.Range(0, 2);
            if (ran == 0)
                currentState = new State(StartStrafeProne);
            else
                currentState = new State(StartMoving);
        }
    }

    private void StartRatAttack()
    {
        // timeCount is reused here as the random charge length (1 to 2 s), and timeCount2 counts
        // up toward it.
        timeCount = Random.Range(1f, 2f);
        timeCount2 = 0;
        anim.SetInteger("Action", 7);
        currentState = new State(ChargingRatAttack);
    }

    private void ChargingRatAttack()
    {
        timeCount2 += Time.deltaTime;
        if(timeCount2 >= timeCount)
        {
            anim.SetInteger("Action", 6);
            currentState = new State(EndRatAttack);
        }
    }

    private void EndRatAttack()
    {
        if(anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
        {
            currentState = new State(StartStrafe);
        }
    }

    public Vector2 calcEndPos()
    {
        float x = 0;
        if (projectiles.Length > 0)
        {
            // time1 is 2·v·sin(angle)/g, the flight time of a shot that returns to its launch
            // height. With v = 10, 45° and g = 9.81 it comes to about 1.442 s.
            float time1 = (projectiles[selectedProj].velocity * Mathf.Sin(projectiles[selectedProj].angle * Mathf.Deg2Rad)) / (Physics2D.gravity.magnitude / 2);
            // Continuing that example, x = -(2 × 10 × 0.7071 × 1.442) ≈ -20.39 from the shooter.
            // The negative sign puts the point on the shooter's left whatever the facing.
            x = -(2 * projectiles[selectedProj].velocity * Mathf.Cos(projectiles[selectedProj].angle * Mathf.Deg2Rad) * time1) + shooter.transform.position.x;
        }
        // The end point is taken at the shooter's own height.
        float y = shooter.transform.position.y;

        return new Vector2(x, y);
    }

    public Vector2 calcVector()
    {
        // With v = 10, 45° and g = 9.81, the point lies about 1.442 units left of the shooter and
        // 2.357 above it. selectedProj must index projectiles, since this method has no length
        // check.
        float x = -(projectiles[selectedProj].velocity * Mathf.Cos(projectiles[selectedProj].angle * Mathf.Deg2Rad) / (Physics2D.gravity.magnitude / 2)) + shooter.transform.position.x;
        float y = projectiles[selectedProj].velocity * Mathf.Sin(projectiles[selectedProj].angle * Mathf.Deg2Rad) / 3 + shooter.transform.position.y;
        return new Vector2(x, y);
    }

    public Vector2 calcEndVector()
    {
        // Mirrors calcVector around calcEndPos: the same offsets, but the x offset points right
        // from the end point instead of left from the shooter.
        float x = projectiles[selectedProj].velocity * Mathf.Cos(projectiles[selectedProj].angle * Mathf.Deg2Rad) / (Physics2D.gravity.magnitude / 2) + calcEndPos().x;
        float y = projectiles[selectedProj].velocity * Mathf.Sin(projectiles[selectedProj].angle * Mathf.Deg2Rad) / 3 + calcEndPos().y;
        return new Vector2(x, y);
    }

    private void FlipToPlayer()
    {
        // Turns toward the nearest player, testing both sides so that a player at exactly the same
        // x causes no flip.
        if (EnemFunc.GetNearestPlayer(transform.position).position.x < transform.position.x && flipped)
            Flip();
        else if (EnemFunc.GetNearestPlayer(transform.position).position.x > transform.position.x && !flipped)
            Flip();
    }

    private void FlipToSelectedPlayer()
    {
        // Does nothing until Moving has found a player.
        if (selectedPlayer == null) return;
        if (selectedPlayer.position.x < transform.position.x && flipped)
            Flip();
        else if (selectedPlayer.position.x > transform.position.x && !flipped)
            Flip();
        
    }
    public override void Flip()
    {
        base.Flip();
        // Mirrors the whole object, including the collider, which is why the casts elsewhere
        // mirror box.offset.x when flipped.
        transform.localScale = new Vector3(transform.localScale.x*-1, transform.localScale.y, transform.localScale.z);
    }

    public void FireProjectile(int b)
    {
        // Mirrors the stored angle for the other facing; for example, 30° becomes 150°.
        float ang = projectiles[b].angle; 
        if (flipped) 
            ang = 180 - ang; 
        EnemFunc.FireProjectile(projectiles[b].id, shooter.position, true, projectiles[b].velocity, ang);
    }

    public void LaunchThrowable(int b)
    {
        // The facing is passed through, and the unmirrored angle goes with it.
        EnemFunc.LaunchThrowable(projectiles[b].id, shooter.position, flipped, projectiles[b].velocity, projectiles[b].angle);
    }

    public void FireFollowProjectile(int b)
    {
        // Passes the inverted facing flag along with the unmirrored angle.
        EnemFunc.FireFollow(projectiles[b].id, shooter.position, !flipped, projectiles[b].velocity, projectiles[b].angle);
    }


    private void StartForcedAction()
    {
        // Only forced action 1 is handled: plunge if the player is within attackRange, otherwise
        // start moving.
        switch (GameManager.gManager.forcedAction)
        {
            case 1:
                if (EnemFunc.DetectPlayer(transform.position, attackRange))
                {
                    currentState = new State(StartPlunge);
                }
                else
                {
                    currentState = new State(StartMoving);
                }
                break;
        }
    }

    private void moveToObject()
    {
        // The target counts as reached when it is within half a box width on x; with a box 1 unit
        // wide, within 0.5 units.
        if(target != null)
        {
            // The enemy walks straight toward the target on x only, and takes it on reaching it.
            // It goes back to engaging once the target is gone.
            if (Mathf.Abs(target.transform.position.x - transform.position.x) <= box.size.x / 2)
                ObtainItem(target.GetComponentInChildren<EnemyPickupable>());
            else if (target.transform.position.x > transform.position.x)
            {
                if(!flipped) Flip();
                rigid.velocity = new Vector2(moveVelocity, rigid.velocity.y);
                anim.SetInteger("Action", 2);
            }
            else
            {
                if (flipped) Flip();
                rigid.velocity = new Vector2(-moveVelocity, rigid.velocity.y);
                anim.SetInteger("Action", 2);
            }
        }
        else
        {
            currentState = new State(startEngaging);
        }
    }

    /// <summary>
    /// Takes the item: the object carrying ep leaves the level.
    /// </summary>
    public void ObtainItem(EnemyPickupable ep)
    {
        Destroy(target);
        // With target cleared, moveToObject sends the enemy back to startEngaging on the next
        // frame.
        target = null;
    }

    public override void Die()
    {
        base.Die();
        anim.SetTrigger("Die");
        playDieSound();
        // Clears triggers set before death so they cannot fire once the death animation starts.
        anim.ResetTrigger("StartEngage");
        anim.ResetTrigger("Chatting");
        anim.SetInteger("Weapon", damageType);
        // Death physics needs a dynamic body, so the kinematic flag left by a climb is cleared.
        if (rigid.isKinematic)
            rigid.isKinematic = false;
        if (damageType == (int)Damages.DIRECT)
        {
            // hitCount toggles: if it was 0, it becomes 1 or 2; any other value resets it to 0.
            if (hitCount == 0)
                hitCount = Random.Range(1, 3);
            else
                hitCount = 0;

            anim.SetInteger("Action", hitCount);

        }
        else if (damageType == (int)Damages.BURN)
        {
            int ran = Random.Range(0, 3);
            anim.SetInteger("Action", ran);


        }
        else if (damageType == (int)Damages.EXPLOSION)
        {
            // The direction is (±1, 2) normalised, about (±0.447, 0.894), pointing away from
            // damagePosition. Each axis is then scaled by a roll between half and all of
            // knockback.
            Vector2 knockbackMul = (transform.position.x > damagePosition.x) ? new Vector2(1, 2) : new Vector2(-1, 2);
            // knockback stays zero unless Knockback was called first, and with zero knockback the
            // body gets no launch.
            Vector2 knockbackMultiplied = new Vector2(Random.Range(knockback.x / 2, knockback.x), Random.Range(knockback.y / 2, knockback.y));
            rigid.velocity = Vector2.Scale(knockbackMul.normalized, knockbackMultiplied);
            anim.SetInteger("Weapon", -1);
        }
        else
        {
            hitCount = Random.Range(0, 3);
            anim.SetInteger("Action", hitCount);
        }
        // Resets the timers so DestroyItself starts its fade clock from zero.
        timeCount = 0;
        timeCount2 = 0;
        // Only the collider's object changes layer, and "Ignore Raycast" keeps it out of default
        // raycast queries.
        box.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        DieShout();
    }

    public void forceDie(int damageType)
    {
        // The damage type is set first, so the death animation follows it.
        this.damageType = damageType;
        Die();
        // Setting life to zero after Die moves Update into the death branch on the next frame.
        life = 0;
    }

    public void DestroyItself()
    {
        timeCount += Time.deltaTime;
        // After one second, timeCount is clamped back to 1 on every 0.03 s step, and each step
        // flips the sign of the alpha so the sprite blinks. timeCount2 removes the object after
        // 1.5 more seconds.
        if (timeCount > 1f)
        {
            timeCount2 += Time.deltaTime;
            if (timeCount >= 1.03f)
            {
                timeCount = 1;
                spr.color = new Color(1, 1, 1, -spr.color.a);
            }
            if (timeCount2 >= 1.5f)
                Destroy(gameObject);


        }
    }

    public void changeLayer(string layer)
    {
        gameObject.layer = LayerMask.NameToLayer(layer);
    }

    #region Sounds

    public void playDieSound()
    {
        // Int range over the array length, so any clip can be picked. dieSounds needs at least one
        // entry.
        int ran = Random.Range(0, dieSounds.Length);
        playSound(dieSounds[ran]);
    }

    public void playSoundL(int i)
    {
        playSound(sounds[i]);
    }

    #endregion

    public void setExplosionDie()
    {
        // Die runs with the damageType already stored. The later assignments then override its
        // animator values and set -1, which Update uses to land the body.
        life = 0;
        Die();
        box.enabled = false;
        damageType = -1;
        hitCount = 1;
        anim.SetInteger("Weapon", -1);
        anim.SetInteger("Action", 1);
        // The int overload gives a whole-number angle from 60 to 119. The launch has speed 3 and
        // points mostly up, for example (0, 3) at 90°.
        float ang = Random.Range(60, 120);
        Vector2 v = Quaternion.Euler(0, 0, ang) * new Vector2(3, 0);
        rigid.velocity = v;
        // A null state never runs, because Update only calls currentState while life is above
        // zero.
        currentState = null;
    }

    public void setMultiplier(int i)
    {
        // For i = 10, m = 0.35: anim.speed becomes 1.05, move and strafe speeds are scaled by
        // 0.975, and both strafe time bounds shrink by about 11.7 %.
        float m = 0.035f * i;
        anim.speed = 0.7f + m;
        moveVelocity *= 0.8f + (m / 2);
        strafeVelocity *= 0.8f + (m / 2);
        strafeTimeLow -= ((strafeTimeLow / 3) * m);
        strafeTimeHigh -= ((strafeTimeHigh / 3) * m);
        // Life rises by one for each 0.5 of m, for example 1 at i = 10 and 2 at i = 20. score is
        // life × 100 × i, giving 1000 and 4000.
        life = 1 + ((int)(m * 2));
        score = (life * 100) * i;
        foreach (EnemProj p in projectiles)
            p.velocity = p.velocity * (0.7f + (m / 2));
    }

    public void toWhite()
    {
        // Tints the sprite's material, while toAlpha changes the renderer's own colour.
        spr.material.color = new Color(1, 1, 1, 1);
    }

    public void toAlpha(float alpha)
    {
        spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, alpha);
    }

    public void toOrder(int i)
    {
        spr.sortingOrder = i;
    }

    public void CanDetectEnemy(bool b)
    {
        // Turning this off stops only the proximity check in Chatting; a global alert or Damage
        // still wakes the enemy.
        canDetectEnemy = b;
    }

    public void Knockback(Vector2 v)
    {
        // Stored for Die to use when an explosion kills the enemy.
        knockback = v;
    }

    public override void Damage(int damage)
    {
        base.Damage(damage);
        // Delegate equality matches only while this instance is in Chatting. Taking damage then
        // wakes it and it shouts, unless the hit killed it.
        if (currentState == new State(Chatting) && !dead)
        {
            timeCount = 0;
            anim.SetBool("Chatting", false);
            anim.SetTrigger("StartEngage");
            FlipToPlayer();
            currentState = new State(startEngaging);
            Shout();
        }
    }

    public void Activate()
    {
        // Wakes a chatting enemy without shouting; any other state is left unchanged.
        if (currentState == new State(Chatting))
        {
            timeCount = 0;
            anim.SetBool("Chatting", false);
            anim.SetTrigger("StartEngage");
            FlipToPlayer();
            currentState = new State(startEngaging);

        }
    }

    public void Frighten()
    {
        // Like Activate, but it also shouts, and it does not check dead.
        if (currentState == new State(Chatting))
        {
            timeCount = 0;
            anim.SetBool("Chatting", false);
            anim.SetTrigger("StartEngage");
            FlipToPlayer();
            currentState = new State(startEngaging);
            Shout();
        }
    }
}

/*
 * Runs an enemy that keeps its distance and calls in support. A delegate state machine goes from
 * Idle to Walk on detection. In Walk it stays on screen, backs away from nearby players and
 * otherwise stands facing them. After totalTimeWait seconds in Walk it enters StartCall, which
 * fires one of two Animator triggers weighted by probMissile and probSoldier, then sits in Calling
 * until toWalk restores Walk. spawnGokhans and spawnMissiles create the two kinds of support. On
 * death it replaces itself at once with a dead FootEnemy from syveren and a set of thrown debris.
 */
using UnityEngine;

public class Derkha : BasicEntity
{
[SerializeField]private Animator anim;
    [SerializeField]private SpriteRenderer spr;
    [SerializeField]private BoxCollider2D box;
    [SerializeField]private Rigidbody2D rigid;
    [SerializeField]private EnemiesDatabase database;

    public float detectionRange;
    public float scareRange;
    public float walkVelocity;

    private State currentState;

    /// <summary>
    /// delayCount is how long movement has been needed; fleeing or returning starts only once it
    /// reaches totalDelayTime.
    /// </summary>
    public float totalDelayTime;
    private float delayCount;

    /// <summary>
    /// timeWait counts every Walk frame and starts a call once it reaches totalTimeWait.
    /// </summary>
    public float totalTimeWait;
    private float timeWait;

    float timeCount;
    float timeCount2;

    public float probMissile;
    public float probSoldier;

    public AudioClip callingShout;
    public EnemProj enemProj;
    public GameObject syveren;
    public GameObject[] objects;
    public float verticalDistance;

    void Start()
    {
        // A state already assigned before Start is kept rather than replaced.
        if(currentState != null)
        {
            return;
        }
        // Without a game manager, or before enemies are alerted, it waits in Idle. Otherwise it
        // walks at once, facing the nearest player.
        if (GameManager.gManager == null || !GameManager.gManager.enemiesAlerted)
            currentState = Idle;
        else
        {
            currentState = Walk;
            FlipToPlayer();
        }
    }
    void Update()
    {
        if (GameManager.gManager.paused)
            return;
        
        if (life > 0)
        {
            if(currentState != null)
            {
                currentState();
            }
        }
        else
        {
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
            {
                DestroyItself();
            }
        }
    }
    private void Idle()
    {
        if (EnemFunc.DetectPlayerXY(transform.position, detectionRange))
        {
            currentState = Walk;
        }
    }

    /// <summary>
    /// Each frame it picks one of three behaviours by position. Outside the border it returns
    /// toward the screen center. Inside the flee area with a player near, it backs away. Otherwise
    /// it stops, faces the player and counts toward a call.
    /// </summary>
    private void Walk()
    {
        //Check for borders
        timeWait += Time.deltaTime;
        // Size is set before center because Rect.size keeps xMin fixed; setting center afterwards
        // puts the shrunk rect on the screen center. The border is the screen narrowed by one box
        // width in total, half on each side.
        Rect border = new Rect();
        border.size = (GameManager.gManager.camara.screenRect.size) + new Vector2(-box.size.x, 0f);
        border.center = (GameManager.gManager.camara.screenRect.center);

        // The flee area is narrower still, by 1.5 box widths in total. Between its edge and the
        // border, the Derkha neither flees nor walks back; it stands.
        Rect fleeArea = new Rect();
        fleeArea.size = (GameManager.gManager.camara.screenRect.size) + new Vector2(-box.size.x*1.5f, 0f);
        fleeArea.center = (GameManager.gManager.camara.screenRect.center);


        if (transform.position.x > border.xMax || transform.position.x < border.xMin)
        {

            delayCount += Time.deltaTime;
            // For example, with totalDelayTime 0.5 it must stay out of bounds for 0.5 s before
            // walking back. delayCount only resets in the standing branch.
            if (delayCount >= totalDelayTime)
            {
                // Heads toward the screen center, flipping first so that it faces the way it
                // walks.
                if (transform.position.x > border.center.x)
                {
                    if (flipped) Flip();
                    rigid.velocity = new Vector2(-walkVelocity, rigid.velocity.y);
                }
                else
                {
                    if (!flipped) Flip();
                    rigid.velocity = new Vector2(walkVelocity, rigid.velocity.y);
                }
            }
        }
        else
        {

            // Fleeing needs both a player within scareRange and the Derkha inside fleeArea.
            if (EnemFunc.DetectPlayer(transform.position, scareRange) && fleeArea.Contains(transform.position))
            {
                //Moves away from player
                delayCount += Time.deltaTime;
                if (delayCount >= totalDelayTime)
                {
                    anim.SetBool("Walk", true);
                    FlipAgainstPlayer();
                    rigid.velocity = new Vector2(-walkVelocity * flipMultiplier, rigid.velocity.y);
                }
            }
            else
            {
                // Standing resets the movement delay, so each new flee or return waits the full
                // totalDelayTime again.
                delayCount = 0f;
                anim.SetBool("Walk", false);
                FlipToPlayer();
                rigid.velocity = new Vector2(0, rigid.velocity.y);

                // timeWait also keeps counting while fleeing or returning, so a call can start on
                // the first standing frame.
                if (timeWait >= totalTimeWait)
                {
                    timeWait = 0f;
                    currentState = StartCall;
                }
            }
        }
    }

    /// <summary>
    /// Creates two enemies from database entry 0 at the current multiplicador, 0.7 units either
    /// side of the Derkha, at the top edge of the screen.
    /// </summary>
    private void spawnGokhans() {
        float posY = GameManager.gManager.camara.screenRect.yMax;
        Instantiate(database.getEnemy(0, GameManager.gManager.multiplicador), new Vector3((transform.position.x - 0.7f), posY, 0), Quaternion.identity);
        Instantiate(database.getEnemy(0, GameManager.gManager.multiplicador), new Vector3((transform.position.x  + 0.7f), posY, 0), Quaternion.identity);

    }

    /// <summary>
    /// Fires two projectiles 0.4 units either side of the nearest player's x and verticalDistance
    /// above that player, using the projectile's velocity and angle 0.
    /// </summary>
    private void spawnMissiles() {
       Vector3 pos = EnemFunc.GetNearestPlayer(transform.position).position;

        EnemFunc.FireProjectile(enemProj.id, new Vector3((pos.x + 0.4f), (pos.y+verticalDistance)), false, enemProj.velocity, 0f);
        EnemFunc.FireProjectile(enemProj.id, new Vector3((pos.x - 0.4f), (pos.y+verticalDistance)), false, enemProj.velocity, 0f);
    }

    private void StartCall(){
        anim.SetBool("Walk", false);
        // A float roll weighted by the two probabilities. With probMissile 1 and probSoldier 3,
        // values below 1 (25%) give AirSupport and the rest give SoldierSupport.
        float probMethod = Random.Range(0, (probMissile+probSoldier));

        if( probMethod < probMissile){
            anim.SetTrigger("AirSupport");
        }else{
            anim.SetTrigger("SoldierSupport");
        }
        currentState = Calling;
    }

    /// <summary>
    /// Calling does nothing per frame; the Derkha leaves it only when toWalk sets Walk.
    /// </summary>
    private void Calling(){}

    public void playCallSound(){
        if(callingShout != null)
            playSound(callingShout);
    }

    private void toWalk(){
        currentState = Walk;
    }
    private void FlipToPlayer()
    {
        if (EnemFunc.GetNearestPlayer(transform.position).position.x < transform.position.x && flipped)
        {
            Flip();
        }
        else if (EnemFunc.GetNearestPlayer(transform.position).position.x > transform.position.x && !flipped)
        {
            Flip();
        }
    }

    /// <summary>
    /// The opposite of FlipToPlayer: it turns so that the nearest player is behind it.
    /// </summary>
    private void FlipAgainstPlayer()
    {
        if (EnemFunc.GetNearestPlayer(transform.position).position.x > transform.position.x && flipped)
        {
            Flip();
        }
        else if (EnemFunc.GetNearestPlayer(transform.position).position.x < transform.position.x && !flipped)
        {
            Flip();
        }
    }
    public override void Flip()
    {
        base.Flip();
        transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
    }

    /// <summary>
    /// Clears forcedAction only when it holds 1, leaving other values unchanged.
    /// </summary>
    public override void Die()
    {
        base.Die();

        if(GameManager.gManager.forcedAction == 1){
            GameManager.gManager.forcedAction = 0;
        }

        anim.SetTrigger("Die");
        timeCount = 0f;
        timeCount2 = 0f;
        box.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        DieShout();

        // The corpse is a FootEnemy from syveren. It is matched to this facing, set to zero life
        // and killed with this damage type.
        GameObject corpse = Instantiate(syveren, transform.position, Quaternion.identity);
        FootEnemy soldier = corpse.GetComponent<FootEnemy>();

        if (flipped)
        {soldier.Flip();}

        soldier.life = 0;
        soldier.forceDie(damageType);

        // Each debris prefab gets a random launch velocity, with x in [-3, 3] and y in [2, 6].
        foreach(GameObject st in objects)
        {
            GameObject piece = Instantiate(st, transform.position, Quaternion.identity);
            DisposableObject debris = piece.GetComponent<DisposableObject>();
            debris.directionVel = new Vector2(Random.Range(-3f, 3f), Random.Range(2f, 6f));
        }

        // The Derkha itself is removed at once, leaving the corpse and debris in its place.
        Destroy(gameObject);
    }

    /// <summary>
    /// Same timing as the other enemies: after a first second, the alpha sign flips about every
    /// 0.03 s, and the object is destroyed 1.5 s later.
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

    private delegate void State();
}

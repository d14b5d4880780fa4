/*
 * Controls a flying enemy that hovers above or to one side of a target player and shoots at it.
 * Update refreshes the target through getPlayer and runs one of three delegate states: waiting
 * when there is no target, moveToPlayer while closing in and timing the next shot, and coolDown
 * after a shot. shoot sets shooting, which pauses the state machine until endShoot resumes it in
 * coolDown. Target points are clamped to the camera's screen rect. Removal after death spawns a
 * dead FootEnemy plus helmet and jetpack debris.
 */
using UnityEngine;

public class FlyingEnemy : BasicEntity
{
    [Header("Required objects")]
    public Rigidbody2D rigid;
    public SpriteRenderer sprite;
    public Animator anim;

    public GameObject shooter;
    public EnemProj[] proyectil;

    public GameObject syveren;
    public GameObject jetpack;
    public GameObject helmet;

    public AudioClip shootSound;

    [Header("Players detection")]
    public float detectionRange;
    /// <summary>
    /// verticalDistance plus a random 0 to verticalDistanceRandom gives finalVDistance. This is
    /// both the hover height above the player and the side offset for diagonal positions.
    /// </summary>
    public float verticalDistance;
    public float verticalDistanceRandom;

    /// <summary>
    /// timeWait sets how often the tracked player position is refreshed; deltaWaitTime counts
    /// toward it.
    /// </summary>
    public float timeWait;
    private float deltaWaitTime;

    private float finalVDistance;

    [Header("Velocity")]
    public float velocityX;
    public float velocityY;

    [Header("Shoot time")]
    public float shootWaitTime;
    public float shootRandomWait;
    public float shootCooldown;
    private float finalWaitTime;

    /// <summary>
    /// deltaTime is the shot timer in moveToPlayer and the cooldown timer in coolDown.
    /// </summary>
    float deltaTime;

    /// <summary>
    /// While this is true, Update runs no state.
    /// </summary>
    bool shooting;

    PlayerData selectedPlayer;
    Vector3 playerPos;

    /// <summary>
    /// -1 hovers to the right of the player, 0 above the player, and 1 to the left.
    /// </summary>
    int shootDirection;

    [HideInInspector]public bool onCamera;

    private State currentState;

    void Start()
    {
        // Starting the wait timer full makes the first moveToPlayer frame sample playerPos at
        // once, instead of using its zero default.
        deltaWaitTime = timeWait;

        getPlayer();
        if (selectedPlayer == null)
            currentState = waiting;
        else{
            setMoveToPlayer(true);
        }
    }

    void Update()
    {
        if (GameManager.gManager.paused)
            return;

        // DestroyItself runs once the current animation is over 90% through, and Update then
        // returns.
        if (life <= 0)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
            {
                DestroyItself();
                return;
            }
        }

        if (!shooting)
        {    
            // coolDown does its own target lookup, so Update skips the lookup there.
            if(currentState != coolDown)
                getPlayer();
            currentState.Invoke();
        }
    }

    /// <summary>
    /// Drops a dead target, then takes the nearest player only if enemies are alerted or a player
    /// is within detectionRange. With no target, the state falls back to waiting.
    /// </summary>
    void getPlayer()
    {
        if (selectedPlayer != null && selectedPlayer.dead)
        {
            selectedPlayer = null;
        }

        if (selectedPlayer == null)
        {
            if (GameManager.gManager.enemiesAlerted || EnemFunc.DetectPlayerXY(rigid.position, detectionRange))
            {
                selectedPlayer = EnemFunc.GetNearestPlayer(rigid.position);
            }
        }

        if (selectedPlayer == null)
            currentState = waiting;
    }

    /// <summary>
    /// Like getPlayer but without the alert or range check, and it never changes state, so hits and
    /// wake-ups lock on to a player at any distance.
    /// </summary>
    void getPlayerInDamage()
    {
        if (selectedPlayer != null && selectedPlayer.dead)
        {
            selectedPlayer = null;
        }

        if (selectedPlayer == null)
        {
            selectedPlayer = EnemFunc.GetNearestPlayer(rigid.position);
        }
    }

    void waiting()
    {
        if (selectedPlayer != null)
        {
            setMoveToPlayer(true);
        }
        else
        {
            rigid.velocity = new Vector2(0, 0);
        }
    }

    /// <summary>
    /// moveToPlayer calls this every frame with recalculate false, which only refreshes
    /// shootDirection. With true it also re-rolls the hover distance and shot delay and zeroes the
    /// timer.
    /// </summary>
    void setMoveToPlayer(bool recalculate)
    {
        currentState = moveToPlayer;

        if (recalculate)
        {
            finalVDistance = verticalDistance + Random.Range(0, verticalDistanceRandom);
            finalWaitTime = shootWaitTime + Random.Range(0, shootRandomWait);
            deltaTime = 0;
        }

        
        
        // Vector2.Angle ignores length, so this is the angle between straight down and the
        // direction to the player. Under 25 degrees the player counts as below.
        float angle = Vector2.Angle(Vector2.down * Vector2.Distance(selectedPlayer.position, rigid.position),   (selectedPlayer.position- transform.position));

        if(angle < 25)
        {
            shootDirection = 0; //Center

        }else if(selectedPlayer.position.x < rigid.position.x)
        {
            shootDirection = -1; //Left

        }else
        {
            shootDirection = 1; //Right
        }

    }

    private Vector2 ClampedVector(float x, float y){

        Rect area = new Rect();
        // Screen rect shrunk by half the sprite size on each side so targets keep the sprite inside
        // the view.
        area.size = (GameManager.gManager.camara.screenRect.size) - (Vector2)sprite.sprite.bounds.size;
        area.center = (GameManager.gManager.camara.screenRect.center);

        return new Vector2(Mathf.Clamp(x, area.xMin, area.xMax), Mathf.Clamp(y, area.yMin, area.yMax));
    }

    /// <summary>
    /// The horizontal offset and the shot timer only apply on camera. Off camera, the enemy flies
    /// straight above the player and aims down.
    /// </summary>
    void moveToPlayer()
    {
        setMoveToPlayer(false);

        // playerPos is refreshed from savedPoint every timeWait seconds, so the enemy chases a
        // point that can be up to timeWait old.
        if (deltaWaitTime >= timeWait)
        {
            playerPos = selectedPlayer.savedPoint;
            deltaWaitTime = 0f;
        }

        deltaWaitTime += Time.deltaTime;

        Vector2 clampPos = ClampedVector(rigid.position.x, playerPos.y + finalVDistance);

        // Vertical and horizontal moves are separate MoveTowards steps at velocityY and velocityX,
        // each limited per frame.
        rigid.position = Vector3.MoveTowards(rigid.position, clampPos, velocityY * Time.deltaTime);


        if (onCamera)
        {
            deltaTime += Time.deltaTime;


            // For example, with finalVDistance 2 and the player at x 5: -1 targets x 7, 1 targets
            // x 3 and 0 targets x 5, each then clamped to the view.
            switch (shootDirection)
            {
                case -1:
                    clampPos = ClampedVector(playerPos.x + finalVDistance, rigid.position.y);
                    break;
                case 0:
                    clampPos = ClampedVector(playerPos.x, rigid.position.y);
                    break;
                default:
                    clampPos = ClampedVector(playerPos.x, rigid.position.y);
                    break;
                case 1:
                    clampPos = ClampedVector(playerPos.x - finalVDistance, rigid.position.y);
                    break;
            }

            rigid.position = Vector2.MoveTowards(rigid.position, clampPos,  velocityX * Time.deltaTime);

        }else
        {
            clampPos = ClampedVector(playerPos.x, rigid.position.y);

            rigid.position = Vector2.MoveTowards(rigid.position, clampPos,  velocityX * Time.deltaTime);

            shootDirection = 0;
        }

        // Faces the horizontal target rather than the player; shoot turns the enemy toward the
        // player.
        flipTo(clampPos);

        if (deltaTime >= finalWaitTime)
        {
            shoot();
        }
    }

    /// <summary>
    /// For shootCooldown seconds it keeps repositioning, using the shootDirection rolled in
    /// endShoot and the last sampled playerPos. It then stops, drops its target and waits for
    /// getPlayer to find one again.
    /// </summary>
    void coolDown()
    {
        if (deltaTime < shootCooldown)
        {
            deltaTime += Time.deltaTime;

            getPlayer();
            // With no target, getPlayer has already set waiting, so the cooldown ends early.
            if(selectedPlayer == null)
                return;

            Vector2 clampPos = ClampedVector(rigid.position.x, playerPos.y + finalVDistance); 

            rigid.position = Vector3.MoveTowards(rigid.position, clampPos, velocityY * Time.deltaTime);

            switch (shootDirection)
            {
                case -1:
                    clampPos = ClampedVector(playerPos.x + finalVDistance, rigid.position.y);
                    break;
                case 0:
                    clampPos = ClampedVector(playerPos.x, rigid.position.y);
                    break;
                default:
                    clampPos = ClampedVector(playerPos.x, rigid.position.y);
                    break;
                case 1:
                    clampPos = ClampedVector(playerPos.x - finalVDistance, rigid.position.y);
                    break;
            }

            rigid.position = Vector2.MoveTowards(rigid.position, clampPos,  velocityX * Time.deltaTime);
        }else
        {
            deltaTime = 0;
            rigid.velocity = Vector2.zero;
            currentState = waiting;
            selectedPlayer = null;
        }
    }

    private void FlipToPlayer()
    {
        if (selectedPlayer.position.x < rigid.position.x && flipped)
        {
            Flip();
        }
        else if (selectedPlayer.position.x > rigid.position.x && !flipped)
        {
            Flip();
        }
    }

    private void flipTo(Vector2 v)
    {
        if(v.x > rigid.position.x && !flipped)
        {
            Flip();
        }

        if (v.x < rigid.position.x && flipped)
        {
            Flip();
        }
    }

    /// <summary>
    /// Down is true only for the center direction. The new hover distance takes effect after the
    /// shot, and the full wait timer forces a fresh playerPos sample on the next moveToPlayer
    /// frame.
    /// </summary>
    void shoot()
    {
        FlipToPlayer();

        anim.SetTrigger("Shoot");
        anim.SetBool("Down", shootDirection == 0);
        shooting = true;
        finalVDistance = verticalDistance + Random.Range(0, verticalDistanceRandom);
        deltaWaitTime = timeWait;
    }

    public override void Flip()
    {
        base.Flip();
        sprite.transform.localScale = new Vector3(sprite.transform.localScale.x * -1, sprite.transform.localScale.y, sprite.transform.localScale.z);
    }

    /// <summary>
    /// i indexes proyectil; the shot leaves from the shooter's position in the current facing.
    /// </summary>
    public void FireProjectile(int i)
    {
        EnemFunc.FireProjectile(proyectil[i].id, shooter.transform.position, flipped, proyectil[i].velocity, proyectil[i].angle);
    }

    /// <summary>
    /// The int Random.Range excludes 2, so the next position is -1, 0 or 1 with equal odds.
    /// </summary>
    public void endShoot()
    {
        shooting = false;
        currentState = coolDown;
        deltaTime = 0;
        shootDirection = Random.Range(-1, 2);
    }

    public void changeLayer(string s)
    {
        this.gameObject.layer = LayerMask.NameToLayer(s);
    }

    /// <summary>
    /// Replaces the flyer with a dead FootEnemy that matches its facing and damage type, then
    /// launches helmet and jetpack debris with x in [-3, 3] and y in [2, 6].
    /// </summary>
    public void DestroyItself()
    {
        GameObject gok = Instantiate(syveren, transform.position, Quaternion.identity);
        FootEnemy soldier = gok.GetComponent<FootEnemy>();

        if (flipped)
        { soldier.Flip(); }

        soldier.DamageTypes(damageType);
        soldier.life = 0;
        soldier.Die();

        gok = Instantiate(helmet, transform.position, Quaternion.identity);
        DisposableObject debris = gok.GetComponent<DisposableObject>();
        debris.directionVel = new Vector2(Random.Range(-3f, 3f), Random.Range(2f, 6f));

        gok = Instantiate(jetpack, transform.position, Quaternion.identity);
        debris = gok.GetComponent<DisposableObject>();
        debris.directionVel = new Vector2(Random.Range(-3f, 3f), Random.Range(2f, 6f));


        Destroy(gameObject);
        
    }

    /// <summary>
    /// For example, with i = 8: multip is 0.25 and anim speed 0.95. Both speeds and the projectile
    /// velocities are multiplied by 0.825, life 10 becomes 12, score is 12 * 100 * 8 = 9600, and
    /// each shot timing shrinks by 6.25%.
    /// </summary>
    public void setMultiplier(int i)
    {
        float multip = 0.03125f * i;

        anim.speed = 0.7f + multip;

        velocityX *= 0.7f + (multip/2);
        velocityY *= 0.7f + (multip/2);

        life += (int)(multip * life);

        score = life * 100 * i;

        shootWaitTime -= (shootWaitTime/4)*multip;
        shootRandomWait -= (shootRandomWait/4)*multip;
        shootCooldown -= (shootCooldown/4)*multip;

        foreach (EnemProj p in proyectil)
        {
            p.velocity = p.velocity * (0.7f + (multip/2));
        }
    }

    /// <summary>
    /// Every hit locks onto a player if none is held, and shouts.
    /// </summary>
    public override void Damage(int damage)
    {
        base.Damage(damage);

        getPlayerInDamage();
        
        Shout();
    }

    /// <summary>
    /// Only a waiting enemy with no target is woken; Frighten adds a shout.
    /// </summary>
    public void Activate()
    {
        if (currentState == waiting && selectedPlayer == null)
        {
            getPlayerInDamage();
        }
    }

    public void Frighten()
    {
        if (currentState == waiting && selectedPlayer == null)
        {
            getPlayerInDamage();

            Shout();
        }
    }

    public override void Die()
    {
        base.Die();

        DieShout();
    }

    private delegate void State();
}

/*
 * Drives an enemy that flees upward, reappears further along the level and snipes through an aim
 * marker. Update runs the method in currentState each frame while the enemy is alive. Idle waits
 * until the body is on screen, then PrepareEscape starts the escape animation and leaves the state
 * null until StartEscape sets Escaping, which rises until above the camera. verifyTerrain then
 * drops the enemy at a random spawn point two chunks ahead. After that the loop StartWait, Wait,
 * StartAiming, Aiming, aimingWait repeats: it steers the aim toward the nearest player and fires
 * after a delay. LateUpdate keeps a UI element in the bottom-right screen corner while showUI is
 * set.
 */
using UnityEngine;

public class ProhSyveren : BasicEntity
{
    [SerializeField]
    Animator anim;
    [SerializeField]
    SpriteRenderer spr;
    [SerializeField]
    BoxCollider2D box;
    [SerializeField]
    Rigidbody2D rigid;
    [SerializeField]
    GameObject aim;
    [SerializeField]
    GameObject UI;
    [SerializeField]
    BoxCollider2D UIBox;
    [SerializeField]
    Animator UIAnim;

    public AudioClip startEscape;
    public AudioClip startTracking;
    public AudioClip aimLock;

    public float aimVelocity;
    public float escapeVelocity;
    public float scareRange;
    public float walkVelocity;
    delegate void State();
    State currentState;

    public float totalDelayTime;
    float delayCount;
    public float shootDelay;
    public float extraShootDelay;

    public float totalTimeWait;
    /// <summary>
    /// Set only by StartAiming, so it is zero at the first Wait, which then ends on its first frame
    /// with a nonzero deltaTime.
    /// </summary>
    float timeWait;
    float timeCount;
    float timeCount2;

    /// <summary>
    /// Index of the chunk this enemy belongs to; verifyTerrain teleports it to the chunk two after
    /// this one.
    /// </summary>
    [HideInInspector]
    public int chunkId;

    /// <summary>
    /// Set to true by Aiming every frame; only hideUI clears it.
    /// </summary>
    bool showUI;

	// Use this for initialization
	void Start ()
    {
        aim.SetActive(false);
        FlipToPlayer();
        currentState = new State(Idle);
        UI.SetActive(false);
        // Difficulty scaling runs after the aim is set up, because setMultiplier also changes the
        // aim's Animator speed.
        setMultiplier(GameManager.gManager.multiplicador);
	}
    void Update()
    {
        if (GameManager.gManager.paused)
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
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
            {
                DestroyItself();
            }
        }
    }

    void LateUpdate()
    {
        if (!dead)
        {
            UI.SetActive(showUI);

            Rect screen = GameManager.gManager.camara.screenRect;
            // Puts the UI's centre half a UIBox in from the right and bottom screen edges, so the
            // box sits flush in that corner.
            UI.transform.position = new Vector3(screen.xMax - UIBox.size.x / 2, screen.yMin + UIBox.size.y / 2);
        }
        else
        {
            UI.SetActive(false);
        }
    }

    void Idle()
    {
        Rect zone = new Rect();
        zone.size = GameManager.gManager.camara.screenRect.size - box.size;
        // This zone is centred on the camera transform, not on screenRect.center as in
        // StartAiming.
        zone.center = GameManager.gManager.camara.transform.position;

        if(zone.Contains(transform.position))
        {
            currentState = new State(PrepareEscape);
        }
    }

    void PrepareEscape()
    {
        anim.SetTrigger("Escape");
        // The state stays null until StartEscape is called, so the escape animation decides when
        // the enemy starts to rise.
        currentState = null;
    }

    void StartEscape()
    {
        currentState = new State(Escaping);
        // A kinematic body ignores gravity and pushes from collisions, so the set velocity alone
        // carries it upward.
        rigid.isKinematic = true;
    }

    void playEscape()
    {
        AudioManager.aManager.playSoundOnce(startEscape);
    }

    void Escaping()
    {
        rigid.velocity = new Vector2(0, escapeVelocity);

        if(EnemFunc.aboveCamera(transform.position))
        {
            currentState = new State(verifyTerrain);
        }
    }

    void verifyTerrain()
    {
        // Clamped to the last chunk. Example: with 5 chunks and chunkId 3, min(5, 4) gives chunk
        // 4.
        int currentChunk = Mathf.Min(chunkId + 2, GameManager.gManager.levelGenerator.chunks.Count - 1);
        Chunk chunkTest = GameManager.gManager.levelGenerator.chunks[currentChunk].gameObject.GetComponent<Chunk>();

        // The chunk needs at least one spawn point, because an empty list leaves no valid index.
        int spawnNum = Random.Range(0, chunkTest.spawnPoints.Count);

        // The position is raised by half the collider height above the spawn point.
        transform.position = chunkTest.spawnPoints[spawnNum].transform.position + new Vector3(0, box.size.y / 2);

        rigid.isKinematic = false;
        // Dynamic physics is restored and the leftover upward velocity is cleared, so the enemy
        // lands where it was placed.
        rigid.velocity = Vector3.zero;
        anim.SetTrigger("Start");
        currentState = new State(StartWait);
    }

    void StartAiming()
    {
        timeCount = 0;
        // The next pause lasts between one and two times totalTimeWait. Example: totalTimeWait 2
        // gives 2 to 4 s.
        timeWait = totalTimeWait + Random.Range(0, totalTimeWait);
        currentState = new State(Aiming);
        aim.GetComponent<Animator>().SetTrigger("Start");

        Rect zone = new Rect();
        zone.size = GameManager.gManager.camara.screenRect.size;
        zone.center = GameManager.gManager.camara.screenRect.center;

        // The aim starts at the enemy's position clamped into the visible screen, so it appears on
        // screen even when the enemy is off it.
        aim.transform.position = new Vector3(Mathf.Clamp(transform.position.x, zone.xMin, zone.xMax), Mathf.Clamp(transform.position.y, zone.yMin, zone.yMax));
        aim.SetActive(true);

        anim.SetTrigger("Aiming");
        AudioManager.aManager.playSoundOnce(startTracking);
    }

    void Aiming()
    {
        showUI = true;
        Vector2 playerPos;

        playerPos = EnemFunc.GetNearestPlayer(transform.position).position;

        // MoveTowards never overshoots, so the aim closes in at aimVelocity units per second.
        aim.transform.position = Vector2.MoveTowards(aim.transform.position, playerPos, aimVelocity * Time.deltaTime);

        // Within 0.1 units the aim snaps onto the player and locks. From then on it no longer
        // follows the player.
        if(Vector2.Distance(aim.transform.position, playerPos) <= 0.1)
        {
            currentState = new State(aimingWait);
            aim.transform.position = playerPos;
            AudioManager.aManager.playSoundOnce(aimLock);
        }
    }

    void aimingWait()
    {
        timeCount += Time.deltaTime;

        // The shot comes shootDelay seconds after the lock, which gives the player time to move.
        if (timeCount > shootDelay)
        {
            timeCount = 0;
            anim.SetTrigger("Shoot");
            aim.GetComponent<Animator>().SetTrigger("Finish");
            // The loop restarts; timeWait keeps the value drawn in the last StartAiming.
            currentState = new State(StartWait);
        }
    }

    void StartWait()
    {
        timeCount = 0;
        currentState = new State(Wait);
    }

    void Wait()
    {
        timeCount += Time.deltaTime;

        if (timeCount > timeWait)
        {
            timeCount = 0;
            currentState = new State(StartAiming);
        }
    }

    void FlipToPlayer()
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
    /// The mirror of FlipToPlayer: it turns the enemy so that the nearest player is behind it.
    /// </summary>
    void FlipAgainstPlayer()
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

    public override void Die()
    {
        base.Die();

        // A forcedAction of 1 is cleared when this enemy dies; other values are left as they are.
        if(GameManager.gManager.forcedAction == 1)
        {
            GameManager.gManager.forcedAction = 0;
        }

        anim.SetTrigger("Die");
        currentState = null;

        // The aim is a separate object, so it is destroyed here or it would stay in the scene.
        Destroy(aim);

        timeCount = 0;
        timeCount2 = 0;
        box.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        DieShout();
    }

    /// <summary>
    /// Same fade as the other enemies: nothing happens for one second, then the alpha's sign flips
    /// every 0.03 s for 1.5 s before the object is destroyed.
    /// </summary>
    public void DestroyItself()
    {
        timeCount += Time.deltaTime;

        if (timeCount > 1)
        {
            timeCount2 += Time.deltaTime;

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

    /// <summary>
    /// Scales the enemy by difficulty level i. Example with i = 10 and life 10: percent is 0.35,
    /// life becomes (int)13.5 = 13, the score is 13 × 100 × 10 = 13000, shootDelay is multiplied by
    /// 0.65, and aimVelocity is multiplied by 1.05.
    /// </summary>
    public void setMultiplier(int i)
    {
        float percent = 0.035f * i;

        anim.speed = 0.7f + percent;
        aim.GetComponent<Animator>().speed = 0.7f + percent;

        life = (int)(life * (1 + percent));
        score = life * 100 * i;

        // percent reaches 1 at i ≈ 28.6, so from there on shootDelay becomes zero or negative and
        // the shot fires as soon as the aim locks.
        shootDelay = (1 - percent) * shootDelay;
        aimVelocity = (0.7f + percent) * aimVelocity;
    }

    public void UIShoot()
    {
        UIAnim.SetTrigger("Shoot");
    }

    /// <summary>
    /// The only place showUI is cleared.
    /// </summary>
    public void hideUI()
    {
        showUI = false;
    }
}

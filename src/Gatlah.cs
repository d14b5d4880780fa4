/*
 * Stationary shooter that, while alive and on screen, turns to face the nearest player and picks
 * one of three aim poses from the angle below it. A randomized timer fires the Shoot trigger, and
 * shooting stays true until endShoot runs, which freezes facing and pose in the meantime. Shoot,
 * endShoot, instantiateSyveren and destroyItself are not called within this class.
 */
using UnityEngine;

public class Gatlah : BasicEntity 
{
    [SerializeField, Header("Objetos necesarios")]
    private Animator anim;
    [SerializeField]
    private GameObject bullet;
    [SerializeField]
    private int bulletId;
    [SerializeField]
    private GameObject shooter;
    [SerializeField]
    private GameObject syveren;

    [Header("Velocidad")]
    public float bulletVel;

    [Header("Tiempos")]
    [SerializeField]
    private float waitTime;
    [SerializeField]
    private float extraWaitTime;
    private float finalWaitTime;
    private float deltaTime;

    private bool shooting;

    private bool visible;


    void Start()
    {
        // The first wait is drawn between waitTime and waitTime + extraWaitTime, and calcTime
        // draws each later wait the same way.
        finalWaitTime = waitTime + Random.Range(0, extraWaitTime);
    }

    void Update()
    {
        if (GameManager.gManager.paused || dead)
            return;
        if (!visible)
            return;

        if (!shooting)
        {
            Vector3 playerPos = EnemFunc.GetNearestPlayer(transform.position).position;

            if (playerPos.x < transform.position.x && flipped)
                Flip();
            else if (playerPos.x > transform.position.x && !flipped)
                Flip();

            // The angle is measured from straight down: a player directly below gives 0 and Pos 0,
            // and one level with it gives 90 and Pos 2.
            float ang = Vector3.Angle(Vector3.down, playerPos - transform.position);

            if (ang < 30)
                anim.SetInteger("Pos", 0);
            else if (ang < 70)
                anim.SetInteger("Pos", 1);
            else
                anim.SetInteger("Pos", 2);
        }
        // The timer keeps counting while shooting is true.
        if (calcTime())
            startShooting();
    }

    private bool calcTime()
    {
        // Reaching the wait is only seen on the call after the time that crosses it was added;
        // that call resets the count and draws a new wait.
        if(deltaTime >= finalWaitTime)
        {
            deltaTime = 0;
            finalWaitTime = waitTime + Random.Range(0, extraWaitTime);
            return true;
        }
        deltaTime += Time.deltaTime;
        return false;
    }

    private void startShooting()
    {
        shooting = true;
        anim.SetTrigger("Shoot");
    }

    private void Shoot()
    {
        // The shooter's z rotation is negated when flipped, so the shot angle mirrors with the
        // sprite.
        EnemFunc.FireProjectile(bulletId, shooter.transform.position, flipped, bulletVel, shooter.transform.eulerAngles.z * (flipped ? -1 : 1));
    }

    private void endShoot()
    {
        shooting = false;
    }

    public override void Flip()
    {
        base.Flip();
        transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
    }

    /// <summary>
    /// Stops aiming and firing and plays the death, whose clip events leave the soldier and remove it.
    /// </summary>
    public override void Die()
    {
        base.Die();
        anim.SetTrigger("Die");
    }

    public void instantiateSyveren()
    {
        GameObject current = Instantiate(syveren, transform.position, Quaternion.identity);

        FootEnemy soldier = current.GetComponent<FootEnemy>();

        if (flipped)
            soldier.Flip();

        soldier.setExplosionDie();

    }//instantiateSyveren

    public void destroyItself()
    {
        Destroy(gameObject);
    }//destroyItself

    public void setMultiplier(int i)
    {
        // For i = 10, mul is 0.35: anim.speed becomes 0.875, life 40 becomes 39, both waits lose
        // about 11.7%, score is 39 * 100 * 10 = 39000 and bulletVel is scaled by 0.975. Score uses
        // the life value that was already scaled.
        float mul = 0.035f * i;
        anim.speed = 0.7f + mul / 2;
        life = (int)((0.8f + mul / 2) * life);
        waitTime -= waitTime / 3 * mul;
        score = life * 100 * i;
        extraWaitTime -= extraWaitTime / 3 * mul;
        bulletVel *= 0.8f + mul / 2;
    }//setMultiplier


    void OnBecameInvisible()
    {
        visible = false;
    }

    void OnBecameVisible()
    {
        visible = true;
    }
}

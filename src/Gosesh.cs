/*
 * Flying enemy whose Update runs a delegate state while life is above 0. Only BOMBER acts: it
 * flies to a point bombHeight above the nearest player, plays the bombing animation for
 * attackDelay seconds, then flies off and destroys itself. LINER and SINUS leave the state on
 * decider, which does nothing more each frame.
 */
using UnityEngine;

public class Gosesh : BasicEntity
{
    private delegate void State();
    public enum GoseshType
    {
        BOMBER,
        LINER,
        SINUS
    }//GoseshType

    public Animator anim;
    public Rigidbody2D rigid;
    public BoxCollider2D box;

    public GoseshType type;

    public float bombHeight;

    public float velocity;

    public float attackDelay;
    float cont;

    public int projectileId;

    State currentState;
    
    void Start()
    {
        currentState = decider;
    }//Start

    void Update()
    {
        if (GameManager.gManager.paused)
            return;
        if (life > 0)
            currentState();
    }//Update

    void decider()
    {
        switch (type)
        {
            case GoseshType.BOMBER:
                currentState = bomberStart;
                break;
            case GoseshType.LINER:
                break;
            case GoseshType.SINUS:
                break;
        }//switch
    }//decider

    void bomberStart()
    {
        Vector3 plpos = EnemFunc.GetNearestPlayer(transform.position).position;
        Vector3 destiny = new Vector3(plpos.x, plpos.y + bombHeight, plpos.z);
        // MoveTowards moves at most velocity * deltaTime per frame without overshooting, and the
        // target follows the player every frame.
        transform.position = Vector3.MoveTowards(transform.position, destiny,
            velocity * Time.deltaTime);
        if(Vector3.Distance(transform.position, destiny) <= 0.05f)
        {
            currentState = startBombing;
        }
    }//bomberStart

    void ReleaseBomb()
    {
        // Not called within this class. It launches throwable projectileId from the body at speed
        // 3 and angle -90.
        EnemFunc.LaunchThrowable(projectileId, transform.position, flipped, 3, -90);
    }

    void startBombing()
    {
        anim.SetInteger("State", 1);

        currentState = bombing;

    }//startBombing

    void bombing()
    {
        // cont is never reset, so the bombing wait runs only once per object.
        cont += Time.deltaTime;
        if (cont >= attackDelay)
            currentState = flyAwayStart;
    }//bombing

    void flyAwayStart()
    {
        anim.SetInteger("State", 0);
        currentState = flyAway;
    }//flyAwayStart

    void flyAway()
    {
        rigid.velocity = new Vector2(1 * -flipMultiplier, velocity);
        // The enemy is removed once its vertical gap to the nearest player reaches 4.
        if(Mathf.Abs(EnemFunc.GetNearestPlayerDistance(transform.position).y) >= 4)
            Destroy(gameObject);
    }//flyAway

    public override void Die()
    {
        base.Die();
        anim.SetBool("Die", true);
    }//Die

    public void DestroyObj()
    {
        Destroy(gameObject);
    }//DestroyObj
}

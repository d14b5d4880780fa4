/*
 * Runs a jumping, shooting enemy as a state machine: the current state is a delegate that Update
 * calls every unpaused frame. Begin first walks it left until its box is inside the camera view,
 * then fixes anchor x positions from the camera rectangle. From there it alternates Walk and Wait,
 * and after each wait it turns toward the player or picks at random between walking again,
 * shooting or jumping. Turn, Shoot and Jump set the state to null and leave it there until an
 * animation event calls back in through the public methods. Flip also moves the parent so the
 * shooter keeps its world position.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using System;

public class Grahsider : BasicEntity {

    public Rigidbody2D rigid;
    public BoxCollider2D parentBox;
    public Animator anim;
    public LayerMask groundLayer;
    public GameObject shooter;

    public float detectPlayer;
    public float velocity;
    public Vector2 jumpVelocity;

    public float walkTime;
    public float waitTime;

    /// <summary>
    /// A state runs once per frame; a null currentAction means the enemy is waiting for an
    /// animation event to hand control back.
    /// </summary>
    delegate void State();
    State currentAction;

    float xl;
    float xl0;

    float x0;
    float xr0;

    float xr;

    float deltaTime;
    float xSelected;

    bool inRight = true;
    bool walkFront;
    ProCamera2D cam;

    /// <summary>
    /// Must be called before Update does anything, since currentAction starts null and cam is only
    /// assigned here.
    /// </summary>
    public void Begin() {
        currentAction = toCenter;
        cam = GameManager.gManager.camara;
        anim.SetFloat("Speed", 1);
    }

    // Update is called once per frame
    void Update () {
        if (GameManager.gManager.paused) {
            return;
        }
        if (currentAction != null) {
            currentAction();
        }
    }

    void Idle() {
        if (EnemFunc.DetectPlayer(transform.position, detectPlayer)) {
            anim.SetTrigger("Start");
            currentAction = toCenter;
        }
    }

    void toCenter() {
        // Keeps walking left while the right edge of the collider is still beyond the camera's
        // right edge.
        if(transform.position.x + parentBox.size.x / 2 > cam.screenRect.xMax) {
            anim.SetBool("Walk", true);
            rigid.velocity = new Vector2(-velocity, 0);
            return;
        }
        else {
            currentAction = startWalk;
            xr = cam.screenRect.xMax - parentBox.size.x / 2;
            // Computed once, when the enemy is fully on screen; for example, with xMin 0 and width
            // 16, xl0 is 4, xr0 is 12 and x0 is 8.
            xr0 = cam.screenRect.xMax - cam.screenRect.width / 4;
            xl = cam.screenRect.xMin + parentBox.size.x / 2;
            xl0 = cam.screenRect.xMin + cam.screenRect.width / 4;
            x0 = cam.screenRect.center.x;
        }

    }
    public void ToWalk() {
        currentAction = Wait;
        deltaTime = 0;
    }

    /// <summary>
    /// Outside the middle half of the screen the direction depends on which side the enemy is on
    /// and on whether it is flipped; inside the middle half it is a coin toss.
    /// </summary>
    void startWalk() {
        if (!flipped) {
            if (transform.position.x > xr0) {
                walkFront = true;
                currentAction = Walk;
            }
            else if (transform.position.x < xl0) {
                walkFront = false;
                currentAction = Walk;
            }
            else {
                walkFront = UnityEngine.Random.Range(0, 2) == 0;
                currentAction = Walk;
            }
        }
        else {
            if (transform.position.x > xr0) {
                walkFront = false;
                currentAction = Walk;
            }
            else if (transform.position.x < xl0) {
                walkFront = true;
                currentAction = Walk;
            }
            else {
                walkFront = UnityEngine.Random.Range(0, 2) == 0;
                currentAction = Walk;
            }
        }

        // A Speed of -1 plays the walk animation backwards when walking away from the front.
        anim.SetFloat("Speed", walkFront ? 1 : -1);

        deltaTime = 0;
    }

    void Walk() {
        anim.SetBool("Walk", true);

        // Only the horizontal velocity is replaced, so gravity keeps acting on y.
        rigid.velocity = new Vector2(velocity * -flipMultiplier * (walkFront ? 1 : -1), rigid.velocity.y);


        // After walkTime seconds of walking, the enemy switches to Wait with the timer reset.
        deltaTime += Time.deltaTime;
        if(deltaTime >= walkTime) {
            deltaTime = 0;
            currentAction = Wait;
            anim.SetFloat("Speed", (walkFront ? 1 : -1));

        }
    }

    void Wait() {
        anim.SetBool("Walk", false);

        deltaTime += Time.deltaTime;
        // The player's side is checked before the roll; a roll of 0 or 1 walks, 2 or 3 shoots and
        // 4 jumps, giving odds of 2/5, 2/5 and 1/5.
        if(deltaTime > waitTime) {
            if (verifyTurn())
                return;
            int rand = UnityEngine.Random.Range(0, 5);
            if (rand < 2)
                currentAction = startWalk;
            else if (rand < 4)
                currentAction = Shoot;
            else
                currentAction = Jump;
        }
    }

    void Jump() {
        anim.SetBool("Walk", false);

        // Jump only starts the animation; the animation's event calls startJump to apply the
        // actual velocity.
        anim.SetTrigger("Jump");
        currentAction = null;
    }

    void Descending() {
        deltaTime += Time.deltaTime;
        // The ground check waits 0.1 s after takeoff, so the ground the jump started from is not
        // detected as a landing.
        if(deltaTime > 0.1) {
            // The ray starts at the centre of the parent's box and reaches half its height plus
            // 0.05, so it hits only when the feet are close to the ground.
            RaycastHit2D hit = Physics2D.Raycast(transform.parent.position + (Vector3)parentBox.offset, Vector2.down, parentBox.size.y / 2 + 0.05f, groundLayer);
            if (hit) {
                currentAction = null;
                anim.SetTrigger("Land");
                deltaTime = 0;
            }
        }
    }

    /// <summary>
    /// A turn is started when the nearest player is behind the enemy: to the right while it is
    /// unflipped, or to the left while it is flipped. Otherwise the state becomes Walk, which Wait
    /// then overrides with its random choice.
    /// </summary>
    public bool verifyTurn() {
        if (EnemFunc.GetNearestPlayer(transform.position).position.x > transform.position.x && !flipped) {
            anim.SetTrigger("Turn");
            currentAction = null;
            return true;
        }
        else if(EnemFunc.GetNearestPlayer(transform.position).position.x < transform.position.x && flipped) {
            anim.SetTrigger("Turn");
            currentAction = null;
            return true;
        }
        else
            currentAction = Walk;
        return false;
    }

    public void startJump() {
        // Always jumps toward the screen centre captured in toCenter: to the left from the right
        // half and to the right from the left half.
        if(transform.parent.position.x > x0) {
            rigid.velocity = new Vector2(-jumpVelocity.x, jumpVelocity.y);
        }
        else {
            rigid.velocity = new Vector2(jumpVelocity.x, jumpVelocity.y);
        }
        currentAction = Descending;
        deltaTime = 0;
    }

    public void endTurn() {
        // The event only acts while the animator's current state is EndTurn, so calls made from
        // other clips are ignored.
        if (anim.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("EndTurn")) {
            deltaTime = 0;
            currentAction = Walk;
        }
    }

    public void verifyFlip() {
        // Flips only while the animator's current state is BeginTurn, so the same event used
        // elsewhere does nothing.
        if (anim.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("BeginTurn"))
            Flip();
    }

    void Shoot() {
        anim.SetTrigger("Shoot");
        currentAction = null;
    }

    public override void Flip() {
        base.Flip();
        Vector2 prePos = shooter.transform.position;
        // The parent's y angle is rounded before adding 180, so repeated flips do not drift.
        transform.parent.localEulerAngles = new Vector3(transform.localEulerAngles.x, (Mathf.RoundToInt(transform.parent.localEulerAngles.y) + 180), transform.localEulerAngles.z);
        Vector2 newPos = shooter.transform.position;
        // Moves the parent back by the shooter's displacement; for example, if the shooter was at
        // x 5 and ends at x 3, the parent moves 2 to the right.
        transform.parent.position += (Vector3)(prePos - newPos);
	}
}

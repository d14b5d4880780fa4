/*
 * Drives a ground enemy through a state machine held in the currentState delegate, which Update
 * calls once per frame while life is positive. Idle waits for detection or an alert, Aware waits,
 * and startEngaging picks a random action based on the distance to the nearest player. Melee,
 * plunge and buff set the state to null until toEngage resumes it. After death Update settles the
 * body on the ground, and near the end of the current animation DestroyItself blinks the sprite
 * and removes it. The shared GameManager.forcedAction flag makes the first enemy to engage take
 * the buff, and Die clears it.
 */
using UnityEngine;

[System.Serializable]
public class Banzah : BasicEntity {
	[SerializeField]
	Animator anim;
	[SerializeField]
	Rigidbody2D rigid;
	[SerializeField]
	BoxCollider2D box;
	[SerializeField]
	SpriteRenderer spr;
	
	[HideInInspector]
	public BanzahActions ba;
	public float detectionRange;
	public float attackRange;

	public float moveVelocity;

	public LayerMask ground;

	public Transform shooter;


	public EnemProj projectile;

	public float backStepRange;
	public Vector2 backStepVelocity;
	public Vector2 jumpForwardVelocity;

	public float strafeVelocity;

	public float strafeTimeLow;
	public float strafeTimeHigh;

	public AudioClip[] dieSounds;
	public AudioClip[] sounds;

	int randomMoveAction;

	Vector2 knockback;

	bool grounded;
	float strafeTime;
	float timeCount;
	float timeCount2;
	float chatThreshold;
	

	State currentState;

	public bool onCamera;




	/// <summary>
	/// Returns early so that a state assigned before Start is kept. Without a GameManager or an
	/// alert the enemy starts Idle; otherwise it begins engaged and facing the player.
	/// </summary>
	void Start() {
		if (currentState != null) {
			return;
		}
		if (GameManager.gManager == null || !GameManager.gManager.enemiesAlerted) {
			currentState = Idle;
		}
		else {
			currentState = Aware;
			anim.SetTrigger("StartEngage");
			FlipToPlayer();
		}

	}




	void Update () {

		if (GameManager.gManager.paused) {
			return;
		}

		if (life > 0)
		{
			// Box cast at half the collider size from its centre, reaching a quarter of its height
			// plus 0.04 downward. Any ground hit counts as grounded, both for the animator and for
			// the BackStepping check.
			RaycastHit2D raycast = Physics2D.BoxCast(new Vector2(transform.position.x + box.offset.x, transform.position.y + box.offset.y), box.size/2, 0,Vector2.down, box.size.y/4 + 0.04f, ground);
			anim.SetBool("Grounded", raycast);
			grounded = raycast;

			
			if (currentState != null ) {
				currentState();
			}
		}
		else {

			// A dead body with damageType -1 falls until it touches ground. Setting hitCount to 2
			// marks it as landed, so the snap to the ground, the upright rotation and the collider
			// re-enable run only once.
			if ( damageType == -1 && hitCount != 2) {
				RaycastHit2D raycast = Physics2D.BoxCast(new Vector2(transform.position.x + box.offset.x, transform.position.y + box.offset.y), box.size/2, 0,Vector2.down, 0.05f, ground);
				anim.SetBool("Grounded", raycast);

				if ( raycast ) {
					rigid.velocity = Vector2.zero;
					transform.position = raycast.point;
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);

					hitCount = 2;

					box.enabled = true;
				}

			}


			// Once the current animation is past 90%, DestroyItself is called every frame, and it
			// depends on these repeated calls to advance its timers.
			if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f) {
				DestroyItself();
			}
		}
	}


	/// <summary>
	/// Damage, Activate and Frighten also move the enemy out of Idle, through the same Aware
	/// transition.
	/// </summary>
	void Idle() {

		if (GameManager.gManager.enemiesAlerted || EnemFunc.DetectPlayerXY(transform.position, detectionRange)) {
			currentState = Aware;
			anim.SetTrigger("StartEngage");
		}
	}

	/// <summary>
	/// Does nothing; the enemy stays in this state until toEngage is called.
	/// </summary>
	void Aware() {
	}

	void startEngaging() {		//ok. state proceeds to random behaviout selection
		
		FlipToPlayer();

		// While forcedAction is not 1, the engaging enemy takes the buff. The buff sets the flag,
		// so other enemies choose range-based actions until Die clears it.
		if (GameManager.gManager.forcedAction != 1) {
			currentState = startBuff;
		}

		else if ( EnemFunc.DetectPlayer(transform.position, backStepRange)) {
			// Random.Range with ints excludes the upper bound, so each branch draws 0 or 1 with
			// equal odds.
			int randomAction = Random.Range(0,2);
			
			if (randomAction == 0 ) {
				currentState = StartBackStepping;
			}
			else if (randomAction == 1) {
				currentState = StartMeleeAttack;
			}
		}


		else if (!EnemFunc.DetectPlayer(transform.position, backStepRange) && EnemFunc.DetectPlayer(transform.position, attackRange) ) {
			int randomAction = Random.Range(0,2);
			
			if (randomAction == 0 ) {
				currentState = StartMeleeAttack;
			}
			else if (randomAction == 1) {
				currentState = StartPlunge;
			}	
		}

		else if (	!EnemFunc.DetectPlayer(transform.position,attackRange)		) {
			int randomAction = Random.Range(0,2);
			if (randomAction == 0 ) {
				currentState = StartMoving;
			}
			else if (randomAction == 1) {
				currentState = StartFrontJump;
			}
		}
	}

	void StartBackStepping () {
		timeCount = 0;

		// The x velocity uses -flipMultiplier, so the step goes the opposite way to forward moves
		// such as Moving and StartFrontJump.
		rigid.velocity = new Vector2( backStepVelocity.x * -flipMultiplier,backStepVelocity. y);
		anim.SetBool("Walk", true);

		currentState = BackStepping;
	}

	void BackStepping () {
		if (grounded) {
			// Waits for a landing with little vertical speed before strafing, so the start of the
			// hop is not mistaken for a landing.
			if (rigid.velocity.y <= 0.1) {
				currentState = StartStrafe;
			}
		}
	}

	void StartMeleeAttack () {
		anim.SetTrigger("Melee");
		anim.SetBool("Walk", false);
		// A null state halts the machine; toEngage then restarts it at StartBackStepping.
		currentState = null;
		
		FlipToPlayer();
	}
	
	void StartMoving () {
		anim.SetBool("Walk", true);
		randomMoveAction = Random.Range(0,3);
		currentState = Moving;

		FlipToPlayer();
	}
	/// <summary>
	/// Sets the horizontal speed every frame and keeps the vertical speed, so gravity still acts.
	/// </summary>
	void Moving () {
		rigid.velocity = new Vector2(moveVelocity * flipMultiplier, rigid.velocity.y);

		if (EnemFunc.DetectPlayer(transform.position, attackRange)) {
			int randomCombo = Random.Range(0,2);


			if (randomCombo == 0) {
				currentState = StartMeleeAttack;
			}
			else {
				currentState = StartPlunge;
			}
		}
	}

	void StartFrontJump () {
		timeCount = 0;
		anim.SetTrigger("Jump");
		currentState = FrontJumping;

		rigid.velocity = new Vector2(jumpForwardVelocity.x * flipMultiplier,jumpForwardVelocity.y);
	}

	void FrontJumping () {
		// Uses the full collider size and only 0.04 downward, a tighter landing test than the one
		// in Update.
		RaycastHit2D raycast = Physics2D.BoxCast(new Vector2(transform.position.x + box.offset.x, transform.position.y + box.offset.y), box.size, 0,Vector2.down, 0.04f, ground);

		if (raycast) {
			if (rigid.velocity.y <= 0 ) {
				currentState = StartStrafe;
			}
		}
	}
	void StartPlunge () {
		Vector2 v = EnemFunc.GetNearestPlayerDistance(transform.position);

		// Horizontal speed is the x value from GetNearestPlayerDistance times flipMultiplier.
		// Vertical speed adds gravity times gravityScale divided by 2.5; for example, gravity
		// -9.81 and scale 1 add 3.924 to v.y.
		Vector2 vFinal = new Vector2(v.x * flipMultiplier, (v.y + -Physics2D.gravity.y * rigid.gravityScale/2.5f));

		rigid.velocity = vFinal;
		anim.SetBool("Walk", false);
		anim.SetTrigger("Plunge");

		currentState = null;
	}

	void StartStrafe () {
		anim.SetBool("Walk", true);
		strafeTime = Random.Range(strafeTimeLow, strafeTimeHigh);
		timeCount = 0;
		timeCount2 = 0;
		currentState = Strafe;

		FlipToPlayer();
	}

	void Strafe () {
		timeCount += Time.deltaTime;
		timeCount2 += Time.deltaTime;
		rigid.velocity = new Vector2(strafeVelocity, rigid.velocity.y);

		// A new random threshold between 0.3 and 1.4 s is drawn every frame, so reversals come at
		// irregular times. The sign change stays in strafeVelocity, so the next strafe starts in
		// that direction too.
		if (timeCount2 >= Random.Range(0.3f,1.4f)) {
			timeCount2 = 0;
			strafeVelocity *= -1;
		}


		if (timeCount >= strafeTime) {
			// Goes straight to Moving without passing through StartMoving, so Walk stays on and no
			// flip happens.
			if (EnemFunc.GetNearestPlayerDistance(transform.position).y - transform.position.y > 0 ) {
				currentState = Moving;
			}
			else {
				currentState = startEngaging;
				anim.SetBool("Walk", false);
			}

		}
	}

	/// <summary>
	/// Resumes the machine. A null state (after melee, plunge or buff) leads to a back step; any
	/// other state leads to a new choice.
	/// </summary>
	public void toEngage () {
		if (currentState == null) {
			currentState = StartBackStepping;
		} else { 
			currentState = startEngaging;
		}
		anim.SetBool("Melee", false);
		anim.SetBool("Walk", false);
	}






	/// <summary>
	/// Calls Flip when the nearest player is to the left while flipped is set, or to the right
	/// while it is clear.
	/// </summary>
	void FlipToPlayer () {
		if (EnemFunc.GetNearestPlayer(transform.position).position.x < transform.position.x && flipped) {
			Flip();
		}
		else if (EnemFunc.GetNearestPlayer(transform.position).position.x > transform.position.x && !flipped) {
			Flip();
		}
	}

	public override void Flip () {
		base.Flip();
		
		// Mirrors the whole object by negating its x scale, so two calls restore the original
		// facing.
		transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y,transform.localScale.z);

	}

	public void FireProjectile (int b) {

		float ang = projectile.angle;

		if (!flipped) {
			EnemFunc.FireProjectile(projectile.id, shooter.position, true , projectile.velocity, ang);
		}
		else {
			// Mirrors the firing angle across the vertical when flipped; for example, 30 becomes
			// 150.
			ang = 180f - ang;
			EnemFunc.FireProjectile(projectile.id, shooter.position, true, projectile.velocity, ang);
		}

	}


	

	
	public void startBuff () {
		currentState = null;

		anim.SetTrigger("Buff");

		// Set as soon as the buff starts, so other enemies entering startEngaging skip the buff.
		GameManager.gManager.forcedAction = 1;	//buff
	}

	public override void Die () {
		
		base.Die();

		if (GameManager.gManager.forcedAction == 1) {
			GameManager.gManager.forcedAction = 0;
		}

		anim.SetTrigger("Die");
		playDieSound();
		anim.ResetTrigger("StartEngage");
		// Zeroes the counters that DestroyItself reuses to time the fade.
		timeCount = 0;
		timeCount2 = 0;

		// Puts the collider's object on the Ignore Raycast layer once the enemy is dead.
		box.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

		DieShout();

	}
	public void DestroyItself () {
		// The first second only counts. After that, every 0.03 s the counter drops back to 1 and
		// the alpha changes sign, which makes the sprite blink. After 1.5 s more, about 2.5 s in
		// all, the object is destroyed.
		timeCount += Time.deltaTime;
		

		if (timeCount > 1f) {
			timeCount2 += Time.deltaTime;

			if (timeCount >= 1.03f) {
				timeCount = 1;
				spr.color = new Color(1,1,1, -spr.color.a);
			}

			if (timeCount2 >= 1.5f ) {
				Destroy(gameObject);
			}
		}
	}

	public void changeLayer (string layer) {
		this.gameObject.layer = LayerMask.NameToLayer(layer);
	}

	public void playDieSound () {
		int rand = Random.Range(0, dieSounds.Length);
		
		playSound(dieSounds[rand]);
	}

	public void setMultiplier (int i) {
		// Scales the stats by level i in place, so repeated calls compound. For example, with i=2:
		// f=0.07, animator speed becomes 0.77, speeds are multiplied by 0.835, strafe times are
		// cut by about 2.3%, life 10 becomes 5 (5.7 truncated), and score becomes 5*100*2 = 1000.
		float f = 0.035f * i;

		anim.speed = 0.7f + f;
		moveVelocity *= 0.8f + f/2;
		strafeVelocity *= 0.8f + f/2;
		strafeTimeLow -= strafeTimeLow / 3 * f;
		strafeTimeHigh -= strafeTimeHigh / 3 * f;
		life = (int)(life * (0.5f + f));
		score = life * 100 * i;
	}

	public void toWhite () {
		spr.material.color = new Color(1,1,1,1);
	}
	public void toAlpha (float alpha) {
		spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, alpha);
	}
	public void toOrder (int i) {
		spr.sortingOrder = i;
	}

	public void Knockback (Vector2 v) {
		knockback = v;
	}

	public override void Damage (int damage) {
		
		base.Damage(damage);

		// A hit on an idle, living enemy wakes it and makes it shout. Frighten does the same
		// without the dead check, and Activate does it without the shout.
		if (currentState == Idle && !dead) {
			timeCount = 0;
			anim.SetTrigger("StartEngage");
			FlipToPlayer();
			currentState = Aware;
			Shout();
		}
	}


	public void Activate () {
		if (currentState == Idle) {
			timeCount = 0;
			anim.SetTrigger("StartEngage");
			FlipToPlayer();
			currentState = Aware;
		}
	}

	public void Frighten () {
		if (currentState == Idle) {
			timeCount = 0;
			anim.SetTrigger("StartEngage");
			FlipToPlayer();
			currentState = Aware;
			Shout();
		}
	}

	/// <summary>
	/// Signature shared by every state method stored in currentState.
	/// </summary>
	delegate void State ();
}

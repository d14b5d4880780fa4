/*
 * Projectile that crawls along GroundMask surfaces. While alive, each Update casts a ray ahead and
 * a ray toward the surface beneath its path, snaps to the hit point lifted along the normal, turns
 * to match the normal and sets its velocity from the new angle; with no surface it turns down
 * around the edge. Hitting an enemy layer or turning more than 100 degrees since grabbing a
 * surface stops it and plays Hit, and leaving view deactivates it. flipped mirrors the travel
 * direction through multFlip.
 */
using UnityEngine;
using ExtensionMethods;

public class FollowGroundBullet : MonoBehaviour {
	public Rigidbody2D rigid;
	public BoxCollider2D box;
	public Animator anim;

	public float velocity;
	public LayerMask GroundMask;
	public LayerMask enemies;

	public int damage; 
	public int damageType;

	public bool flipped;

	/// <summary>
	/// When a snap point is farther than velocity, the move is split: halfway this frame, the rest
	/// on the next Update.
	/// </summary>
	private bool hasNextPos=false;
	private Vector3 nextPos;
	private bool startedFollow = false;

	private RaycastHit2D front;
	private RaycastHit2D down;

	private bool dead = false;
	private float initialAngle;

	void Start () {
		Begin();
	}

	public void Begin(){
		this.enabled = true;
		box.enabled = true;
		dead = false;
		initialAngle=transform.eulerAngles.z;
	}

	public void setFlip(bool flip){
		flipped = flip;
		if (flipped)
			transform.eulerAngles = new Vector3 (transform.eulerAngles.x, 180, transform.eulerAngles.z);
		else
			transform.eulerAngles = new Vector3 (transform.eulerAngles.x, 0, transform.eulerAngles.z);
	}

	void OnDrawGizmosSelected(){
		Gizmos.color = Color.green;
		Gizmos.DrawRay (transform.position, new Vector2 (rigid.velocity.x, rigid.velocity.y).normalized);

		Gizmos.color = Color.red;
		Gizmos.DrawRay (transform.position, Quaternion.Euler(new Vector3(0,0,90*-multFlip()))*new Vector2 (rigid.velocity.x, rigid.velocity.y).normalized);
	}

	void OnTriggerEnter2D(Collider2D other){
		if (enemies.IsInLayerMask(other.gameObject)) {
			other.SendMessage ("Damage", damage, SendMessageOptions.DontRequireReceiver);
			other.SendMessage ("DamageTypes", damageType, SendMessageOptions.DontRequireReceiver);
			rigid.velocity=Vector2.zero;
			box.enabled=false;
			dead = true;
			transform.position = new Vector2 (transform.position.x+Random.Range(-0.1f,0.1f), transform.position.y+Random.Range(-0.12f,0.12f));
			anim.SetTrigger ("Hit");
		}
	}

	public void forceCollition(){
		rigid.velocity=Vector2.zero;
		box.enabled=false;
		dead = true;
		transform.position = new Vector2 (transform.position.x+Random.Range(-0.1f,0.1f), transform.position.y+Random.Range(-0.12f,0.12f));
		anim.SetTrigger ("Hit");
	}

	void Update(){
		if (!dead) {
			FollowGround ();
		} else {
			rigid.velocity=Vector2.zero;
			this.enabled=false;
		}
	}

	void FollowGround(){
		AngularImpulse (transform.eulerAngles.z);

		if (hasNextPos) {
			transform.position = nextPos;
			hasNextPos = false;
			rigid.velocity = new Vector2 (0, 0);
		} else {
			if (!startedFollow) {
				// Before any surface is held, the first ray points straight down; its length is
				// half the box width plus velocity / 10, so width 1 and velocity 5 give 1.
				front=Physics2D.Raycast (transform.position, Vector2.down, box.size.x / 2 + velocity / 10, GroundMask);
				if (front) {
					startedFollow = true;
					// The snap point is lifted 0.51 box heights along the normal so the box rests
					// just off the surface.
					nextPosFollowGround (front.point + front.normal * (box.size.y * .51f), front.normal);
					initialAngle=transform.eulerAngles.z;
				} else {
					// Velocity direction turned a quarter turn clockwise, or counterclockwise when
					// flipped, so it points at the surface below the path in either facing.
					down = Physics2D.Raycast (transform.position, Quaternion.Euler (new Vector3 (0, 0, 90 * -multFlip ())) * new Vector2 (rigid.velocity.x, rigid.velocity.y).normalized, box.size.y / 2 + (velocity*2) / 10, GroundMask);
					if (down) {
						startedFollow = true;
						nextPosFollowGround (down.point + down.normal * (box.size.y * .51f), down.normal);
						initialAngle=transform.eulerAngles.z;
					} else {
						AngularImpulse (transform.eulerAngles.z);
					}
				}
			} else {
				front=Physics2D.Raycast (transform.position, new Vector2(rigid.velocity.x,rigid.velocity.y).normalized , box.size.y / 2 + velocity / 10, GroundMask);
				if (front) {
					nextPosFollowGround (front.point + front.normal * (box.size.y * .51f), front.normal);
					// Returning here skips the turn check below on frames that meet a surface
					// ahead.
					return;
				} else {
					down = Physics2D.Raycast (transform.position, Quaternion.Euler (new Vector3 (0, 0, 90 * -multFlip ())) * new Vector2 (rigid.velocity.x, rigid.velocity.y).normalized, box.size.y / 2 + (velocity*2) / 10, GroundMask);
					if (down) {
						nextPosFollowGround (down.point + down.normal * (box.size.y * .51f), down.normal);
					} else {
						// Nothing ahead or below: treating the velocity as a normal rotates the
						// bullet 90 degrees, so moving right at 0 degrees it heads down at -90,
						// and the extra box width of speed carries it round the edge.
						startedFollow=false;
						cambiarAnguloNormal (new Vector2(rigid.velocity.x,rigid.velocity.y));
						AngularImpulseExtra();
					}
				}
				// More than 100 degrees of turning since it grabbed the surface ends the
				// projectile, measured the short way round.
				if(Mathf.Abs(Mathf.DeltaAngle(initialAngle, transform.eulerAngles.z))>100){
					forceCollition();
				}
			}
		}
	}

	private void nextPosFollowGround(Vector2 point,Vector2 normal){
		// Distance is compared with velocity itself, so at velocity 5 a point more than 5 units
		// away takes the two-frame path.
		if (Vector3.Distance (transform.position, (Vector3)point) > velocity) {
			cambiarAnguloNormal (normal);
			AngularImpulse (transform.eulerAngles.z);
			hasNextPos = true;
			nextPos = point;
			transform.position = Vector3.Lerp(transform.position,nextPos,0.5f);
			rigid.velocity = new Vector2 (0, 0);
		} else {
			transform.position=point;
			cambiarAnguloNormal (normal);
			AngularImpulse (transform.eulerAngles.z);
		}
	}

	/// <summary>
	/// x is mirrored because flipped turns the object 180 degrees around Y; angle 30 and velocity 2
	/// give (1.73, 1), or (-1.73, 1) when flipped.
	/// </summary>
	public void AngularImpulse(float angle){
		float rad = angle*Mathf.Deg2Rad;
		float y = velocity * Mathf.Sin (rad);
		float x = velocity * Mathf.Cos (rad);
		rigid.velocity = new Vector2 (x*multFlip(),y);
	}

	public void AngularImpulseExtra(){
		float rad = transform.eulerAngles.z*Mathf.Deg2Rad;
		float y = (velocity+box.size.x) * Mathf.Sin (rad);
		float x = (velocity+box.size.x) * Mathf.Cos (rad);
		rigid.velocity = new Vector2 (x*multFlip(),y);
	}

	/// <summary>
	/// The rotation is the normal's angle minus 90, so the body runs along the surface; flat ground
	/// with normal (0, 1) gives 0 in either facing, since flipped uses 180 minus the angle.
	/// </summary>
	private void cambiarAnguloNormal(Vector2 normal){
		float angulo;
		if (multFlip () > 0) {
			angulo = Mathf.Atan2 (normal.y, normal.x)*Mathf.Rad2Deg;
			changeRotation (angulo - 90);
		} else {
			angulo = 180 - Mathf.Atan2 (normal.y, normal.x)*Mathf.Rad2Deg;
			changeRotation (angulo - 90);
		}
	}

	private void changeRotation(float grades){
		transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, grades);
	}

	private int multFlip(){
		return flipped ? -1 : 1;
	}

	private void DestroyProj() {
		anim.Play (Animator.StringToHash ("Idle"),0);
		gameObject.SetActive (false);
	}


	void OnBecameInvisible(){
		DestroyProj ();
	}
}

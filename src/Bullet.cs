/*
 * Provides a base projectile that moves at `velocity` along its z rotation and damages the first
 * collider in the `enemies` mask it touches. `Begin` resets the hit and destroy flags, wakes the
 * body, enables the box and sets the speed. `BulletHit` stops the body, disables the box and plays
 * the Hit animation. Leaving the camera sets `destroy`, and `Update` then deactivates the object,
 * right away or after `secondsOffCamera` when `hasTrail` is set. `Begin` is public, so a
 * deactivated projectile can be launched again by calling it, since `Awake` does not run twice.
 */
using UnityEngine;
using ExtensionMethods;

public class Bullet : MonoBehaviour {

	public Rigidbody2D	rigid;
	public BoxCollider2D box;
	public LayerMask enemies;
	public Animator anim;
	public float velocity;
	[SerializeField]
	protected int damageType = 1;
	[SerializeField]
	int damage;
	protected Vector2	v2Velocity;

	public bool hasTrail;
	public float secondsOffCamera;
	float contOffCamera;

	[HideInInspector]
	public bool flipped;
	protected bool destroy = false;
	protected bool hit = false;
	[HideInInspector]
	public int playerID = -1;


	void Awake()
	{
		Begin();
	}

	public virtual void Begin()
	{
		destroy = false;
		hit = false;
		if (rigid == null)
			rigid = GetComponent<Rigidbody2D> ();
		// Undoes the `Sleep` done in `BulletHit`.
		rigid.WakeUp();

		if (box == null)
			box = GetComponent<BoxCollider2D> ();
		// Turns the box back on after `BulletHit` disabled it.
		box.enabled = true;

		v2Velocity = AngularImpulse(transform.eulerAngles.z);
		rigid.velocity = v2Velocity;
		anim.Play(Animator.StringToHash("Idle"),0);
		if(!box.isTrigger)
		{
			Debug.LogWarning("The projectile box is not a trigger");
		}
	}

	protected virtual void Update()
	{
		if(destroy)
		{
			if(hasTrail)
			{
				// With a trail, the projectile lives on off-screen for up to `secondsOffCamera`;
				// `OnBecameVisible` resets this timer.
				contOffCamera += Time.deltaTime;
				if(contOffCamera >= secondsOffCamera)
				{
					DestroyProj();
				}
			}
			else
			{
				DestroyProj();
			}
		}
	}

	public virtual void OnTriggerEnter2D(Collider2D other)
	{
		if( enemies.IsInLayerMask(other.gameObject))
		{
			// Colliders tagged OnlyDamagedByPlayer take no hit unless this projectile's own object
			// is tagged Player.
			if(other.tag == "OnlyDamagedByPlayer" && gameObject.tag != "Player")
			{
				return;
			}
			other.SendMessage("DamageTypes", damageType,SendMessageOptions.DontRequireReceiver);
			if(playerID != -1)
			{
				other.SendMessage("setDamageId", playerID,SendMessageOptions.DontRequireReceiver);
			}

			other.SendMessage("Damage", damage,SendMessageOptions.DontRequireReceiver);
			BulletHit();
		}
	}
	public void BulletHit()
	{
		rigid.velocity = Vector2.zero;
		rigid.angularVelocity = 0;
		rigid.Sleep();
		box.enabled = false;
		// Moves the hit point by up to ±0.1 in x and ±0.12 in y, and zeroes rotation so the Hit
		// animation plays level.
		transform.position = new Vector2( transform.position.x + Random.Range(-0.1f,0.1f),transform.position.y + Random.Range(-0.12f,0.12f));
		transform.eulerAngles = new Vector3(0,0,0);
		anim.SetTrigger("Hit");
		hit = true;
	}
	public bool getFlip()
	{
		return flipped;
	}

	/// <summary>
	/// Only sets the sign of the x scale, so calling it twice with the same value changes nothing
	/// more.
	/// </summary>
	public void setFlip(bool flip)
	{
		flipped = flip;
		if(flip)
		{
			if(transform.localScale.x > 0)
			{
				transform.localScale = new Vector3(-transform.localScale.x,transform.localScale.y, transform.localScale.z);
			}
		}
		else
		{
			if(transform.localScale.x < 0)
			{
				transform.localScale = new Vector3(-transform.localScale.x,transform.localScale.y, transform.localScale.z);
			}
		}
	}
	protected void OnBecameInvisible()
	{
		destroy = true;
	}
	
	protected void OnBecameVisible()
	{
		destroy = false;
		contOffCamera = 0;
	}
	
	protected void DestroyProj()
	{		
		anim.Play(Animator.StringToHash("Idle"),0);
		gameObject.SetActive(false);
		contOffCamera = 0;
	}
	
	public Vector2 AngularImpulse(float angle)
	{
		float ang = angle * Mathf.Deg2Rad;
		Vector2 ret = Vector2.zero;

		//Picks the angle and creates a velocity vector with the desired velocity and angle, used so that the projectile follows a crooked path
		//X+=VelocityModule*Cos(angle)
		//Y+=VelocityModule*Sin(angle)
		if(flipped)
		{
			// For example, `velocity` 10 at 30 degrees gives (8.66, 5), and flipped gives (-8.66,
			// 5).
			ret = new Vector2(-velocity*Mathf.Cos(ang), velocity*Mathf.Sin(ang)) ;
		}
		else{
			ret = new Vector2(velocity*Mathf.Cos(ang), velocity*Mathf.Sin(ang)) ;
		}
		return ret;
	}

	public void setPlayerId(int pId)
	{
		playerID = pId;
	}
}

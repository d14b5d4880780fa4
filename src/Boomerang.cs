/*
 * Extends `Bullet` into a projectile whose heading changes over time, with speed always rebuilt
 * from the heading through `AngularImpulse`. For the first `advanceTime` seconds it keeps its
 * heading while the graphic spins. After that it either curves for 0.4 s in the `goUp` direction,
 * or turns toward `target` at no more than `rotationSpeed` degrees per second. In `followEnemy`
 * mode it looks for the nearest on-screen enemy at most once a second while it has no target. It
 * calls `BulletHit` when near the target or, when not following, once `limitTime` has passed.
 */
using UnityEngine;
using ExtensionMethods;

public class Boomerang : Bullet {

	public float rotationSpeed;
	public Transform target;
	public GameObject graphic;
	public GameObject pivot;
	public LineRenderer line;
	public AudioClip[] sounds;
	[HideInInspector]
	public bool goUp;
	public float advanceTime;
	public float limitTime;
	public bool destroyNearTarget;
	float deltaTime;
	float waitSearch;
	public bool followEnemy = false;

	protected override void Update()
	{
		base.Update();

		if(hit)
		{
			rigid.velocity = Vector2.zero;
		}
		else
		{
			if(followEnemy)
			{
				// A target moved to the Ignore Raycast layer is dropped, and `waitSearch` is set
				// to 1 so the next frame searches at once.
				if(target != null && target.gameObject.layer == LayerMask.NameToLayer("Ignore Raycast"))
				{
					target = null;
					waitSearch = 1;
				}
				if(target == null)
				{
					// Between searches `Update` returns early, so spinning, movement and the hit
					// check are skipped for that frame.
					if(waitSearch < 1)
					{
						waitSearch += Time.deltaTime;
						return;
					}
					detectEnemies();
					waitSearch = 0;
					if(target == null)
					{
						// With no enemy found, it keeps flying straight along its current heading.
						v2Velocity = AngularImpulse(transform.eulerAngles.z);
						rigid.velocity = v2Velocity;
						return;
					}
				}
			}
			if(graphic != null)
			{
				if(goUp)
				{
					graphic.transform.eulerAngles = new Vector3(0,0, graphic.transform.eulerAngles.z + rotationSpeed * Time.deltaTime * 7);
				}
				else
				{
					graphic.transform.eulerAngles = new Vector3(0,0, graphic.transform.eulerAngles.z - rotationSpeed * Time.deltaTime*7);
				}
			}
			if(line !=null)
			{
				line.SetPosition(1,pivot.transform.position);
				line.SetPosition(0,target.transform.position);
				// Steps through three texture bands 32 times a second: deltaTime 0.05 gives int 1,
				// so offset 0.333. This matches the 0.33333 scale set in `Begin`.
				line.material.SetTextureOffset("_MainTex", new Vector2(0,0.333333f * ((int) (deltaTime * 32) %3)));
			}
			deltaTime += Time.deltaTime;
			if(deltaTime < advanceTime)
			{
				//Keep the graphic on the same position.
			}
			else
			{
				//Go to the target.
				if(!followEnemy && deltaTime < advanceTime + 0.4f)
				{
					// For 0.4 s after `advanceTime`, a non-following boomerang turns at
					// `rotationSpeed` degrees per second, counterclockwise when `goUp`.
					if(goUp)
					{
						transform.eulerAngles = new Vector3(0,0, transform.eulerAngles.z + rotationSpeed * Time.deltaTime);
					}
					else
					{
						transform.eulerAngles = new Vector3(0,0, transform.eulerAngles.z - rotationSpeed * Time.deltaTime);
					}
				}
				else
				{
					// Aims at the target with atan2 of the offset; `RotateTowards` limits the turn
					// this frame to `rotationSpeed * deltaTime` degrees.
					Vector2 dV2 = target.position - transform.position ;
					float ang = Mathf.Atan2( dV2.y, dV2.x ) * Mathf.Rad2Deg;
					Quaternion q = Quaternion.Euler(0,0,ang);
					transform.rotation = Quaternion.RotateTowards(transform.rotation ,q,rotationSpeed * Time.deltaTime);
				}
			}
			
			v2Velocity = AngularImpulse(transform.eulerAngles.z);
			rigid.velocity = v2Velocity;

			
		}
		//Hit when close enough to the target or when the time limit is over.
		if((!hit && deltaTime > advanceTime && destroyNearTarget && Vector2.Distance(transform.position, target.position) < 0.3f) || (!hit && deltaTime > limitTime && !followEnemy))
		{
			// Triggers when within 0.3 units of the target after the advance phase with
			// `destroyNearTarget` set, or past `limitTime` when not following.
			BulletHit();
		}
	}


	void detectEnemies()
	{
		Rect rect = GameManager.gManager.camara.screenRect;
		
		// Scans the camera's screen rectangle using the `enemies` field mask; the local array
		// hides that field, hence `this.enemies`.
		Collider2D[] enemies = Physics2D.OverlapAreaAll(new Vector2(rect.xMin,rect.yMin),new Vector2(rect.xMax,rect.yMax) ,(int) this.enemies);
		
		
		if( enemies.Length > 0 )
		{
			//CHEQUEO ENEMIGOS EN LA PANTALLA.
			foreach(Collider2D c in enemies)    
			{
				if(c.gameObject.layer != LayerMask.NameToLayer("Enemy") && c.gameObject.layer != LayerMask.NameToLayer("EnemyBoundaries"))
					continue;

				if(target == null)
				{
					target = c.gameObject.transform;
				}
				else
				{
					// Keeps whichever of the current target and this collider is nearer, so the
					// loop ends on the closest Enemy or EnemyBoundaries collider.
					if(Vector2.Distance(transform.position, c.gameObject.transform.position) < Vector2.Distance(transform.position, target.position))
					{
						target = c.gameObject.transform;
					}
				}
			}
		}
	}

	public override void Begin()
	{
		base.Begin();
		// Starting `waitSearch` at 1 makes a following boomerang search on its first frame.
		waitSearch = 1;
		deltaTime = 0;
		// eulerAngles.z runs from 0 to 360, so a launch at -10 degrees reads as 350 and also sets
		// `goUp` false.
		if(transform.eulerAngles.z > 45)
		{
			goUp = false;
		}
		else
		{
			goUp = true;
		}
		if(line !=null)
		{
			line.material.SetTextureScale("_MainTex",new Vector2(1,0.33333f));
			line.SetPosition(1,pivot.transform.position);
			line.SetPosition(0,pivot.transform.position);
		}
	}
	
	public void setReturnTarget(Transform t)
	{
		target = t;
	}
	
	void playRandomSound()
	{
		if(sounds == null || sounds.Length == 0)
			return;
			
		int index = Random.Range(0,sounds.Length);
		AudioManager.aManager.playSoundOnce(sounds[index]);
	}
	public void setMovementUp(bool b)
	{
		goUp = b;
	}
	
	public void invert()
	{
		goUp = !goUp;
	}
}

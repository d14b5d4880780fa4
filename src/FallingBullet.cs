/*
 * Bullet that starts pointed at 90 degrees, or -90 when flipped, with speed prevVel; when it first
 * leaves the camera view it stops, waits 0.6 seconds, then turns to the opposite angle and flies
 * back at posVel, and its next exit from view despawns it. With changeWidth the collider stays off
 * on the way out, and on the return the scale is set to 1 and its distance from the screen center
 * is multiplied by widthMult.
 */
using UnityEngine;

public class FallingBullet : Bullet {
	private bool goUp=true;
	public bool changeWidth=false;
	public float widthMult=1;
	private bool waiting=false;
	public float prevVel;
	public float posVel;
	private float deltaTime=0;
	private Vector3 s;
	void Awake(){
		s = transform.localScale;
		Begin ();
	}
	public override void Begin(){
		deltaTime=0;
		hit = false;
		waiting = false;
		goUp = true;
		if (changeWidth) {
			this.GetComponent<SpriteRenderer> ().material.SetFloat ("_Val", 0.8f);
			transform.localScale = s;
		}
		if(flipped)
			transform.eulerAngles = new Vector3 (0, 0, -90);
		else
			transform.eulerAngles = new Vector3 (0, 0, 90);
		velocity = prevVel;
		base.Begin ();
		if (changeWidth) {
			box.enabled = false;
		}
	}
	void Update(){
		if (hit)
			return;
		if (waiting) {
			deltaTime += Time.deltaTime;
		}
		if ( waiting && deltaTime>0.6) {
			waiting=false;
			if(flipped)
				transform.eulerAngles = new Vector3 (0, 0, 90);
			else
				transform.eulerAngles = new Vector3 (0, 0, -90);
			if (changeWidth) {
				box.enabled = true;
				GetComponent<SpriteRenderer>().color = new Color (1, 1, 1, 1);
				transform.localScale = new Vector3 (1, 1, 1);
				this.GetComponent<SpriteRenderer>().material.SetFloat("_Val",1f);
				Rect screen = GameManager.gManager.camara.screenRect;
				// Example: screen center x 0, bullet at x 2 and widthMult 1.5 give a new x of 3.
				float midD = this.transform.position.x - screen.center.x;
				transform.position = new Vector3 (screen.center.x + midD * widthMult, this.transform.position.y, this.transform.position.z);
			}
			velocity = posVel;
			v2Velocity = AngularImpulse(transform.eulerAngles.z);
			rigid.velocity = v2Velocity;
		} 
	}

	/// <summary>
	/// Only despawns when it leaves the view on the way back, so the first exit from view always
	/// starts the wait instead of destroying the bullet.
	/// </summary>
	void OnBecameInvisible(){
		if (!goUp && !waiting)
			DestroyProj ();
		if (goUp) {
			goUp=false;
			waiting =true;
			rigid.velocity=new Vector2(0,0);
		}
	}
}

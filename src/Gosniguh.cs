/*
 * Each unpaused frame, sets horizontal velocity to speed signed by -flipMultiplier and keeps the
 * vertical velocity.
 */
using UnityEngine;

public class Gosniguh : BasicEntity
{
    public Rigidbody2D rigid;
    public BoxCollider2D box;

    public float speed;

	void Start ()
    {
	    
	}//Start
	
	void Update ()
    {
        if (GameManager.gManager.paused)
            return;
        rigid.velocity = new Vector2(speed * -flipMultiplier, rigid.velocity.y);
	}//Update
}

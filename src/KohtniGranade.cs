/*
 * Grenade that rises at upVelocity from Start, then after floatTime seconds steers straight at the
 * nearest player at followVelocity, recomputing the direction every frame.
 */
using UnityEngine;

public class KohtniGranade : MonoBehaviour {
	[SerializeField]
	private Animator anim;
	[SerializeField]
	private SpriteRenderer spr;
	[SerializeField]
	private BoxCollider2D box;
	[SerializeField]
	private Rigidbody2D rigid;

	public float upVelocity;
	public float floatTime;
	public float followVelocity;

	private float countTime;

	void Start(){
		Begin ();
	}

	void Begin(){
		rigid.velocity = new Vector2 (0, upVelocity);
	}


	void Update(){
		// After floating up for floatTime, the grenade heads for the nearest player.
		countTime += Time.deltaTime;
		if (countTime > floatTime) {
			// Normalizing keeps the speed at followVelocity whatever the distance.
			rigid.velocity = ((Vector2)EnemFunc.GetNearestPlayer (transform.position).position - (Vector2)transform.position).normalized * followVelocity;
		}
	}
}

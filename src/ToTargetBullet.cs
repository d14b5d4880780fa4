using UnityEngine;

/// <summary>
/// Pooled projectile that flies straight at target with its velocity and hits on arrival.
/// </summary>
public class ToTargetBullet : Bullet {

	[HideInInspector]
	public Transform target;

	protected override void Update () {
		if (target != null && !hit) {
			Vector2 to = target.position - transform.position;
			if (to.magnitude <= velocity * Time.deltaTime) {
				transform.position = new Vector3 (target.position.x, target.position.y, transform.position.z);
				BulletHit ();
			} else {
				rigid.velocity = to.normalized * velocity;
			}
		}
		base.Update ();
	}
}

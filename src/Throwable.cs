using UnityEngine;

/// <summary>
/// Pooled projectile thrown by EnemFunc.LaunchThrowable: on its first update it leaves at angle
/// degrees with maxVelocity, mirrored in x when flipped, then falls with its body's gravity.
/// </summary>
public class Throwable : Bullet {

	public float maxVelocity;
	public float angle;
	bool thrown;

	public override void Begin () {
		base.Begin ();
		thrown = false;
	}

	protected override void Update () {
		if (!thrown && !hit) {
			thrown = true;
			float ang = angle * Mathf.Deg2Rad;
			rigid.velocity = new Vector2 ((flipped ? -1 : 1) * maxVelocity * Mathf.Cos (ang), maxVelocity * Mathf.Sin (ang));
		}
		base.Update ();
	}
}

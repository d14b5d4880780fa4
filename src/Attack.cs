/*
 * Acts as a trigger hitbox that damages each collider in the `enemies` mask once. It sends hit
 * details and damage to the collider by `SendMessage`, then turns off collisions between `box` and
 * that collider. Those colliders are collisions-on again on disable, and also every `1/rate`
 * seconds when `rate` is positive, so the same target can then be hit again.
 */
using UnityEngine;
using System.Collections.Generic;
using ExtensionMethods;

public class Attack : MonoBehaviour {

	public BoxCollider2D box;
	public LayerMask enemies;
	public int damage;
	public int damageType;
	public int hitCount;
	int count;
	Collider2D[] otherPrev;
	/// <summary>
	/// Holds every collider whose collisions with `box` are switched off since the last reset;
	/// `OnDisable` walks it to switch them back on.
	/// </summary>
	Collider2D[] othercol = new Collider2D[0];
	public int playerID = -1;

	public bool DestroyBullets;
	public List<string> dontDestroyTag;

	public int rate;
	float deltaTime;
	/// <summary>
	/// Seconds between resets, for example `rate` 5 gives 0.2; zero or negative `rate` gives 0.
	/// </summary>
	float timeRate{ get { if( rate <= 0) return 0f; return 1f / rate;} }

	void Update()
	{
		if(rate <=0)
			return;

		deltaTime += Time.deltaTime;
		if(deltaTime > timeRate)
		{
			// Subtracting keeps the overshoot: 0.23 s with a 0.2 timeRate leaves 0.03 toward the
			// next reset.
			deltaTime-=timeRate;
			OnDisable();
		}
	}


	void OnTriggerEnter2D(Collider2D other)
	{
		// Unity still delivers trigger callbacks to a disabled component, so this check is needed.
		if(!this.enabled)
			return;

		if( enemies.IsInLayerMask(other.gameObject))
		{
			// These messages go before Damage, so a receiver that stores them already has them
			// when Damage arrives.
			other.SendMessage("AttackPos", transform.position,SendMessageOptions.DontRequireReceiver);
			other.SendMessage("DamageTypes", damageType,SendMessageOptions.DontRequireReceiver);
			other.SendMessage("HitCount", hitCount,SendMessageOptions.DontRequireReceiver);
			if(playerID != -1)
			{
				other.SendMessage("setDamageId", playerID,SendMessageOptions.DontRequireReceiver);
			}
			other.SendMessage("Damage", damage,SendMessageOptions.DontRequireReceiver);
			if(DestroyBullets && !dontDestroyTag.Contains(other.tag))
				other.SendMessage("BulletHit", SendMessageOptions.DontRequireReceiver);

			// Once ignored, this pair raises no more trigger events until `OnDisable` turns
			// collisions back on.
			Physics2D.IgnoreCollision(box,other,true);
			count++;
			otherPrev = othercol;
			// The array starts empty and grows by one per hit.
			othercol = new Collider2D[count];
			for(int i = 0; i < otherPrev.Length; i++)
			{
				othercol[i] = otherPrev[i];
			}
			othercol[othercol.Length - 1] = other;
		}
	}

	void OnDisable()
	{
		count = 0;
		for(int i = 0; i < othercol.Length; i++)
		{
			Physics2D.IgnoreCollision(box,othercol[i],false);
		}
		otherPrev = new Collider2D[1];
		othercol = new Collider2D[0];
	}
}

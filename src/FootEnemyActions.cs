/*
 * Relays each call straight to the linked FootEnemy, and Start registers this relay as the enemy's
 * fa. Camera entry and exit also move this object and the enemy between the "EnemyBoundaries" and
 * "Enemy" layers.
 */
using UnityEngine;

public class FootEnemyActions : MonoBehaviour
{
	public FootEnemy enemy;
	public Vector2 fixedVelocity;

	void Start()
	{
		enemy.fa = this;
	}

	public void FireProjectile(int b)
	{
		enemy.FireProjectile(b);
	}

	public void LaunchThrowable(int b)
	{
		enemy.LaunchThrowable(b);
	}

	public void FireFollowProjectile(int b)
	{
		enemy.FireFollowProjectile(b);
	}

	public void Damage(int damage)
	{
		enemy.Damage(damage);
	}

	public void HitCount(int i)
	{
		enemy.HitCount(i);
	}

	public void DamageTypes(int i)
	{
		enemy.DamageTypes(i);
	}

	public void PlaySound(int i)
	{
		enemy.playSoundL(i);
	}

	public void AttackPos(Vector3 v)
	{
		enemy.AttackPos(v);
	}

	public void Knockback(Vector2 v)
	{
		enemy.Knockback(v);
	}

	public void CameraEnter(bool changeLayer)
	{
		// A dead enemy ignores both camera calls. With changeLayer false, CameraEnter only marks
		// the enemy on camera and searches items, and both layers stay as they were.
		if (enemy.dead)
			return;


		enemy.onCamera = true;
		enemy.searchItems();
		if (changeLayer)
		{
			gameObject.layer = LayerMask.NameToLayer("EnemyBoundaries");
			enemy.changeLayer("EnemyBoundaries");
		}
	}

	public void CameraExit()
	{
		if (enemy.dead)
			return;
		enemy.onCamera = false;
		gameObject.layer = LayerMask.NameToLayer("Enemy");
		enemy.changeLayer("Enemy");
	}

	public void setDamageId(int i)
	{
		enemy.setDamageId(i);
	}

	public void Activate()
	{
		enemy.Activate();
	}

	public void Frighten()
	{
		enemy.Frighten();
	}

	public void ObtainItem(EnemyPickupable ep)
	{
		enemy.ObtainItem(ep);
    }
}

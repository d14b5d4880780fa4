/*
 * Relays damage, wake-up, hit-count and damage-type calls from this object to the linked
 * FlyingEnemy. On camera entry and exit it sets the enemy's onCamera flag and sets this object's
 * and the enemy's layers together; a dead enemy ignores camera changes.
 */
using UnityEngine;

public class FlyingEnemyActions : MonoBehaviour
{
    public FlyingEnemy enemy;

    public void Damage(int damage)
    {
        enemy.Damage(damage);
    }

    public void Activate() {
        enemy.Activate();
    }

    public void Frighten() {
        enemy.Frighten();
    }

    public void HitCount(int i)
    {
        enemy.HitCount(i);
    }

    public void DamageTypes(int i)
    {
        enemy.DamageTypes(i);
    }

    public void CameraEnter(bool changeLayer)
    {
        if (enemy.dead) return;

        enemy.onCamera = true;

       if(changeLayer)
        {
            this.gameObject.layer = LayerMask.NameToLayer("EnemyBoundaries");
            enemy.changeLayer("EnemyBoundaries");
        }
    }

    /// <summary>
    /// Exit always restores the Enemy layer on both objects, whatever flag was used on entry.
    /// </summary>
    public void CameraExit()
    {
        if (enemy.dead) return;

        enemy.onCamera = false;

        this.gameObject.layer = LayerMask.NameToLayer("Enemy");
        enemy.changeLayer("Enemy");
    }
    public void setDamageId(int i)
    {
        enemy.setDamageId(i);
    }

}

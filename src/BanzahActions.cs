/*
 * Relays calls made on this object to the linked Banzah, with each public method forwarding to the
 * Banzah method of the same name. Start gives the Banzah a back-reference to this object through
 * enemy.ba.
 */
using UnityEngine;

public class BanzahActions : MonoBehaviour
{
    public Banzah enemy;

    private void Start()
    {
        enemy.ba = this;
    }
    public void FireProjectile(int b)
    {
        enemy.FireProjectile(b);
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

    public void AttackPos(Vector3 v)
    {
        enemy.AttackPos(v);
    }
    public void Knockback(Vector2 v)
    {
        enemy.Knockback(v);
    }

    /// <summary>
    /// Ignored once the enemy is dead. Otherwise it marks the enemy as on camera and, when
    /// changeLayer is set, moves both this object and the enemy to the EnemyBoundaries layer.
    /// </summary>
    public void CameraEnter(bool changeLayer)
    {
        if (enemy.dead) return;

        enemy.onCamera = true;

        if (changeLayer)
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

    /// <summary>
    /// Unity calls this when this object's renderer is no longer visible to any camera; it clears
    /// the game manager's forcedAction.
    /// </summary>
    public void OnBecameInvisible()
    {
        GameManager.gManager.forcedAction = 0;
    }

    public void setDamageId(int i)
    {
        enemy.setDamageId(i);
    }

    public void Activate() {
        enemy.Activate();
    }

    public void Frighten() {
        enemy.Frighten();
    }

    public void toEngage(){
        enemy.toEngage();
    }
}

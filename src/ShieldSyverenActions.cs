/*
 * Passes each of its public calls straight to the ShieldSyveren in enemy, which must be assigned
 * before any call arrives.
 */
using UnityEngine;

public class ShieldSyverenActions : MonoBehaviour
{
    public ShieldSyveren enemy;

    /// <summary>
    /// Relays animation events and messages to the ShieldSyveren body.
    /// </summary>
    public void Die()
    {
        enemy.Die();
    }

    public void Transform()
    {
        // This call ends the enemy: it spawns the replacement and destroys the body.
        enemy.Transform();
    }

    public void SpawnObjects()
    {
        enemy.SpawnObjects();
    }

    /// <summary>
    /// This only stores the amount as pending; AttackPos has to follow in the same frame to limit
    /// it to the allowed side.
    /// </summary>
    public void Damage(int i)
    {
        enemy.Damage(i);
    }

    public void AttackPos(Vector3 v)
    {
        enemy.AttackPos(v);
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
}

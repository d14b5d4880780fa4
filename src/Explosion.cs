/*
 * Damages colliders on the enemies layers while they stay inside this trigger, sending them the
 * explosion's position, a damage type, optional knockback, the owner id and the damage amount by
 * SendMessage. After hitting a collider it makes both boxes ignore it and records it, so that
 * collider is not hit again while the explosion stays enabled. OnDisable restores those collisions
 * and clears the record, so the next enable can hit the same colliders again.
 */
using UnityEngine;
using ExtensionMethods;



public class Explosion : MonoBehaviour
{
    public BoxCollider2D inner;
    public BoxCollider2D outwards;
    public LayerMask enemies;
    public int damage;
    public Vector2 knockback;
    [HideInInspector]
    public int playerID = -1;
    int count = 0;
    /// <summary>
    /// Starts with one empty slot; the first hit copies that slot over and then overwrites it, so
    /// the array holds just the colliders hit.
    /// </summary>
    Collider2D[] othercol = new Collider2D[1];
    Collider2D[] otherPrev;
	public bool DestroyBullets = false;
    void OnTriggerStay2D(Collider2D other)
    {
        // Unity still sends trigger callbacks to a disabled component, so this check is what stops
        // damage while disabled.
        if (!this.enabled)
            return;
        if (enemies.IsInLayerMask(other.gameObject))
        {
            other.SendMessage("AttackPos", this.transform.position, SendMessageOptions.DontRequireReceiver);
            // Enemies touching the inner box get damage type -2 and no knockback; all others get
            // knockback and EXPLOSION.
            if (other.IsTouching(inner))
            {
                other.gameObject.SendMessage("DamageTypes", -2, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                other.SendMessage("Knockback", knockback, SendMessageOptions.DontRequireReceiver);
                other.SendMessage("DamageTypes", (int)Damages.EXPLOSION, SendMessageOptions.DontRequireReceiver);
            }
            if (playerID != -1)
                other.SendMessage("setDamageId", playerID, SendMessageOptions.DontRequireReceiver);
            other.SendMessage("Damage", damage, SendMessageOptions.DontRequireReceiver);
			if(DestroyBullets)
				other.SendMessage("BulletHit",SendMessageOptions.DontRequireReceiver);
            Physics2D.IgnoreCollision(inner, other, true);
            Physics2D.IgnoreCollision(outwards, other, true);
            count++;
            otherPrev = othercol;
            othercol = new Collider2D[count];
            for (int i = 0; i < otherPrev.Length; i++)
            {
                othercol[i] = otherPrev[i];
            }
            othercol[othercol.Length - 1] = other;
        }
    }
    void OnDisable()
    {
        count = 0;
        for (int i = 0; i < othercol.Length; i++)
        {
            Physics2D.IgnoreCollision(inner, othercol[i], false);
            Physics2D.IgnoreCollision(outwards, othercol[i], false);
        }
        otherPrev = new Collider2D[1];
        othercol = new Collider2D[1];
    }
    public void setPlayerId(int pId)
    {
        playerID = pId;
    }
}

/*
 * Relays the animation's calls to its Kohtni.
 */
using UnityEngine;

public class KohtniActions : MonoBehaviour
{
    public Kohtni enemy;

	void toChoose()
    {
        // Ends an attack animation by putting the enemy back into the waiting state.
        enemy.startWait();
    }

    void fireBullet()
    {
        enemy.FireProjectile();
    }
}

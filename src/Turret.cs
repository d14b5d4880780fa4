/*
 * Turret that fires its animator trigger when activate is called while it is inside the camera's
 * screen rectangle. shoot fires projectile j from each non-null shooter that is in camera, along
 * that shooter's Z angle.
 */
using UnityEngine;

public class Turret : MonoBehaviour
{
    private Animator anim;

    public GameObject[] shooters;
    public float velocity;
    public string trigger;
    public bool flipped;


    void OnDrawGizmosSelected()
    {
        for(int i=0;i<shooters.Length;i++)
        {
            if (shooters[i] == null)
                continue;
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(shooters[i].transform.position, 0.05f);
            // The ray shows each shooter's aim: its local rotation applied to the right vector,
            // drawn from its world position.
            Gizmos.DrawRay(shooters[i].transform.position, shooters[i].transform.localRotation * Vector3.right);
        }
    }

    public void activate()
    {
        if (!GameManager.gManager.camara.screenRect.Contains(transform.position))
            return;
        // The Animator is fetched on first activation and cached for later calls.
        if(anim == null)
            anim = GetComponent<Animator>();
        anim.SetTrigger(trigger);
    }

    private void shoot(int j)
    {
        for (int i = 0; i < shooters.Length; i++)
        {
            if (shooters[i] == null)
                continue;
            if (!EnemFunc.inCamera(shooters[i].transform.position))
                continue;
            // flipped negates the angle, so a shooter at 30° fires at -30°.
            EnemFunc.FireProjectile(j, shooters[i].transform.position, false, velocity, shooters[i].transform.eulerAngles.z* (flipped ? -1:1));
        }
        
    }



}

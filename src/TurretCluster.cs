/*
 * Times a group of turrets in one of three modes: all at once every waitTime, one after another in
 * a cycle, or each on its own random interval. Start sizes the timer arrays for the chosen mode
 * and Update advances them, so type must stay the same after Start. setMult raises turret
 * projectile speed and animator speed by an integer level.
 */
using UnityEngine;

public class TurretCluster : MonoBehaviour
{
    public Turret[] turrets;
    public Type type;
    public float waitTime;
    private float[] totalWait;
    private float[] delta;
    private Animator anim;

    private void Start()
    {
        anim = GetComponent<Animator>();
        switch (type)
        {
            // AllTogether uses totalWait[0] as its only elapsed-time counter and leaves delta
            // unallocated.
            case Type.AllTogether:
                totalWait = new float[1];
                break;
            case Type.Random:
                totalWait = new float[turrets.Length];
                delta = new float[turrets.Length];
                for(int i=0;i<turrets.Length;i++)
                {
                    // Each turret's interval falls between waitTime and twice waitTime, so
                    // waitTime 2 gives 2 to 4 seconds. The interval is rolled once and kept for
                    // the cluster's life.
                    totalWait[i] = waitTime + Random.Range(0, waitTime);
                }
                break;
            case Type.Sync:
                totalWait = new float[1];
                delta = new float[1];
                break;
        }
    }

    private void Update()
    {
        switch (type)
        {
            case Type.AllTogether:
                totalWait[0] += Time.deltaTime;
                if(totalWait[0] >= waitTime)
                {
                    foreach (Turret t in turrets)
                        t.activate();
                    totalWait[0] = 0;
                }
                break;

            case Type.Random:
                for(int i=0;i<turrets.Length;i++)
                {
                    delta[i] += Time.deltaTime;
                    if(delta[i] >= totalWait[i])
                    {
                        turrets[i].activate();
                        delta[i] = 0;
                    }
                }
                break;
            // Sync keeps the next turret's index in delta[0] as a float and wraps it with modulo.
            // With three turrets it activates turret 0, 1, 2, 0 and so on, one per waitTime.
            case Type.Sync:
                totalWait[0] += Time.deltaTime;
                if (totalWait[0] >= waitTime)
                {
                    turrets[(int)delta[0]].activate();
                    totalWait[0] = 0;
                    delta[0] = (delta[0] + 1) % turrets.Length;
                }
                break;

        }
    }

    public void setMult(int i)
    {
        // Each level adds 4.2% to velocity (0.035 × 1.2) and 4.55% to animator speed, so level 10
        // multiplies velocity by 1.42. The increase applies to the current values, so repeated
        // calls stack.
        float mult = 0.035f * i;
        foreach (Turret t in turrets)
        {
            t.velocity += t.velocity * 1.2f * mult;
            Animator animat = t.gameObject.GetComponent<Animator>();
            if (animat != null)
                animat.speed += animat.speed * 1.3f * mult;
        }
    }

    public enum Type
    {
        AllTogether, Sync, Random
    }
}

/*
 * Credit pickup that pays its value to a BasicPlayer whose collider enters its trigger. It
 * optionally plays an effect at the player's position and then destroys its parent object.
 */
using UnityEngine;

public class Credits : MonoBehaviour
{
    public GameObject parent;
    public Rigidbody2D rigid;
    public int value;
    public int effectId = -1;

    void OnTriggerEnter2D(Collider2D col)
    {
        BasicPlayer player = col.GetComponent<BasicPlayer>();

        // A pickup already taken this step pays nothing more.
        if (player == null || !enabled)
            return;

        player.addCredits(value);
        if (effectId > -1)
            EffectManager.eManager.ActivateEffect(effectId, player.transform.position);

        enabled = false;
        Destroy(parent);
    }

    /// <summary>
    /// ang is in degrees around Z. With ang 90 and vel 5 the velocity is (0, 5), straight up.
    /// </summary>
    public void move(float ang, float vel)
    {
        rigid.velocity = Quaternion.Euler(0, 0, ang) * new Vector2(vel, 0);
    }
}

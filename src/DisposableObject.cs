/*
 * Thrown debris that flies off at directionVel and spins in fixed steps until it touches the
 * Ground layer. It then recolors and fades, and destroys itself once dissapearTime has passed.
 * Before landing, cont measures the time since the last spin step. After landing, cont is reset
 * and measures the time since impact, which drives the fade toward the set saturation, value and
 * zero alpha.
 */
using UnityEngine;

public class DisposableObject : MonoBehaviour 
{
	public BoxCollider2D box;
	public Rigidbody2D rigid;
    public SpriteRenderer spriteRenderer;

	public float dissapearTime;
	private float rotationTime;
    public float hue;
    public float saturation;
    public float value;
    public float rotationVel;
    public int rotationFrames;
    public Vector2 directionVel;

    
    private float cont = 0;
    private bool hitGround = false;

    private float normalizedTime;
    private float currentVal;
    private float currentSat;

    void Start()
    {
        rigid.velocity = directionVel;

        // rotationFrames is spin steps per second: 12 gives one step every 1/12 s. A value of zero
        // gives an infinite interval, so the debris never spins.
        rotationTime = 1f / rotationFrames;

    }

    void Update()
    {
        cont += Time.deltaTime;

        if (!hitGround)
        {
            if (cont >= rotationTime)
            {
                cont = 0;
                transform.Rotate(new Vector3(0, 0, rotationVel));
            }
        }
        else
        {
            normalizedTime = cont / dissapearTime;
            // Each frame lerps from the material's current value, so the effect compounds. Halfway
            // through, normalizedTime is 0.5 and that frame closes 5% of the remaining gap.
            currentVal = Mathf.Lerp(spriteRenderer.material.GetFloat("_Val"), value, normalizedTime / 10);
            // MoveTowards moves by an absolute step of normalizedTime / 5, and that step grows as
            // time since landing passes.
            currentSat = Mathf.MoveTowards(spriteRenderer.material.GetFloat("_Sat"), saturation, normalizedTime / 5);
            spriteRenderer.color = Color.Lerp(spriteRenderer.color, new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0), normalizedTime / 8);
            spriteRenderer.material.SetFloat("_Sat", currentSat);
            spriteRenderer.material.SetFloat("_Val", currentVal);
            if (cont >= dissapearTime)
                Destroy(this.gameObject);
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if(coll.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            hitGround = true;
            // Restarting cont here makes dissapearTime count from the moment of landing. Clearing
            // every Rigidbody2D constraint below lets physics move the debris freely after impact.
            cont = 0;
            spriteRenderer.material.SetFloat("_HueShift", hue);
            rigid.constraints = RigidbodyConstraints2D.None;
        }
    }
   
}

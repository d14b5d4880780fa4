/*
 * Flashes a sprite's shader to a set hue shift, saturation and value when Damage is called, then
 * restores the material's starting values after timeDiference seconds. Start reads those starting
 * values from the _HueShift, _Sat and _Val properties, so the shader must expose them. Update only
 * counts time while a flash is active. The visibility callbacks switch the component off while it
 * is off-screen.
 */
using UnityEngine;

public class Colorizer : MonoBehaviour
{

    public SpriteRenderer spriteRenderer;
    private bool colorize = false;
    private float timer = 0;
    private float initialHue;
    private float initialSaturation;
    private float initialValue;

    public float _hueShift = 78;
    public float _saturation = 3f;
    public float _value = 1.2f;
    private float timeDiference = 0.1f;
    // Use this for initialization
    void Start()
    {
        initialHue = spriteRenderer.material.GetFloat("_HueShift");
        initialSaturation = spriteRenderer.material.GetFloat("_Sat");
        initialValue = spriteRenderer.material.GetFloat("_Val");
    }

    // Update is called once per frame
    void Update()
    {
        if (colorize)
        {
            timer += Time.deltaTime;
            if (timer >= timeDiference)
            {
                timer = 0;
                spriteRenderer.material.SetFloat("_HueShift", initialHue);
                spriteRenderer.material.SetFloat("_Sat", initialSaturation);
                spriteRenderer.material.SetFloat("_Val", initialValue);
                colorize = false;
            }
        }
    }

    /// <summary>
    /// Resetting timer restarts the 0.1 s window, so repeated hits keep the flash on until 0.1 s
    /// after the last one.
    /// </summary>
    protected virtual void Damage(int damage)
    {
        colorize = true;
        timer = 0;
        spriteRenderer.material.SetFloat("_HueShift", _hueShift);
        spriteRenderer.material.SetFloat("_Sat", _saturation);
        spriteRenderer.material.SetFloat("_Val", _value);
    }

    /// <summary>
    /// Disabling stops Update, so a flash that is active when the sprite leaves view stays applied
    /// until the component is enabled again and the timer finishes.
    /// </summary>
    void OnBecameInvisible()
    {
        enabled = false;
    }

    void OnBecameVisible()
    {
        enabled = true;
    }
}

/*
 * Reusable visual effect. restartEffect shakes the ProCamera2D camera when shakes is set, and
 * playSound plays an optional clip once. EndEffect hides the object, clears activated, resets its
 * rotation and reparents it under parent, so parent must be assigned before EndEffect runs.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class Effect : MonoBehaviour
{
    public Animator anim;
    [Header("Sound")]
    public AudioClip clip;

    [Header("Shake")]
    public bool shakes;
    public Vector2 shakeAmplitude;
    public float shakeDuration;
    public int shakeFrequency;

    [HideInInspector]
    public Transform parent;
    [HideInInspector]
    public bool activated = false;

    private ProCamera2DShake shake;

    void Awake()
    {
        shake = GameManager.gManager.camara.GetComponent<ProCamera2DShake>();

    }

    public void restartEffect()
    {
        shake = GameManager.gManager.camara.GetComponent<ProCamera2DShake>();
        if (shakes)
        {
            // Stopping first cancels any shake already running, so the new strength, duration and
            // vibrato start fresh.
            shake.StopShaking();
            shake.Strength = shakeAmplitude;
            shake.Duration = shakeDuration;
            shake.Vibrato = shakeFrequency;
            shake.Shake();
        }
    }

    public void EndEffect()
    {
        this.gameObject.SetActive(false);
        activated = false;
        transform.SetParent(parent);
        transform.localRotation = Quaternion.Euler(0, 0, 0);
    }

    public virtual void playSound()
    {
        if (clip != null)
            AudioManager.aManager.playSoundOnce(clip);

    }
}

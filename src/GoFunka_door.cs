/*
 * Door that waits a random delay, counted only while it is visible, and then opens. It spawns a
 * scene group of enemies behind a front shadow, fades the shadow out, closes and can repeat.
 * actualState runs 0 waiting, 1 opening, 2 fading and 3 closing. spawnEnemy moves 1 to 2 and
 * cerrar moves 3 back to 0; neither is called within this class.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoFunka_door : MonoBehaviour
{
    public SpriteRenderer sombraFrontal;

    public SceneObject sceneObject;

    public float esperaSpawn;
    public float esperaSpawnExtra;

    public float transSombra;

    private List<GameObject> enemigos;

    private float deltaTime;
    private float esperaTotal;
    private Animator anim;

    private int actualState;
    private bool activated;

    void Start()
    {
        anim = GetComponent<Animator>();
        esperaTotal = esperaSpawn + Random.Range(0, esperaSpawnExtra);
    }

    void Update()
    {
        if (GameManager.gManager.paused)
            return;
        if (actualState == 0 && activated)
        {
            deltaTime += Time.deltaTime;
            if (deltaTime >= esperaTotal)
            {
                anim.SetTrigger("Open");
                deltaTime = 0;
                actualState = 1;
            }//if
        }
        else if (actualState == 2)
        {
            deltaTime += Time.deltaTime;
            // Alpha falls in a straight line: with transSombra 2, it is 0.75 after 0.5 s, and the
            // clamp keeps it within 0..1.
            sombraFrontal.color = new Color(sombraFrontal.color.r
                , sombraFrontal.color.g, sombraFrontal.color.b
                , Mathf.Clamp(1 - (deltaTime / transSombra), 0, 1));
            if (deltaTime >= transSombra)
            {
                anim.SetTrigger("Close");
                deltaTime = 0;
                actualState = 3;
                // Each enemy spawned with toOrder -11 and CanDetectEnemy false now gets toOrder 0
                // and is reported to sceneObject with its list index. After that the shadow is
                // made fully opaque again for the next cycle.
                for(int i = 0; i < enemigos.Count; i++)
                {
                    GameObject h = enemigos[i];
                    h.SendMessage("toOrder", 0, SendMessageOptions.DontRequireReceiver);
                    sceneObject.sendMessageDetectEnemy(i, h);
                }
                sombraFrontal.color = new Color(sombraFrontal.color.r
                , sombraFrontal.color.g, sombraFrontal.color.b, 1);
            }
        }
    }//Update

    void spawnEnemy() {
        enemigos = sceneObject.spawnEnemies();
        foreach(GameObject h in enemigos) {

            h.SendMessage("toOrder", -11, SendMessageOptions.DontRequireReceiver);
            h.SendMessage("CanDetectEnemy", false, SendMessageOptions.DontRequireReceiver);

        }//foreach

        actualState = 2;
    }//spawnEnemy

    void cerrar()
    {
        actualState = 0;
        enemigos = null;
    }//cerrar

    void OnBecameInvisible()
    {
        activated = false;
    }//OnBecameInvisible

    void OnBecameVisible()
    {
        activated = true;
    }//OnBecameVisible
}

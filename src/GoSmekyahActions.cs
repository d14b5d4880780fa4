/*
 * Forwards calls to the linked GoSmekyah. DestroyItself removes the GoSmekyah's own GameObject,
 * which need not be this relay's object.
 */
using UnityEngine;

public class GoSmekyahActions : MonoBehaviour {
    public GoSmekyah goSmekyah;

    void toIdle()
    {
        goSmekyah.toIdle();
    }//toIdle

    void toMove()
    {
        goSmekyah.toMove();
    }//toMove

    void Flip()
    {
        goSmekyah.Flip();
    }//Flip

    void DestroyItself()
    {
        Destroy(goSmekyah.gameObject);
    }//DestroyItself

    void instantiateSyveren()
    {
        goSmekyah.instantiateSyveren();
    }//instantiateSyveren

    void Shoot()
    {
        goSmekyah.Shoot();
    }//Shoot

    void ExplosionSound(int i)
    {
        goSmekyah.expSound(i);
    }

    public void setDamageId(int i)
    {
        goSmekyah.setDamageId(i);
    }//setDamageId
}

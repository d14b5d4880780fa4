/*
 * Exposes the linked CapSyveren's StartStrafe through toStrafe on this object.
 */
using UnityEngine;

public class CapSyverenActions : MonoBehaviour
{
    public CapSyveren enemy;
    public void toStrafe()
    {
        enemy.StartStrafe();
    }
}

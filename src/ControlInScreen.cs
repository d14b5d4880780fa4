/*
 * Empty component: its Start and Update do nothing, so attaching it has no effect.
 */
using UnityEngine;

public class ControlInScreen : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}

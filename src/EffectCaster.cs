using UnityEngine;

/// <summary>
/// Script que Instancia efectos
/// </summary>
public class EffectCaster : MonoBehaviour
{
    public Transform spawner;
    /// <summary>
    /// id indexes the effect manager's effects; the effect spawns at spawner's position.
    /// </summary>
    public void CastEffect(int id)
    {
        EffectManager.eManager.ActivateEffect(id, spawner.position);
    }

}

using UnityEngine;

/// <summary>
/// The effect objects on a car body: speed lines and the drift tyre effect of each surface.
/// CarFXHandler switches them on and off while driving.
/// </summary>
public class CarBodyEffects : MonoBehaviour
{
    public GameObject EffectSpeedLines;
    public GameObject AsphaltTiresEffect;
    public GameObject GravelTiresEffect;
    public GameObject GraveyardTiresEffect;
    public GameObject SnowTiresEffect;

    /// <summary>
    /// Readies the effects for a race: every effect starts off.
    /// </summary>
    public void EnableEffects()
    {
        EffectSpeedLines.SetActive(false);
        AsphaltTiresEffect.SetActive(false);
        GravelTiresEffect.SetActive(false);
        GraveyardTiresEffect.SetActive(false);
        if (SnowTiresEffect != null)
            SnowTiresEffect.SetActive(false);
    }
}

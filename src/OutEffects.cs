using UnityEngine;

/// <summary>
/// Track-side hit effects, subscribed to the player's CarManager hit events by TrackManager, and
/// the smoke of a fast start.
/// </summary>
public class OutEffects : MonoBehaviour
{
    public GameObject WallHitEffect;
    public GameObject HayEffect;
    public GameObject CoffinHitEffect;
    public GameObject SpeedSmokeEffect;
    public float EffectLifeTime = 2f;
    public float MinForce = 1f;

    public void PlayWallHitEffect(float force, Vector3 position)
    {
        Play(WallHitEffect, force, position);
    }

    public void PlayHayEffect(float force, Vector3 position)
    {
        Play(HayEffect, force, position);
    }

    public void PlayCoffinHitEffect(float force, Vector3 position)
    {
        Play(CoffinHitEffect, force, position);
    }

    /// <summary>
    /// Smoke behind the player's car at a race start.
    /// </summary>
    public void CreateCarSpeedSmokeEffect()
    {
        GameObject effect = Instantiate(SpeedSmokeEffect, PlayerControl.instance.transform.position, Quaternion.identity);
        Destroy(effect, EffectLifeTime);
    }

    private void Play(GameObject prefab, float force, Vector3 position)
    {
        if (force < MinForce)
            return;
        GameObject effect = Instantiate(prefab, position, Quaternion.identity);
        Destroy(effect, EffectLifeTime);
    }
}

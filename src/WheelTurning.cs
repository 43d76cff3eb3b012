using System.Linq;
using RaceCentral;
using UnityEngine;
using static RaceCentral.Enums;

/// <summary>
/// Steers the front wheels of a car body (children named FL and FR) and spins all four wheels
/// (FL, FR, RL, RR) while the tyres spin.
/// </summary>
public class WheelTurning : MonoBehaviour
{
    public float TurnAngle = 30f;
    public float SpinSpeed = 720f;

    Transform[] frontWheels;
    Transform[] wheels;
    Quaternion[] defaultRotations;
    bool spinning;

    void Awake()
    {
        wheels = new[] { Enums.FL, Enums.FR, Enums.RL, Enums.RR }.Select(x => transform.Find(x)).Where(x => x != null).ToArray();
        frontWheels = wheels.Where(x => x.name == Enums.FL || x.name == Enums.FR).ToArray();
        defaultRotations = wheels.Select(x => x.localRotation).ToArray();
    }

    public void TurnFrontWheels(TurningAction action)
    {
        float angle = action == TurningAction.Left ? TurnAngle : action == TurningAction.Right ? -TurnAngle : 0f;
        for (int i = 0; i < frontWheels.Length; i++)
        {
            frontWheels[i].localRotation = defaultRotations[i] * Quaternion.Euler(0f, angle, 0f);
        }
    }

    public void SetFrontWheelsDefault()
    {
        TurnFrontWheels(TurningAction.No);
    }

    public void StartWheelRotate(bool spin)
    {
        spinning = spin;
    }

    void Update()
    {
        if (!spinning)
            return;

        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].Rotate(SpinSpeed * Time.deltaTime, 0f, 0f);
        }
    }
}

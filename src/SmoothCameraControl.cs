/*
 * Moves this object toward the target on each physics step using only x and y distance. The
 * target's z is copied in before the direction is taken. The step is distance × 5 ×
 * fixedDeltaTime, so 10 units at 0.02 s moves 1 unit. The position then lerps 95% toward that
 * point plus offset.
 */
using UnityEngine;

public class SmoothCameraControl: MonoBehaviour
{
    public float interpVelocity;
    public float minDistance;
    public float followDistance;
    public GameObject target;
    public Vector3 offset;
    Vector3 targetPos;
    public bool isMapCam;
    private Vector3 camOffset;
    private Vector3 lookDir;
    public CameraStates state;
    public enum CameraStates {Tracking, Main};

    void Start()
    {
    }

    void FixedUpdate()
    {
        if (target)
        {
            Vector3 posNoZ = transform.position;
            posNoZ.z = target.transform.position.z;

            Vector3 targetDirection = (target.transform.position - posNoZ);

            interpVelocity = targetDirection.magnitude * 5f;

            targetPos = transform.position + (targetDirection.normalized * interpVelocity * Time.fixedDeltaTime);
            transform.position = Vector3.Lerp(transform.position, targetPos + offset, 0.95f);
        }
    }
}

using UnityEngine;
using DG.Tweening;

/// <summary>
/// Turns the camera to face Target every frame after movement has run, so it follows the position
/// the target ends up at.
/// </summary>
public class TrackingCameraControl : MonoBehaviour 
{
    private Camera myCamera;

    public GameObject Target;

    private Transform myTransform;

    // Use this for initialization
    void Start ()
    {
        myTransform = transform;

        myCamera = GetComponent<Camera> ();

        myTransform.DORestart();
    }

    void OnDisable()
    {
        // Tweens on this transform are finished and then killed, so none of them keep moving it
        // while the object is off.
        myTransform.DOComplete ();

        myTransform.DOKill ();
    }

    // Update is called once per frame
    void LateUpdate ()
    {
        if(myCamera.enabled)
        {
            // rotate to look at the target
            Vector3 lookDirection = Target.transform.position - this.transform.position;
            // Using negative world forward as up keeps the view upright for a scene laid out in
            // the x-y plane.
            Quaternion rot = Quaternion.LookRotation(lookDirection, -Vector3.forward);
            this.transform.rotation = rot;
        }
    }
}

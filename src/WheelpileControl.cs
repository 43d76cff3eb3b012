/*
 * Animates the pile's visual child through three phases run in FixedUpdate: airborne, dropping,
 * then rolling. A collision after the race starts launches it, and Invoke ends the air phase after
 * the computed time. Dropping lasts until the Rigidbody2D on this object slows down, and rolling
 * lasts 25 steps.
 */
using UnityEngine;

public class WheelpileControl : MonoBehaviour
{
    private bool  isOnAir       = false;    
    private bool  IsDrop        = false;    

    private bool  isRollingGround = false;

    private float airTimer      = 0f;
    private float airStartTime  = 0f;  

    private Transform WheelPileTrans;
    private Rigidbody2D WheelpileRigidbody;

    private Vector3 RotateDirection = new Vector3(0f, 0f, 0f);

    private float DefaultZ;
    private float jumpTime = 0f;
    private const int ZERO = 0;
    private int targetCounter = 0;


    void Start ()
    {
        WheelPileTrans = transform.GetChild(0) ;
        WheelpileRigidbody = gameObject.GetComponent<Rigidbody2D>();
        // DefaultZ is 0.8 above the child's starting local z, and stopJump puts the child there
        // when it lands.
        DefaultZ = WheelPileTrans.localPosition.z + 0.8f;
    }

    void FixedUpdate ()
    {
        if(isOnAir)
        {         
            airTimer = Time.time - airStartTime;
            // Z decreases while airTimer is below jumpTime/2 and increases after it, with no shift
            // at the midpoint, so the motion is symmetric about half the jump.
            WheelPileTrans.position = new Vector3(WheelPileTrans.position.x, WheelPileTrans.position.y, WheelPileTrans.position.z - (jumpTime/2f - airTimer) * 0.6f);
            WheelPileTrans.Rotate(RotateDirection);
        }
        else if(IsDrop)
        {
            WheelPileTrans.Rotate(2f, ZERO, ZERO);
            // Dropping ends only when both velocity components lie within -3 to 3; the rolling
            // phase then starts from a counter reset to zero.
            if(WheelpileRigidbody.velocity.x >= -3f && WheelpileRigidbody.velocity.y >= -3f)
            {
                if(WheelpileRigidbody.velocity.x <= 3f && WheelpileRigidbody.velocity.y <= 3f)
                {
                    targetCounter = ZERO;
                    isRollingGround = true;
                    IsDrop = false;
                }
            }
        }
        else if(isRollingGround)
        {
            targetCounter ++;
            WheelPileTrans.localRotation = new Quaternion(WheelPileTrans.localRotation.x - 0.01f, WheelPileTrans.localRotation.y + 0.01f, WheelPileTrans.localRotation.z - 0.01f, WheelPileTrans.localRotation.w + 0.01f);
            if(targetCounter >= 25)
            {
                isRollingGround = false;
            }
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
	{
        if(!isOnAir && GameManager.IsRaceStart)
        {
            // The colliding object must have a Rigidbody2D, because its speed sets the jump
            // length.
            float coll_force = coll.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude;
            StartJump(coll_force);
        }
	} 

    void StartJump(float paramForce)
    {
        airStartTime = Time.time;
        isOnAir = true;        
        RotateDirection = new Vector3 (Random.Range (-8f, 8f), Random.Range (-8f, 8f), ZERO);
        jumpTime = calculateJumpTime(paramForce );        
        Invoke("stopJump", jumpTime);
    }
    float calculateJumpTime(float paramForce)
    {
        // The jump time is force / 1.32, so a hit at speed 6.6 keeps the pile airborne for 5
        // seconds.
        float TempJumpTime = paramForce /2.2f / 0.6f;
        return TempJumpTime;
    }
    void stopJump()
    {        
        WheelPileTrans.localPosition = new Vector3(WheelPileTrans.localPosition.x, WheelPileTrans.localPosition.y, DefaultZ );
        IsDrop = true;
        isOnAir = false;
    } 
}

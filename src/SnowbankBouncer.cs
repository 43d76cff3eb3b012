/*
 * Each physics step while a collider stays inside the trigger, pushes its rigidbody with
 * bounceForce toward bouncePoint for outer snow banks or away from it otherwise.
 */
using UnityEngine;

public class SnowbankBouncer : MonoBehaviour
{

	public GameObject bouncePoint;
	public float bounceForce = 5f;
	public bool outerSnowbank = true;
	Vector2 dir;

	public void OnTriggerStay2D(Collider2D coll)
	{
		if (outerSnowbank)
			dir = (bouncePoint.transform.position - coll.transform.position).normalized;
		else 
			dir = (coll.transform.position - bouncePoint.transform.position).normalized;
		
		// The direction is normalized, so the push strength does not depend on distance.
		coll.attachedRigidbody.AddForce(dir * bounceForce, ForceMode2D.Force);
	}
}

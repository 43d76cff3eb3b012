/*
 * When an object whose root is named "Car1" enters this 2D trigger, the wall collider object is
 * switched on or off according to EnableWallsWhenTrigged. The effects play only when that active
 * state actually changes.
 */
using UnityEngine;

public class CrossroadWallTrigger : MonoBehaviour {
    
    public GameObject rampWallCollidersGO;
    public bool EnableWallsWhenTrigged;

    public ParticleSystem[] Effects;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.root.name.CompareTo("Car1") == 0)
        {
            if (EnableWallsWhenTrigged)
            {
                if (!rampWallCollidersGO.activeSelf)
                {
                    rampWallCollidersGO.SetActive(true);
                    PlayEffects();
                }
                    
            }
            else
            {
                if (rampWallCollidersGO.activeSelf)
                {
                    rampWallCollidersGO.SetActive(false);
                    PlayEffects();
                }
            }
                
        }
        else
        {
            // Any other root object only logs its name and leaves the walls unchanged.
            Debug.Log("öllö " + collision.transform.root.name);
        }
    }

    void PlayEffects()
    {
        // Plays every listed particle system; an empty array plays nothing.
        for (int i = 0; i < Effects.Length; i++)
        {
            Effects[i].Play();
        }
    }   
}

/*
 * Tracks whether this object's 2D trigger overlaps a collider tagged with the fourth road tag.
 */
using UnityEngine;
using RaceCentral;

public class AiSideTracker : MonoBehaviour {

    public bool CloseSand;

    /// <summary>
    /// Each stay callback overwrites the flag, so with several overlaps the last one reported wins.
    /// </summary>
    void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.tag.Equals(Enums.RoadTags[3]))
        {
            if (!CloseSand)
            {
                CloseSand = true;
            }
        }
        else
        {
            if (CloseSand)
            {
                CloseSand = false;
            }
        }       
    }

    public bool IsCloseSand()
    {
        return CloseSand;
    }

}

/*
 * An empty MonoBehaviour with no members; attaching it adds no behaviour.
 */
using RaceCentral;
using RaceCentral.Azure;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

public class NewsfeedManager : MonoBehaviour {


}

using UnityEngine;

/// <summary>
/// Marks the objects of the tutorial race in the game scene for TutorialManager.
/// </summary>
public class TutorialRaceHandler : MonoBehaviour
{
}

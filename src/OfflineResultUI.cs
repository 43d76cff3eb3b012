using UnityEngine;

/// <summary>
/// The result panel of an offline (tutorial) race; its texts are in the scene.
/// </summary>
public class OfflineResultUI : MonoBehaviour
{
}

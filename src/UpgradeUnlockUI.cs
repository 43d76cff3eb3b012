/*
 * Only exposes an array of star Image references for other code to use; it has no behaviour of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeUnlockUI : MonoBehaviour
{
    public Image[] Stars;
}

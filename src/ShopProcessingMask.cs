using UnityEngine;

/// <summary>
/// The mask over the shop while a purchase is processed; a failed purchase shows its notice on
/// the mask until the player closes it.
/// </summary>
public class ShopProcessingMask : MonoBehaviour
{
    public GameObject ProcessingIcon;
    public GameObject FailedNotice;

    private void OnEnable()
    {
        ProcessingIcon.SetActive(true);
        FailedNotice.SetActive(false);
    }

    public void ProcessingFinished(bool success)
    {
        ProcessingIcon.SetActive(false);
        FailedNotice.SetActive(!success);
    }

    public void OnCloseButtonClicked()
    {
        gameObject.SetActive(false);
    }
}

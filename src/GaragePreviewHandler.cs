/*
 * Replaces the model shown under PreviewParent with a fresh copy of the given car body, placed at
 * the parent's origin, and applies the skin through its CarSkin component.
 */
using UnityEngine;

/// <summary>
/// Shows the selected car's body, in its skin, on the garage stage.
/// </summary>
public class GaragePreviewHandler : MonoBehaviour
{
    private static GaragePreviewHandler _instance;
    public static GaragePreviewHandler instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GaragePreviewHandler>();
            }
            return _instance;
        }
    }

    public Transform PreviewParent;

    public void RefreshPreview(GameObject carBody, int skin)
    {
        // Destroy takes effect only at the end of the frame, so childCount holds steady and
        // indexing by i reaches every old child.
        for (int i = 0; i < PreviewParent.childCount; i++)
            Destroy(PreviewParent.GetChild(i).gameObject);

        GameObject model = Instantiate(carBody, PreviewParent);
        model.transform.localPosition = Vector3.zero;
        model.GetComponent<CarSkin>().ChangeSkin(skin);
    }
}

/*
 * Builds a horizontal row of car preview images from the player's purchased cars, in a fixed
 * display order. It then gives their RectTransforms to the scroll snap and selection components.
 * CreateCarPreview first clears the old previews. It places each clone Distances units apart and
 * names it after its car code. It records the x position of the currently selected car so the
 * scroll bar can start on that car. The singleton getter finds the scene instance on first use.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarPreviewHandler : MonoBehaviour
{
    static CarPreviewHandler _instance;
    public static CarPreviewHandler instance
    {
        get
        {
            // If no instance exists in the scene, the getter returns null and searches again on
            // the next access.
            if (_instance == null)
            {
                _instance = FindObjectOfType<CarPreviewHandler>();
            }
            return _instance;
        }
    }

    public CarSelectControl selectControl;
    public GameObject CarPreview;
    public GameObject CarPanel;
    public float Distances = 200f;

    public void CreateCarPreview()
    {
        DestroyCarPreview();

        var SortedCars = SortCarlist(PlayerProgression.PurchasedCars);
        var RectTranByIndex = new RectTransform[SortedCars.Count];

        float playerCurrentPos = 0f;

        for (int i = 0; i < SortedCars.Count; i++)
        {
            var GO = Instantiate(CarPreview);
            GO.transform.SetParent(CarPanel.transform);
            GO.transform.localScale = new Vector3(1, 1, 1);
            // The x position is i times Distances. For example, the third car (i = 2) with a
            // spacing of 200 lands at x = 400. The y and z values are taken from the prefab.
            GO.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((i * Distances), CarPreview.transform.position.y, CarPreview.transform.position.z);
            GO.name = SortedCars[i].Code;

            // If no car matches the selected code, playerCurrentPos stays 0 and the bar starts at
            // the first car.
            if (GO.name.Equals(GameManager.selectedCar.Code))
            {
                playerCurrentPos = GO.GetComponent<RectTransform>().anchoredPosition.x;
            }

            RectTranByIndex[i] = GO.GetComponent<RectTransform>();
            if (SortedCars[i].Code != null)
            {
                GO.GetComponent<UnityEngine.UI.Image>().sprite = CarSelectHandler.instance.GetCarValuesWithCarcode(SortedCars[i].Code).PreviewImage;              
            }

            TuningManager.instance.SetUpgradeSprites();

        }
        // The offset is negated so that the panel shifts left by the selected car's x position.
        gameObject.GetComponentInParent<ScrollRectSnap>().SetBarXposition(-playerCurrentPos);
        gameObject.GetComponentInParent<ScrollRectSnap>().SetObjectsTransforms(RectTranByIndex);
        selectControl.SetSelectableObjects(RectTranByIndex);
    }

    public void DestroyCarPreview()
    {
        if (CarPanel.transform.childCount > 0)
        {
            for (int i = 0; i < CarPanel.transform.childCount; i++)
            {
                // Destroy is deferred until the end of the frame, so childCount does not shrink
                // during this loop and each child is visited.
                Destroy(CarPanel.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Cars are ordered by Constants.CARORDER. A car whose code is not in that list is dropped. A
    /// code listed twice, in either list, produces duplicate entries.
    /// </summary>
    private List<CarData> SortCarlist(List<CarData> paramCars)
    {
        List<CarData> sortedCars = new List<CarData>();

        for (int i = 0; i < Constants.CARORDER.Length; i++)
        {
            for (int j = 0; j < paramCars.Count; j++)
            {
                if (Constants.CARORDER[i].Equals(paramCars[j].Code))
                {
                    sortedCars.Add(paramCars[j]);
                }
            }
        }

        return sortedCars;
    }

}

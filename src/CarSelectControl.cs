/*
 * Keeps the array of selectable car transforms and scales each one to 0.7. In the garage window it
 * also stores the rotation of each object's first child. SetSelectableObjects replaces the array
 * and runs the Start logic again, so freshly built previews get the same setup.
 */
using RaceCentral;
using UnityEngine;
using UnityEngine.UI;

public class CarSelectControl : MonoBehaviour
{
    public RectTransform[] SelectableObjects;             // The index of each car is determined here
    private Quaternion[] objectsDefaultRotations;           // Respective rotations of cars
    private const float DEFAULT_SCALE = 0.7f;
    private const float SELECT_SCALE = 1f;
    private GameObject selectedCar = null;


    private void Start()
    {
        // The rotation array is rebuilt on each call so its length matches the current objects.
        // Outside the garage its entries stay at their default values.
        objectsDefaultRotations = new Quaternion[SelectableObjects.Length];

        for (int x = 0; x < SelectableObjects.Length; x++)                                                       // Scale down all indexes
        {
            SelectableObjects[x].transform.localScale = new Vector3(DEFAULT_SCALE, DEFAULT_SCALE, DEFAULT_SCALE);

            if (GameManager.CurrentWindow == Enums.Window.GarageMenu)
            {
                // In the garage menu each selectable object must have at least one child.
                objectsDefaultRotations[x] = SelectableObjects[x].transform.GetChild(0).transform.rotation;        // Get rotations of cars for manipulation later
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
    }

    public void SetSelectableObjects(RectTransform[] paramObjects)
    {
        SelectableObjects = paramObjects;
        Start();
    }
}

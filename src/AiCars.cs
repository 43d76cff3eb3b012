/*
 * Keeps a lazily found singleton that holds the AI car count and difficulty, and spawns AI car and
 * control prefabs from Resources. Each spawn method loops numAiCars times (2 by default), so
 * setNumOfAIs must run before them.
 */
using UnityEngine;

public class AiCars : MonoBehaviour
{
    private static AiCars _instance;

    /// <summary>
    /// Searches the scene only while the cached reference compares null, so after that instance is
    /// destroyed the next access searches again.
    /// </summary>
    public static AiCars instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AiCars>();
            }
            return _instance;
        }
    }

    private int aiDifficulty;

    public int numAiCars = 2;

    void Start()
    {
    }

    public void setUpAiCars()
    {

    }

    #region
    /*Set Ai values public function below*/

    public void setNumOfAIs(int paramValue)
    {
        numAiCars = paramValue;
    }

    public int getNumOfAIs()
    {
        return numAiCars;
    }

    public void setAiDifficulty(int param)
    {
        aiDifficulty = param;
    }

    public int getAiDifficulty()
    {
        return aiDifficulty;
    }

    #endregion

    /// <summary>
    /// Cars are left at the scene root and only the controls go under AiControls. With 3 cars,
    /// AiCar0 to AiCar2 and AiControl0 to AiControl2 are made.
    /// </summary>
    public void setGameObjectToAi()
    {

        Transform parent = GameObject.Find("AiControls").GetComponent<Transform>();
        for (int i = 0; i < numAiCars; i++)
        {
            var objCar = Resources.Load("Ai/AiCar");
            GameObject newCar = Instantiate(objCar) as GameObject;
            newCar.name = "AiCar" + i;

            var objControl = Resources.Load("Ai/AiControl");
            GameObject newControl = Instantiate(objControl) as GameObject;
            newControl.name = "AiControl" + i;
            newControl.transform.SetParent(parent);
        }
    }
    void setCarValuesObj()
    {
        Transform parent = GameObject.Find("GameManager").GetComponent<Transform>();
        if (parent.childCount > 0)
        {
            for (int i = 0; i < parent.childCount; i++)
            {

                // Destroy is deferred to the end of the frame, so childCount stays fixed and the
                // index loop reaches every child.
                Destroy(parent.GetChild(i).gameObject);
            }
        }

        for (int i = 0; i < numAiCars; i++)
        {
            var obj = Resources.Load("Ai/AiCarValues");
            GameObject newObj = Instantiate(obj) as GameObject;
            newObj.name = "AiCarValues" + i;
            newObj.transform.SetParent(parent);
        }
    }
}

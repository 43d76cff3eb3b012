/*
 * On start, asks GameManager to load whichever scene GameManager.NextScene holds.
 */
using UnityEngine;
using UnityEngine.UI;

public class Preloader : MonoBehaviour
{
    public Text LoadingText;
    public Text PercentageText;

    void Start()
    {
        GameManager.LoadScene(GameManager.NextScene);
    }
}

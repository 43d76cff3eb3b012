using UnityEngine;

/// <summary>
/// The cup standings after a cup race, with a loading sign while they come.
/// </summary>
public class CupStandingsPanel : MonoBehaviour
{
    public GameObject LoadingIcon;

    public void ShowScoreLoadingIcon()
    {
        LoadingIcon.SetActive(true);
        LoadingIcon.GetComponent<LoadingIcon>().StartLoadingAnimation();
    }

    public void HideScoreLoadingIcon()
    {
        LoadingIcon.SetActive(false);
    }

    public void FailLoadScoresIcon()
    {
        LoadingIcon.SetActive(true);
        LoadingIcon.GetComponent<LoadingIcon>().FailLoad();
    }
}

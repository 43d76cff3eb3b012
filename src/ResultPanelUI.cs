using UnityEngine;

/// <summary>
/// The scoreboard panel after a race: the race's leaderboard and, after a cup race, the tab of
/// the cup standings, with a loading sign while the scores come.
/// </summary>
public class ResultPanelUI : MonoBehaviour
{
    public GameObject CupStandingsTab;
    public GameObject LoadingIcon;

    public void Init(bool cupStandings)
    {
        CupStandingsTab.SetActive(cupStandings);
    }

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

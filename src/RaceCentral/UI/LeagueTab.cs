namespace RaceCentral.UI
{
    /// <summary>
    /// The league tab of the player card: the league card and its leaderboard.
    /// </summary>
    public class LeagueTab : BaseTab
    {
        public LeagueCardUI _leagueCardUI;

        public void OpenCloseLeaderboardButton()
        {
            bool open = !_leagueCardUI.LeagueLeaderboardPanel.activeSelf;
            _leagueCardUI.LeagueLeaderboardPanel.SetActive(open);
            _leagueCardUI.ToggleLeaderboard(open);
        }
    }
}

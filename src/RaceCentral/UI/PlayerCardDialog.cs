/*
 * Loads a player's card by user id with two requests at once, one for the gamer card and one for
 * the league statistics. Each callback fills its own part of the card when its answer arrives, in
 * either order. The stored user id decides whether the card is filled as the current player's own
 * or as another player's.
 */
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using UnityEngine;

namespace RaceCentral.UI
{
    /// <summary>
    /// The player card of the current or a clicked player: gamer card and league standings.
    /// </summary>
    public class PlayerCardDialog : BaseDialog
    {
        public PlayerCardUI PlayerCard;
        public LeagueTab LeagueTab;

        private string _userId;

        public void Initialize(string userId)
        {
            _userId = userId;
            RaceCentralClient.PlayerApi.GetGamerCard(userId, GamerCardCallback);
            // The league scores are shown for the same user id stored above.
            RaceCentralClient.LeagueApi.GetLeagueStatistics(userId, LeagueStatisticsCallback);
        }

        private void GamerCardCallback(Result<PublicPlayer> result)
        {
            // For the current player the card is passed the result even if the request failed;
            // another player's card is only filled on success.
            if (_userId == RaceCentralClient.CurrentPlayer.Id)
            {
                PlayerCard.SetCurrentUserAvatar();
                PlayerCard.GamerCardCallback(result);
            }
            else if (result.Success)
            {
                PlayerCard.SetClickedPlayerInfo(result);
            }

            if (result.Success)
                LeagueTab._leagueCardUI.SetClickedPlayerInfo(result);
        }

        private void LeagueStatisticsCallback(Result<LeagueStatistics> result)
        {
            if (result.Success)
                LeagueTab._leagueCardUI.SetLeagueScores(result.Data.LeagueScores, _userId);
        }
    }
}

using System.Linq;
using System.Net.Http;
using System.Text;
using Bellaria.Azure;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServerTests
    {
        [Fact]
        public void RegistersAndLogsInBehindTheGateIntoTheMainMenuState()
        {
            Online.LoggedIn();

            Assert.True(MobileApp.IsLoggedIn);
            Assert.Equal(global::Server.Catalogue.Config.StartCoins, Online.CoinsAtLogin);
            Assert.Equal(global::Server.Catalogue.Config.StartTickets, Online.TicketsAtLogin);
            Assert.False(string.IsNullOrEmpty(UnityEngine.PlayerPrefs.GetString("USER_ID")));
        }

        [Fact]
        public void AStatsChangeOnTheServerIsPushedOverTheHub()
        {
            Online.InMenu();
            // The hub is joined at player login; a job that left the menu closed it, so log the player in again as the game does.
            if (!SignalR.IsConnected) Object.FindObjectOfType<RaceCentral.Azure.LoginManager>().TryLoginPlayer();
            Online.Until(() => SignalR.IsConnected, 15, "hub connection");
            int coins = RaceCentralClient.CurrentPlayer.Coins;

            using (HttpClient other = new HttpClient())
            {
                other.DefaultRequestHeaders.Add("X-ZUMO-AUTH", MobileApp.AuthenticationToken);
                string body = "{\"id\":\"" + RaceCentralClient.CurrentPlayer.Id + "\",\"coins\":250}";
                other.PostAsync(MobileApp.CurrentServerAddress + "api/player/updatestats/", new StringContent(body, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            }

            Online.Until(() => RaceCentralClient.CurrentPlayer.Coins == coins + 250, 10, "the updatePlayer push");
        }

        /// <summary>
        /// Each catalogue map, raced as a track of one's own, is a closed loop that the game's trackChecker accepts: its
        /// checkpoints are its road pieces after the start line, not every tile of the scene.
        /// </summary>
        [Fact]
        public void EveryCatalogueMapIsALoopThatTheGamesTrackCheckerAccepts()
        {
            foreach (global::Server.MapState m in global::Server.Catalogue.TourMaps().Concat(global::Server.Catalogue.BossMaps()))
            {
                Online.InMenu();
                RaceCentral.Azure.Models.MapData map = null;
                RaceCentralClient.TourApi.GetBoss(m.Map.Id, r => map = r.Data.FirstItem);
                Online.Until(() => map != null, 10, m.Map.Id);
                UIManager.instance.StartMyTrack(map, 0);
                UIManager.instance.StartGame();
                Online.Until(() => GameManager.CurrentScene == RaceCentral.Enums.Scene.GameScene && TrackManager.instance != null && TrackManager.instance.CheckPoints.Count > 0, 20, m.Map.Id + "'s race");
                Assert.Equal(map.BlockCharacters.Split(',').Count(b => b != "18") - 1, TrackManager.instance.CheckPoints.Count);
            }
        }
    }
}

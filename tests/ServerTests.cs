using System.Net.Http;
using System.Text;
using Bellaria.Azure;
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
            Assert.Equal(global::Server.Catalogue.Config.StartCoins, RaceCentralClient.CurrentPlayer.Coins);
            Assert.Equal(global::Server.Catalogue.Config.StartTickets, RaceCentralClient.CurrentPlayer.Tickets);
            Assert.False(string.IsNullOrEmpty(UnityEngine.PlayerPrefs.GetString("USER_ID")));
        }

        [Fact]
        public void AStatsChangeOnTheServerIsPushedOverTheHub()
        {
            Online.LoggedIn();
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
    }
}

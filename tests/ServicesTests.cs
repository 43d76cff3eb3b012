/*
 * Runs the game's menu against an in-process server whose state sits in Store, guarded by
 * Store.Gate, and checks the services around play. Most tests start with Online.InMenu, trigger a
 * service through the game's own menu or manager calls, then poll with Online.Until until the
 * server store, the client's player or the service's test hooks show the expected change.
 * Subscribed hub handlers, the Google Play test id, the ad multiplier and map completion flags are
 * put back at the end of their tests so that later tests start from the same state.
 */
using System.Linq;
using Bellaria.AdsSystem;
using Bellaria.Azure;
using Bellaria.GameServices;
using Bellaria.Localization;
using RaceCentral.Azure.Models;
using RaceCentral.UI;
using UnityEngine;
using Xunit;
using Store = global::Server.Store;

namespace Tests
{
    /// <summary>The services around the game: ads, Google Play, notifications, hub pushes and error reports.</summary>
    public class ServicesTests
    {
        /// <summary>
        /// Reads the server's record for the client's current player under the store lock; it looks
        /// the player up again on each call, so a polling condition sees every later change.
        /// </summary>
        static global::Server.Player Stored()
        {
            lock (Store.Gate) return Store.PlayerOf(RaceCentralClient.CurrentPlayer.Id).P;
        }

        [Fact]
        public void AMenuCoinsAdPaysItsThousandCoinsThroughUpdatestats()
        {
            Online.InMenu();
            // Baseline from the server, so the ad's grant is measured there and not only in the
            // game.
            int coins = Stored().Coins;

            UIManager.instance.ShowAdByPlacement(true);

            // The server, the client's player object and PlayerProgression must all agree on the
            // 1000 coins; the wait covers the first two and the assert below the third.
            Online.Until(() => Stored().Coins == coins + 1000 && RaceCentralClient.CurrentPlayer.Coins == coins + 1000, 10, "the ad's coins on the server and in the game");
            Assert.Equal(coins + 1000, PlayerProgression.Coins);
        }

        [Fact]
        public void GooglePlaySignInUnlocksTheCarClassAchievementAndReportsTheLeaguePoints()
        {
            Online.InMenu();
            SettingsTab settings = UIManager.instance.GetMenu<MainMenu>().GetTab<SettingsTab>();
            // Set before sign-in; the finally block clears it and disconnects the service, so
            // later tests do not start signed in.
            GooglePlayConnection.TestPlayerId = "g-player-1";
            try
            {
                settings.OnGoogleServiceButtonPressed();
                Online.Until(() => BellariaGameService.Instance.Authenticated, 5, "the Google Play connection");
                settings.OnAchievementsButtonClicked();
                settings.OnLeaderboardButtonClicked();

                // The unlocked achievement and the submitted league-points score are read from
                // GooglePlayManager's own collections.
                Assert.Contains(BellariaGameService.ACHIEVEMENT_CLASS_C, GooglePlayManager.Instance.UnlockedAchievements);
                Assert.Equal(PlayerProgression.LeaguePoints, GooglePlayManager.Instance.SubmittedScores[BellariaGameService.LEADERBOARD_LEAGUE_POINT_RANKING]);
                Assert.Equal(1, PlayerPrefs.GetInt("ConnectedToServices"));

                // The run's one service is still signed in in the race (boss achievements).
                RaceTests.ToTourRace();
                Assert.True(BellariaGameService.Instance.Authenticated);
            }
            finally
            {
                BellariaGameService.Instance.DisconnectFromService();
                GooglePlayConnection.TestPlayerId = null;
            }
        }

        /// <summary>
        /// Imitates the engine's pause callback by sending OnApplicationPause to the cup, event and
        /// game manager objects.
        /// </summary>
        static void Pause(bool paused)
        {
            foreach (GameObject go in new[] { CupManager.instance.gameObject, EventManager.Instance.gameObject, GameManager.instance.gameObject })
                go.SendMessage("OnApplicationPause", paused);
        }

        [Fact]
        public void PausingSchedulesTheCupAndEventEndNoticesAndComingBackClearsThem()
        {
            Online.InMenu();
            CupBackendHandler.instance.GetCupTracksStart();
            RaceCentralClient.EventApi.Get(r => EventManager.Instance.SetEvent(r.Data));
            Online.Until(() => CupManager.SelectedCup != null && EventManager.ActiveEvent != null, 10, "the cup and the event");
            // The player has driven a track of each.
            CupManager.SelectedCup.MapPreviews[0].IsCompleted = true;
            EventManager.ActiveEvent.MapPreview.IsCompleted = true;
            // A published track's income fills in an hour (as its claim container sets it).
            GameManager.instance.Timer = new MyTracksNotification { Seconds = 3600, SetTime = System.DateTime.Now };
            var scheduled = AndroidNotificationManager.Instance.Scheduled;

            Pause(true);

            Assert.Equal(BellariaLanguageManager.GetText("Notification.CupEndedTitle"), scheduled[0].Title);
            // TimeLeft only shrinks, so the scheduled delay lies within five seconds below the
            // current value: with TimeLeft at 7200.4 s the range is 7195 to 7200.
            Assert.InRange(scheduled[0].Time, (int)CupManager.SelectedCup.TimeLeft.TotalSeconds - 5, (int)CupManager.SelectedCup.TimeLeft.TotalSeconds);
            Assert.Equal(BellariaLanguageManager.GetText("Notification.EventEndedDescription"), scheduled[1].Message);
            Assert.InRange(scheduled[1].Time, 1, (int)EventManager.ActiveEvent.TimeLeft.TotalSeconds);
            // The income notice is looked up by its NotificationType slot, and its delay is
            // checked at index 2.
            Assert.Equal(BellariaLanguageManager.GetText("Notification.TrackIncomeTitle"), scheduled[(int)NotificationManager.NotificationType.TrackIncome].Title);
            Assert.InRange(scheduled[2].Time, 3590, 3600);

            Pause(false);
            Assert.Empty(scheduled);
            // Clears the completion flags so that later tests do not see these tracks as driven.
            CupManager.SelectedCup.MapPreviews[0].IsCompleted = EventManager.ActiveEvent.MapPreview.IsCompleted = false;
        }

        /// <summary>
        /// The hub is joined at player login and closes with the scene's SignalR object: after a job that
        /// left the MenuScene, the player logs in again, which opens it.
        /// </summary>
        static void HubOpen()
        {
            Online.InMenu();
            // Logging in again rejoins the hub when an earlier test left the menu and closed it.
            if (!SignalR.IsConnected) RaceCentral.Azure.LoginManager.instance.TryLoginPlayer();
            Online.Until(() => SignalR.IsConnected, 15, "hub connection");
        }

        [Fact]
        public void HubPushesReachTheMultiplierCupAndEventHandlers()
        {
            HubOpen();
            string me = RaceCentralClient.CurrentPlayer.Id;
            float ad = PlayerProgression.MultiplierData.AdMultiplier;
            bool cupEnded = false;
            EventPreview ended = null;
            // Kept in locals so that the same delegate instances can be removed in the finally
            // block.
            SignalR.CupEnded onCup = () => cupEnded = true;
            SignalR.EventEnded onEvent = e => ended = e;
            SignalR.OnCupEnded += onCup;
            SignalR.OnEventEnded += onEvent;
            try
            {
                // No callback: only the server's push can change the game's multipliers.
                // Sent again while the new hub connection may not yet be in its player's group on the server.
                System.Func<bool> pushed = () => PlayerProgression.MultiplierData.AdMultiplier == ad + 1;
                // At most five sends, with engine time between them; the loop stops as soon as the
                // push has raised the multiplier by one.
                for (int i = 0; i < 5 && !pushed(); i++)
                {
                    RaceCentralClient.PlayerApi.UpdateAdMultiplier(ad + 1, null);
                    Engine.Run(2, pushed);
                }
                Assert.True(pushed(), "the updateMultipliers push");

                lock (Store.Gate)
                {
                    // Store.Cup, Store.Event and the event preview are read under the lock while
                    // the pushes are built.
                    global::Server.PlayerHub.Push(me, "cupEnded", new global::Server.Result<string>(Store.Cup.Id));
                    global::Server.PlayerHub.Push(me, "eventEnded", new global::Server.Result<global::Server.EventPreview>(Store.EventPreviewOf(Store.Event, me)));
                }
                Online.Until(() => cupEnded && ended != null, 10, "the cupEnded and eventEnded pushes");
                lock (Store.Gate) Assert.Equal(Store.Event.Id, ended.EventId);
                Assert.Equal(Store.Event.MapIds[0], ended.MapPreview.MapData.Id);
            }
            finally
            {
                SignalR.OnCupEnded -= onCup;
                SignalR.OnEventEnded -= onEvent;
                // Puts the multiplier back to its starting value, so later tests and the first
                // check here start from the same number.
                RaceCentralClient.PlayerApi.UpdateAdMultiplier(ad, null);
                Online.Until(() => PlayerProgression.MultiplierData.AdMultiplier == ad, 10, "the multiplier back");
            }
        }

        [Fact]
        public void ALostHubConnectionShowsThePopupAfterSixSecondsAndSoftResetsToTheMenu()
        {
            HubOpen();
            // The reload is detected as one more MenuScene load than counted here.
            int menus = Game.Loaded.Count(s => s == "MenuScene");
            string lost = BellariaLanguageManager.GetText("Popup.Connection.LostConnection");
            System.Func<bool> popup = () => Object.FindObjectsOfType<Popup>().Any(p => p.TextField.text == lost);

            SignalR.Instance.Disconnect();

            // The popup must not be up after 5.5 seconds but must be up a second later, which
            // places it at the six-second mark; the game is paused while it shows.
            Assert.False(Engine.Run(5.5f, popup, false));
            Assert.True(Engine.Run(1f, popup, false));
            Assert.Equal(0f, Time.timeScale);

            PopupManager.instance.HandleButtons(true);
            Online.Until(() => Game.Loaded.Count(s => s == "MenuScene") == menus + 1 && UIManager.instance != null, 10, "the MenuScene reloaded");
            // After the soft reset the time scale is back to normal and the selected cup is
            // cleared.
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(CupManager.SelectedCup);

            // The menu joins the hub again: the server's pushes reach the game.
            bool cupEnded = false;
            SignalR.CupEnded onCup = () => cupEnded = true;
            SignalR.OnCupEnded += onCup;
            // Pushed again on each poll, because the rejoined connection may not yet be in the
            // player's group on the server.
            Online.Until(() => { lock (Store.Gate) global::Server.PlayerHub.Push(RaceCentralClient.CurrentPlayer.Id, "cupEnded", new global::Server.Result<string>(Store.Cup.Id)); return cupEnded; }, 15, "a push after the reset");
            SignalR.OnCupEnded -= onCup;
        }

        [Fact]
        public void ErrorsAreReportedWithTheDeviceAtMostOncePerTenSecondsAndFatalOnesAlways()
        {
            Online.InMenu();
            // Ten seconds of play: any earlier report's cooldown and cache are over.
            Engine.Run(10.5f, null, false);
            // The Guid suffix makes each message unique, so a lookup cannot match a report stored
            // by an earlier run.
            string a = "test error A " + System.Guid.NewGuid(), b = "test error B " + System.Guid.NewGuid(), c = "test fatal C " + System.Guid.NewGuid();

            Debug.LogError(a);
            Debug.LogError(b);
            ErrorManager.ShowFatalError(c);

            // Finds the stored report whose FirstItem is the message; SecondItem holds its kind
            // and ThirdItem the device details.
            System.Func<string, Newtonsoft.Json.Linq.JObject> report = m => { lock (Store.Gate) return Store.Errors.Cast<Newtonsoft.Json.Linq.JObject>().FirstOrDefault(e => (string)e["FirstItem"] == m); };
            Online.Until(() => report(a) != null && report(c) != null, 10, "the error reports");
            // An extra second lets a late report of b arrive before its absence is asserted.
            Engine.Run(1);
            // b follows a inside the cooldown and is dropped; the fatal c is stored even so.
            Assert.Null(report(b));
            Assert.Equal("SELF_RAISED", (string)report(c)["SecondItem"]);
            Assert.Equal(SystemInfo.deviceModel, (string)report(a)["ThirdItem"]["DeviceModel"]);
            Assert.Equal(MobileApp.VersionString, (string)report(a)["ThirdItem"]["Version"]);
        }
    }
}

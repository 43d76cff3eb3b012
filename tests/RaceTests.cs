using System.Linq;
using RaceCentral;
using RaceCentral.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RaceTests
    {
        /// <summary>
        /// From the career tab to the GameScene on the first track of the server's tour set; the tap to start
        /// begins the countdown, at whose end the race runs. A new tour set is drawn first when asked.
        /// </summary>
        public static void ToTourRace(bool newTour = false)
        {
            Online.InMenu();
            UIManager.instance.ToggleGameStartingState();
            UIManager.instance.ToggleCareerMenu(Enums.GameModes.Tour);
            Online.Until(() => PlayerProgression.ActiveTour != null, 20, "the tour set");
            ActiveTourData old = newTour ? PlayerProgression.ActiveTour : null;
            // A tour set holds Enums.TOUR_TRACK_COUNT (0 to 2) tracks: an empty one is drawn again as the tour tab does.
            while (OnlineTrackHandler.NumOfTracks == 0 || PlayerProgression.ActiveTour == old)
            {
                Object.FindObjectOfType<CareerTourTab>().GetTracks();
                Engine.Run(0.5f);
            }
            // The track the race info dialog selects; its race button leads to the garage's race button.
            GameManager.CurrentTrackId = OnlineTrackHandler.OnlineTracks[0].MapData.Id;
            UIManager.instance.StartGame();
            // A track raced before asks for a paid retry; the player has the tickets.
            Engine.Run(0.2f);
            if (Object.FindObjectOfType<RetryDialog>() != null) Object.FindObjectOfType<RetryDialog>().OnRetryButtonClicked();
            Online.Until(() => GameManager.CurrentScene == Enums.Scene.GameScene && TrackManager.instance != null && TrackManager.instance.CheckPoints.Count > 0, 20, "the GameScene with its track");
            Engine.Run(1);
            InGameUIManager.instance.StartRace();
            Online.Until(() => GameManager.IsRaceStart, 6, "the countdown");
        }

        /// <summary>The physics' trigger messages as the car crosses each checkpoint and then the finish line.</summary>
        public static void DriveLap()
        {
            GameObject car = GameObject.Find("Car1");
            foreach (GameObject checkpoint in TrackManager.instance.CheckPoints.ToList())
            {
                Engine.Run(0.05f);
                car.SendMessage("OnTriggerEnter2D", checkpoint.GetComponent<Collider2D>());
            }
            car.SendMessage("OnTriggerEnter2D", GameObject.Find("Finishline").GetComponent<Collider2D>());
        }

        [Fact]
        public void TourRaceIsTimedLapByLapAndItsScoreSaved()
        {
            // The server's tracks are two-lap ones now: the race runs the laps of the tour track it is on.
            lock (Server.Store.Gate) foreach (Server.MapState m in Server.Store.Maps.Values) m.Map.Laps = 2;
            ToTourRace(true);
            Vector3 grid = GameObject.Find("Car1").transform.position;
            Engine.Run(0.5f);
            Assert.NotEqual(grid, GameObject.Find("Car1").transform.position);

            // The finish line before every checkpoint is driven counts no lap.
            GameObject.Find("Car1").SendMessage("OnTriggerEnter2D", GameObject.Find("Finishline").GetComponent<Collider2D>());
            Assert.Empty(GameManager.lapTimes);
            DriveLap();
            Assert.False(GameManager.IsRaceFinish);
            DriveLap();
            Assert.True(GameManager.IsRaceFinish);
            Assert.Equal(2, GameManager.lapTimes.Count);

            string me = GameManager.UserId;
            float total = GameManager.lapTimes.Sum();
            int coins = Server.Store.PlayerOf(me).P.Coins, paid = 0;
            Online.Until(() => { lock (Server.Store.Gate) paid = Server.Store.PlayerOf(me).P.Coins - coins; return Server.Store.Scores.Any(x => x.H.Player.Id == me && x.H.MapId == GameManager.CurrentTrackId); }, 10, "the tour score on the server");
            Server.Score saved;
            lock (Server.Store.Gate) saved = Server.Store.Scores.Last(x => x.H.Player.Id == me);
            Assert.Equal(total, saved.H.Total, 3);
            Assert.True(InGameUIManager.instance.HighscoreDialog.TimeAttackRewardPanel.activeSelf);
            // The first run on the track is a record: the result panel shows the tier's coins; the tier is the server's.
            Assert.Equal("+" + TimeAttackResultUI.TierCoins((int)saved.Tier), InGameUIManager.instance.HighscoreDialog.TimeAttackRewardPanel.GetComponent<TimeAttackResultUI>().CoinsText.text);
            Assert.Equal(saved.Tier, (int?)InGameUIManager.instance.HighscoreDialog.CurrentRewardTier);

            // The race-double ad pays the race's coins again, times the ad multiplier.
            Assert.True(paid > 0);
            Engine.Run(2);
            coins = Server.Store.PlayerOf(me).P.Coins;
            InGameUIManager.instance.ShowAd();
            Online.Until(() => Server.Store.PlayerOf(me).P.Coins == coins + (int)(paid * PlayerProgression.MultiplierData.AdMultiplier), 10, "the ad's coins");
        }

        [Fact]
        public void OwnRunIsUploadedAsGhostAndARivalsGhostReplaysIt()
        {
            ToTourRace();
            for (int lap = 0; lap < GameManager.LapsInRace; lap++)
                DriveLap();
            string me = GameManager.UserId, map = GameManager.CurrentTrackId;
            Server.Score own = null;
            Online.Until(() => { lock (Server.Store.Gate) own = Server.Store.Scores.LastOrDefault(x => x.H.Player.Id == me && x.H.MapId == map && x.Ghost != null); return own != null; }, 10, "the ghost upload");
            Bellaria.Core.DataPoint[] run = Recording(own.Ghost.Data);
            Assert.True(run.Length > 10);

            // Another player's run on this track, with that recording, is the next race's competitor.
            lock (Server.Store.Gate)
                Server.Store.Scores.Add(new Server.Score { H = new Server.BaseHighscore { Id = "rival-run", MapId = map, Total = own.H.Total, BestLap = own.H.BestLap,
                    Player = new Server.CompactPlayer { Id = "rival", Nickname = "Rival" } }, Type = own.Type, Ghost = own.Ghost });
            InGameUIManager.instance.RetryButtonClicked();
            Object.FindObjectOfType<RetryDialog>().OnRetryButtonClicked();
            Online.Until(() => GameManager.CurrentScene == Enums.Scene.GameScene && GameObject.Find("GhostCar(Clone)") != null, 20, "the rival's ghost");
            Transform ghost = GameObject.Find("GhostCar(Clone)").transform;
            Assert.Equal(run[0].Position.Vector3, ghost.position);
            InGameUIManager.instance.StartRace();
            Online.Until(() => GameManager.IsRaceStart, 6, "the countdown");
            Engine.Run(1.5f);
            OnRecording(ghost, run);
        }

        /// <summary>A ghost's recording as GhostManager reads it.</summary>
        internal static Bellaria.Core.DataPoint[] Recording(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Bellaria.Core.DataPoint[]>(data,
                new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver { IgnoreSerializableAttribute = false } });
        }

        /// <summary>The ghost drives the recorded path: it is between two of its samples, past the first.</summary>
        internal static void OnRecording(Transform ghost, Bellaria.Core.DataPoint[] run)
        {
            Assert.NotEqual(run[0].Position.Vector3, ghost.position);
            Assert.Contains(Enumerable.Range(0, run.Length - 1), i =>
            {
                Vector3 a = run[i].Position.Vector3, ab = run[i + 1].Position.Vector3 - a;
                float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(ghost.position - a, ab) / ab.sqrMagnitude) : 0;
                return Vector3.Distance(a + ab * t, ghost.position) < 0.01f;
            });
        }
    }
}

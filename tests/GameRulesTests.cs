/*
 * Tests GameManager's race rules on objects made inside each fact: FloatToTime output for each
 * format constant, sorting and merging the scoreboard, and counting checkpoints and laps while the
 * engine steps time. GameManager keeps these values in static fields, so each fact sets the ones
 * it reads and destroys what it made, leaving no state behind for the facts that follow.
 */
using System.Collections.Generic;
using RaceCentral;
using RaceCentral.Azure.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The race rules GameManager carries: time formats, the scoreboard, laps and checkpoints.</summary>
    public class GameRulesTests
    {
        [Theory]
        [InlineData(65.042f, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND, "1:05.042")]
        [InlineData(65.42f, Enums.TIMEFORMAT_MINUTE_SECOND, "1:05.42")]
        [InlineData(5.5f, Enums.TIMEFORMAT_SECONDS, "05.50")]
        [InlineData(3.007f, Enums.TIMEFORMAT_SPLIT, "3.007")]
        [InlineData(129f, Enums.TIMEFORMAT_MINUTE_SECOND_NO_MILLISECONDS, "2:09")]
        [InlineData(59.9996f, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND, "1:00.000")]
        public void FloatToTimeWritesTheEnumsFormats(float seconds, string format, string expected)
        {
            Assert.Equal(expected, GameManager.FloatToTime(seconds, format));
        }

        static GameManager NewGameManager()
        {
            return new GameObject("GameManager").AddComponent<GameManager>();
        }

        static BaseHighscore Score(string id, float total)
        {
            return new BaseHighscore { Player = new CompactPlayer { Id = id, Nickname = id }, Total = total, BestLap = total / 3 };
        }

        [Fact]
        public void ScoreboardIsFastestFirstAndKeepsThePlayersBestRace()
        {
            GameManager gm = NewGameManager();
            // The list starts out of order; sorting has to put the fastest total first.
            GameManager.HighScores = new List<BaseHighscore> { Score("b", 90f), Score("a", 60f), Score("c", 120f) };
            gm.SortHighScoreList();
            Assert.Equal(new[] { 60f, 90f, 120f }, GameManager.HighScores.ConvertAll(x => x.Total));

            // Laps 35 + 30 + 35 make a total of 100 with a best lap of 30, so the player's entry
            // lands between 90 and 120, at index 2.
            GameManager.lapTimes = new List<float> { 35f, 30f, 35f };
            gm.UpdateAndSetPlayerScore();
            Assert.Equal(new[] { 60f, 90f, 100f, 120f }, GameManager.HighScores.ConvertAll(x => x.Total));
            Assert.Equal(30f, GameManager.HighScores[2].BestLap);

            // A slower total of 120 leaves the kept 100, and the list still holds one entry for
            // the player.
            GameManager.lapTimes = new List<float> { 40f, 40f, 40f };
            gm.UpdateAndSetPlayerScore();
            Assert.Equal(100f, GameManager.HighScores[2].Total);

            // A faster 75 replaces 100 and moves up to index 1, with the count still four.
            GameManager.lapTimes = new List<float> { 25f, 25f, 25f };
            gm.UpdateAndSetPlayerScore();
            Assert.Equal(new[] { 60f, 75f, 90f, 120f }, GameManager.HighScores.ConvertAll(x => x.Total));
            Object.DestroyImmediate(gm.gameObject);
        }

        [Fact]
        public void LapsCountOnlyCheckpointsDrivenInOrderAndTimeEachLap()
        {
            GameManager gm = NewGameManager();
            TrackManager track = new GameObject("Track").AddComponent<TrackManager>();
            track.TrackType = (Enums.TrackTypeCategorys)2; // no cars registered to unhook on disable
            GameObject first = new GameObject("cp1"), second = new GameObject("cp2");
            // The two checkpoints have to be driven in this order.
            track.CheckPoints = new List<GameObject> { first, second };

            GameManager.CurrentGameMode = Enums.GameModes.Tour;
            GameManager.LapsInRace = 3;
            GameManager.IsRaceStart = false;
            GameManager.IsRaceFinish = false;
            GameManager.isFirstLap = true;
            GameManager.lapTimes = new List<float>();
            GameManager.RaceHighScore.Clear();
            // The scoreboard holds one entry, named after the player, which the lap checks read.
            GameManager.RaceHighScore.Add(new RaceHighScoreEntry { Name = GameManager.Nickname });
            RaceHighScoreEntry player = GameManager.RaceHighScore[0];

            gm.StartLap();
            Assert.True(GameManager.IsRaceStart);
            // Thirty steps of 0.1 seconds make three seconds of lap time.
            for (int i = 0; i < 30; i++) Engine.Step(0.1f);

            // Driving the second checkpoint first is ignored, so nothing counts as driven yet.
            gm.getCheckPoint(second);
            Assert.Equal(0, player.CurrentCheckpoint);
            Assert.False(track.isAllCheckpointsDriven());
            gm.getCheckPoint(first);
            // Driven in order, the second checkpoint wraps CurrentCheckpoint back to 0 and the
            // track reports all checkpoints driven.
            gm.getCheckPoint(second);
            Assert.Equal(0, player.CurrentCheckpoint);
            Assert.Equal(3, player.totalCheckPointsDriven);
            Assert.True(track.isAllCheckpointsDriven());

            // Finishing and restarting records the first lap's three seconds, moves to lap 1 and
            // turns the checkpoints back on.
            gm.FinishLap();
            gm.StartLap();
            Assert.Equal(1, player.Lap);
            Assert.False(GameManager.isFirstLap);
            Assert.Single(GameManager.lapTimes);
            Assert.InRange(GameManager.lapTimes[0], 2.99f, 3.01f);
            Assert.True(first.activeSelf && second.activeSelf);
            Assert.False(GameManager.IsRaceFinish);

            // One more second gives a second lap of about 1 second and a race time of about 4.
            for (int i = 0; i < 10; i++) Engine.Step(0.1f);
            gm.FinishLap();
            Assert.Equal(2, player.Lap);
            Assert.InRange(GameManager.lapTimes[1], 0.99f, 1.01f);
            Assert.InRange(player.TotalRaceTime, 3.99f, 4.01f);
            // The mode goes back to MainMenus so later facts don't run in Tour.
            GameManager.CurrentGameMode = Enums.GameModes.MainMenus;
            foreach (GameObject made in new[] { gm.gameObject, track.gameObject, first, second }) Object.DestroyImmediate(made);
        }
    }
}

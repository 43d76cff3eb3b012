/*
 * Opens the track editor on slot 0 and, unless TrackEditorTests.TestButton is already set, resets
 * it and builds a six-block track. It then test-races that track from the garage and sends it.
 * Finally it checks that the server store's slot 0 holds the same block string, the local editor
 * save for slot 0 is gone, and the publish flag is set.
 */
using System;
using RaceCentral;
using RaceCentral.System;
using RaceCentral.Trackeditor;
using RaceCentral.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>In a run of its own: publishing fills the slot the editor tests expect empty.</summary>
    public class TrackPublishTests
    {
        [Fact]
        public void AReadyTrackIsTestRacedThenPublishedToItsSlotAndTheFirstPublishIsPaid()
        {
            Online.InMenu();
            // Past the start menu's "tap to continue", which readies the quest log that races and publishing count in.
            if (QuestManager.ActiveQuestLog == null) UIManager.instance.ToggleGameStartingState();
            TrackEditorManager editor = TrackEditorTests.OpenEditor(0);
            if (!TrackEditorTests.TestButton)
            {
                editor.ResetTrack();
                TrackEditorTests.Build(editor, new[,] { { 45, 3, 1 }, { 46, 2, 0 }, { 47, 3, 0 }, { 61, 3, 3 }, { 60, 1, 0 }, { 59, 3, 2 } });
            }
            // Captured before the test race so it can be compared with the published map's
            // BlockCharacters afterwards.
            string blocks = string.Join(",", editor.track);
            TrackEditorUIManager.instance.TestTrackButton(false);
            Online.Until(() => GameManager.CurrentScene == Enums.Scene.MenuScene && UIManager.instance != null, 10, "the garage");
            Engine.Run(1);
            Assert.Equal(Enums.Window.GarageMenu, GameManager.CurrentWindow);
            UIManager.instance.StartGame();
            Online.Until(() => GameManager.CurrentScene == Enums.Scene.GameScene && TrackManager.instance != null && TrackManager.instance.CheckPoints.Count > 0, 20, "the test race's track");
            Engine.Run(1);
            InGameUIManager.instance.StartRace();
            Online.Until(() => GameManager.IsRaceStart, 6, "the countdown");
            while (!GameManager.IsRaceFinish) RaceTests.DriveLap();

            // Coins and the first-publish flag are read before sending, because publishing sets
            // LeagueTrackPublish and may pay coins.
            int coins = PlayerProgression.Coins;
            bool first = !PlayerProgression.LeagueTrackPublish;
            InGameUIManager.instance.SetSendTrack();
            // Waits up to 15 seconds for both the stored slot and the return to the menu.
            Online.Until(() => global::Server.Store.Slot(GameManager.UserId, 0) != null && GameManager.CurrentScene == Enums.Scene.MenuScene, 15, "the published map and the menu");
            Assert.Equal(blocks, global::Server.Store.Slot(GameManager.UserId, 0).Map.BlockCharacters);
            Assert.Null(DataUtils.LoadEditorMapData(0));
            Assert.True(PlayerProgression.LeagueTrackPublish);
            // The league-rank reward is checked only when this was the player's first publish; on
            // later publishes the coin count is not asserted.
            if (first) Assert.Equal(coins + Constants.TrackPublishCoinReward[PlayerProgression.GetCurrentLeagueRank], PlayerProgression.Coins);
        }
    }
}

/*
 * Drives the game's own menus and race flow against the store that answers it, to check cups,
 * events, their leaderboards, the mailbox's cup result and track rating. The helpers InMainMenu,
 * OpenCareerTab and JoinCup bring the game to a known screen, and Stored reads the store under its
 * lock so the test can compare what the client shows with what was saved. Waits go through
 * Online.Until, which runs frames and fails the test on a timeout. Game state persists across
 * facts in one process, so steps such as joining or renting are written to pass whether or not an
 * earlier fact already did them.
 */
using System;
using System.Linq;
using RaceCentral;
using RaceCentral.Azure.Models;
using RaceCentral.UI;
using UnityEngine;
using Xunit;
using Store = Server.Store;

namespace Tests
{
    /// <summary>Cups, events, their leaderboards, rating a track and the mailbox's results.</summary>
    public class CompetitionTests
    {
        /// <summary>
        /// Reads under Store.Gate, the same lock the test takes when it changes the store, so each
        /// read sees the store in one piece.
        /// </summary>
        static T Stored<T>(Func<T> read) { lock (Store.Gate) return read(); }

        /// <summary>Opens the cup tab; an unjoined cup shows its preview, whose join button joins it.</summary>
        /// <summary>In the menu, past the start menu's "tap to continue" (which hands out the quests and opens the main menu).</summary>
        static void InMainMenu()
        {
            Online.InMenu();
            // A quest log means the start menu's tap has already run and handed out the quests, so
            // it isn't repeated.
            if (QuestManager.ActiveQuestLog != null) return;
            // The tap only counts once StartManager reports IsReady; otherwise the test fails
            // after 10 seconds of frames.
            Online.Until(() => UnityEngine.Object.FindObjectOfType<StartManager>().IsReady, 10, "the menu's loading");
            // This call stands for the player's tap to continue, which opens the main menu.
            UIManager.instance.ToggleGameStartingState();
        }

        /// <summary>From the main menu to the career tab of the mode, as its button does.</summary>
        static void OpenCareerTab(Enums.GameModes mode)
        {
            // The main menu opens before the career tab, the order the button follows.
            UIManager.instance.ToggleMainMenu();
            UIManager.instance.ToggleCareerMenu(mode);
        }

        static void JoinCup()
        {
            OpenCareerTab(Enums.GameModes.Cup);
            // The dialog is taken before the wait so the wait can watch whether it shows.
            CupPreviewDialog preview = UIDialogManager.instance.GetDialog<CupPreviewDialog>();
            // Either the preview shows for a cup not yet joined, or the selected cup already
            // reports Participated and no preview appears.
            Online.Until(() => preview.gameObject.activeSelf || (CupManager.SelectedCup != null && CupManager.SelectedCup.Participated), 10, "the cup preview");
            if (preview.gameObject.activeSelf)
            {
                // The preview has to show the name the store holds for the cup.
                Assert.Equal(Stored(() => Store.Cup.Name), preview.CupNameText.text);
                preview.OnJoinButtonClicked();
            }
            // The join is done once the cup reports Participated and the preview has closed.
            Online.Until(() => CupManager.SelectedCup.Participated && !preview.gameObject.activeSelf, 10, "the cup join");
        }

        [Fact]
        public void CupIsJoinedThroughItsPreviewRacedAndItsStandingsShow()
        {
            InMainMenu();
            JoinCup();
            string me = GameManager.UserId;
            // The player's id has to be among the members of the very pool the client names as its
            // cup pool.
            Assert.Contains(me, Stored(() => Store.Cup.Pools.First(p => p.Id == CupManager.SelectedCup.CupPoolId).Members));
            Assert.NotNull(PlayerProgression.ActiveCup);
            // A rival in the pool: the race's end shows two standing rows.
            lock (Store.Gate) Store.Cup.Pools.First(p => p.Id == CupManager.SelectedCup.CupPoolId).Members.Add(Store.NewPlayer(Store.NewId(), "FI").P.Id);

            // The first map not yet completed, so a cup already partly raced still gets a fresh
            // track.
            MapPreview map = CupManager.SelectedCup.MapPreviews.First(m => !m.IsCompleted);
            UIManager.instance.GetMenu<CareerMenu>().OpenRaceInfoDialog(map);
            UnityEngine.Object.FindObjectOfType<RaceInfoDialog>().OnRaceButtonPressed();
            UIManager.instance.StartGame();
            // Driving needs the track's checkpoints, so the wait lasts until the GameScene has
            // them, for up to 20 seconds.
            Online.Until(() => GameManager.CurrentScene == Enums.Scene.GameScene && TrackManager.instance != null && TrackManager.instance.CheckPoints.Count > 0, 20, "the GameScene with the cup track");
            Engine.Run(1);
            InGameUIManager.instance.StartRace();
            Online.Until(() => GameManager.IsRaceStart, 6, "the countdown");
            // All of the race's laps are driven so the race ends and its score is sent.
            for (int lap = 0; lap < GameManager.LapsInRace; lap++)
                RaceTests.DriveLap();
            // Cup scores carry type 1 in the store, as StoreRivals also uses; the match is by
            // player and map.
            Online.Until(() => Stored(() => Store.Scores.Any(s => s.Type == 1 && s.H.Player.Id == me && s.H.MapId == map.MapData.Id)), 10, "the cup score");
            Online.Until(() => CupManager.instance.IsCupTrackCompleted(map.MapData.Id), 10, "the cup track completed");
            // Two rows: the player and the rival added above.
            Online.Until(() => InGameUIManager.instance.HighscoreDialog.StandingsList.Items.Count == 2, 10, "two cup standing rows");

            InMainMenu();
            UIManager.instance.ToggleCareerMenu(Enums.GameModes.Cup);
            CareerCupTab tab = UnityEngine.Object.FindObjectOfType<CareerCupTab>();
            int index = CupManager.instance.GetIndexWithMapId(map.MapData.Id);
            // Positions is indexed by the map's place in the cup; the rival has no score, so the
            // player is expected at 1.
            Online.Until(() => CupManager.instance.Positions.Count > index && CupManager.instance.Positions[index] == 1, 10, "the cup positions");
            Online.Until(() => tab.CupStandingsPanel.activeSelf, 10, "the cup standings");
            // The first standing row shows the player's nickname.
            Assert.Equal(RaceCentralClient.CurrentPlayer.Nickname, tab.CupStandingItems[0].NameText.text);
        }

        [Fact]
        public void EventIsJoinedItsCarRentedAndItsStatsShow()
        {
            InMainMenu();
            UIManager.instance.ToggleCareerMenu(Enums.GameModes.Event);
            // Nothing is pressed here: the test waits for the join that follows opening the tab.
            Online.Until(() => EventManager.IsParticipatedInEvent, 10, "the event join");
            Assert.Contains(GameManager.UserId, Stored(() => Store.Event.Pools.First(p => p.Id == EventManager.ActiveEvent.EventPoolId).Members));
            CareerEventTab tab = UnityEngine.Object.FindObjectOfType<CareerEventTab>();
            // The stats count as shown once the panel is active and the player's position text is
            // filled.
            Online.Until(() => tab.EventStandingsPanel.activeSelf && tab.UserStandingItem.PositionText.text != "", 10, "the event stats");

            // The race button leads to the garage, where the event's own car has to be selected.
            UnityEngine.Object.FindObjectOfType<RaceInfoDialog>().OnRaceButtonPressed();
            GarageMenu garage = UIManager.instance.GetMenu<GarageMenu>();
            Assert.Equal(EventManager.ActiveEvent.VehicleData.Code, GameManager.selectedCar.Code);
            int tickets = PlayerProgression.Tickets;
            // The rent is paid only when the car isn't rented yet, and then costs exactly
            // EventRentFee tickets.
            if (!EventManager.IsCarRentedInEvent)
            {
                garage.OnBuyButtonPressed();
                Assert.Equal(tickets - RaceCentralClient.Config.EventRentFee, PlayerProgression.Tickets);
            }
            // Rented now or earlier, the garage shows its race button.
            Assert.True(garage.RaceButton.activeSelf);

            UIManager.instance.StartEventClicked();
            Online.Until(() => GameManager.CurrentScene == Enums.Scene.GameScene && TrackManager.instance != null && TrackManager.instance.CheckPoints.Count > 0, 20, "the GameScene with the event track");
            Engine.Run(1);
            InGameUIManager.instance.StartRace();
            Online.Until(() => GameManager.IsRaceStart, 6, "the countdown");
            // Two laps, so the best lap is the lower of two times.
            RaceTests.DriveLap();
            RaceTests.DriveLap();
            string me = GameManager.UserId;
            float best = GameManager.lapTimes.Min();
            // The session best has to equal the exact minimum of the driven laps, and the stored
            // event score (type 2) has to hold that same best lap.
            Online.Until(() => EventManager.CurrentPlayerEventSessionBestLap == best, 10, "the event lap scores");
            Assert.Equal(best, Stored(() => Store.Scores.Single(s => s.Type == 2 && s.H.Player.Id == me).H.BestLap));
            Assert.Equal(1, EventManager.CurrentPlayerEventSessionPosition);
            // Back to the menu so the next fact starts there.
            Online.InMenu();
        }

        [Fact]
        public void MailboxShowsMessagesAndAnEndedCupsResultWhoseRewardIsPaidOnce()
        {
            InMainMenu();
            // The mailbox's messages open from the settings tab's button; the first has the
            // catalogue's welcome title.
            UIManager.instance.GetMenu<MainMenu>().GetTab<SettingsTab>().OnMessagesButtonClicked();
            ServerMessageDialog messages = UIDialogManager.instance.GetDialog<ServerMessageDialog>();
            Assert.True(messages.gameObject.activeSelf);
            Assert.Equal(global::Server.Catalogue.WelcomeTitle, messages.TitleText.text);
            // Closing every dialog keeps them from covering the cup tab that opens next.
            UIDialogManager.instance.CloseAllDialogs();

            // A cup race's score, as the race's end sends it, then the cup's time runs out.
            JoinCup();
            string me = GameManager.UserId;
            MapData map = CupManager.SelectedCup.MapPreviews[0].MapData;
            // Sends the score as the race's end would: three lap times (20, 19, 21), the cup and
            // pool ids and the game's own callback.
            RaceCentralClient.HighscoreApi.SendCupScore(map.Id, new System.Collections.Generic.List<float> { 20, 19, 21 }, new VehicleData { Code = GameManager.selectedCar.Code },
                CupManager.SelectedCup.CupId, CupManager.SelectedCup.CupPoolId, GameManagerBackendHandler.instance.UpdateCupScoreCallback);
            Online.Until(() => Stored(() => Store.Scores.Any(s => s.Type == 1 && s.H.Player.Id == me && s.H.CupId == Store.Cup.Id)), 10, "the cup score");
            // Ending the cup and reading its id under one lock gives the id to compare against
            // once the store replaces the cup.
            string cup = Stored(() => { Store.Cup.End = DateTime.UtcNow; return Store.Cup.Id; });
            // The client's cup also has to see no time left.
            CupManager.SelectedCup.TimeLeft = TimeSpan.Zero;
            // The cup's end shows as a new cup id in the store within 5 seconds.
            Online.Until(() => Stored(() => Store.Cup.Id != cup), 5, "the cup's end");

            // Opened again, the cup tab sees the cup ended and fetches the mailbox. The next visit fetches the new
            // cup (its loading screen covers the result); the one after shows the result beside the new cup.
            OpenCareerTab(Enums.GameModes.Cup);
            Online.Until(() => GameManager.instance.Mailbox.CupResults.Count > 0, 10, "the cup result in the mailbox");
            // The mailbox is kept so the next visit can be seen to fetch a new one.
            Mailbox mailbox = GameManager.instance.Mailbox;
            OpenCareerTab(Enums.GameModes.Cup);
            Online.Until(() => CupManager.SelectedCup != null && GameManager.instance.Mailbox != mailbox, 10, "the new cup and mailbox");
            OpenCareerTab(Enums.GameModes.Cup);
            CupResultDialog result = UIDialogManager.instance.GetDialog<CupResultDialog>();
            // The third visit shows the result dialog, with the player expected first.
            Assert.True(result.gameObject.activeSelf);
            CupResultData data = GameManager.instance.Mailbox.CupResults[0];
            Assert.Equal("1", result.PositionText.text);
            Assert.True(data.RewardData.Coins > 0);

            // Coins are read on the client and in the store before the claim, so the payment can
            // be checked on both sides.
            int coins = PlayerProgression.Coins, stored = Stored(() => Store.PlayerOf(me).P.Coins);
            result.OnClaimButtonClicked();
            // The claim closes the dialog and adds exactly the reward's coins to the stored
            // player.
            Online.Until(() => !result.gameObject.activeSelf && Stored(() => Store.PlayerOf(me).P.Coins) == stored + data.RewardData.Coins, 10, "the claimed reward");
            Assert.Equal(coins + data.RewardData.Coins, PlayerProgression.Coins);
            // The claimed result leaves the mailbox.
            Assert.Empty(GameManager.instance.Mailbox.CupResults);

            // Claimed once: a second claim of the same reward is refused and pays nothing.
            bool? again = null;
            // The second claim goes straight to the API with the same reward id, past the dialog.
            RaceCentralClient.MailboxApi.TryClaimReward(data.RewardData.RewardId, r => again = r.Success);
            Online.Until(() => again.HasValue, 10, "the second claim");
            Assert.False(again.Value);
            // After another second of frames the store still holds a single payment.
            Engine.Run(1);
            Assert.Equal(stored + data.RewardData.Coins, Stored(() => Store.PlayerOf(me).P.Coins));
        }

        /// <summary>Three rivals' runs stored on the server (best lap a third of the total).</summary>
        static void StoreRivals(string mapId, int scoreType, string pool)
        {
            // Stores four rivals, a to d, with totals 30, 25, 35 and 40 and best laps a third of
            // each, so ranking by total or by best lap both give b, a, c, d. The pool fills the
            // score's pool and both pool ids, so one helper serves cups and events; a null pool
            // serves a plain track.
            lock (Store.Gate)
                foreach (var (id, total) in new[] { ("rival-a", 30f), ("rival-b", 25f), ("rival-c", 35f), ("rival-d", 40f) })
                    Store.Scores.Add(new global::Server.Score { Type = scoreType, Pool = pool, H = new global::Server.BaseHighscore
                    {
                        // id[6] is the letter after "rival-", so "rival-a" is named "Rival a".
                        Id = Store.NewId(), MapId = mapId, Total = total, BestLap = total / 3, CupPoolId = pool, EventPoolId = pool,
                        Player = new global::Server.CompactPlayer { Id = id, Nickname = "Rival " + id[6] }
                    } });
        }

        /// <summary>
        /// Keeps only the rival rows, in the order the list shows them, so the player's own row
        /// drops out.
        /// </summary>
        static string[] Rivals(List list) { return list.Items.Cast<LeaderboardItem>().Select(x => x.NameText.text).Where(n => n.StartsWith("Rival")).ToArray(); }

        /// <summary>
        /// The race info leaderboards of a cup and an event track and a track's leaderboard rank the stored runs; the
        /// friends' list of the race info dialog holds the player's friends only (rival d is none).
        /// </summary>
        [Fact]
        public void CupEventAndTrackLeaderboardsListTheStoredScoresInRankOrder()
        {
            InMainMenu();
            JoinCup();
            OpenCareerTab(Enums.GameModes.Event);
            Online.Until(() => EventManager.IsParticipatedInEvent, 10, "the event join");
            // Only a, b and c become friends, so the friends' list should hold three and leave out
            // d.
            foreach (string id in new[] { "rival-a", "rival-b", "rival-c" })
                RaceCentralClient.AddFriend(id);
            MapPreview cupMap = CupManager.SelectedCup.MapPreviews.Last(), eventMap = EventManager.ActiveEvent.MapPreview;
            StoreRivals(cupMap.MapData.Id, 1, CupManager.SelectedCup.CupPoolId);
            StoreRivals(eventMap.MapData.Id, 2, EventManager.ActiveEvent.EventPoolId);

            foreach (var (mode, map) in new[] { (Enums.GameModes.Cup, cupMap), (Enums.GameModes.Event, eventMap) })
            {
                // The mode is set before each dialog opens, as the loop goes from the cup's track
                // to the event's.
                GameManager.CurrentGameMode = mode;
                UIManager.instance.GetMenu<CareerMenu>().OpenRaceInfoDialog(map);
                RaceInfoDialog info = UnityEngine.Object.FindObjectOfType<RaceInfoDialog>();
                info.OnLeaderboardButtonClick();
                // Waits until all four rivals show globally and three among friends.
                Online.Until(() => Rivals(info.LeaderboardUI.GlobalScoreList).Length == 4 && Rivals(info.LeaderboardUI.FriendScoreList).Length == 3, 10, mode + " leaderboard");
                Engine.Run(0.5f);
                LeaderboardItem[] all = info.LeaderboardUI.GlobalScoreList.Items.Cast<LeaderboardItem>().ToArray();
                // Events rank by best lap, cups by total; positions must run 1 to n and times must
                // rise.
                Func<LeaderboardItem, float> time = x => mode == Enums.GameModes.Event ? x.BestLap : x.Total;
                Assert.Equal(Enumerable.Range(1, all.Length), all.Select(x => x.Position));
                Assert.Equal(all.Select(time).OrderBy(t => t), all.Select(time));
                // Totals 25, 30, 35 and 40 give b, a, c, d.
                Assert.Equal(new[] { "Rival b", "Rival a", "Rival c", "Rival d" }, Rivals(info.LeaderboardUI.GlobalScoreList));
                Assert.Equal(new[] { "Rival b", "Rival a", "Rival c" }, Rivals(info.LeaderboardUI.FriendScoreList));
                UIManager.instance.GetMenu<CareerMenu>().CloseRaceInfoDialog();
            }

            // Type 0 with no pool stores the runs for the plain track "tour-5".
            StoreRivals("tour-5", 0, null);
            GameManager.CurrentTrackId = "tour-5";
            UIDialogManager.instance.ToggleTrackLeaderboard("tour-5");
            TrackLeaderboardDialog board = UIDialogManager.instance.GetDialog<TrackLeaderboardDialog>();
            Online.Until(() => Rivals(board.ScoreList).Length == 4, 10, "the track leaderboard");
            Assert.Equal(new[] { "Rival b", "Rival a", "Rival c", "Rival d" }, Rivals(board.ScoreList));
            UIDialogManager.instance.CloseAllDialogs();
        }

        /// <summary>
        /// After a tour race the highscore dialog's rate button (RatePanel) votes for the track: the server's new
        /// rating replaces the tour track's one, and the button locks, so the player votes once.
        /// </summary>
        [Fact]
        public void RatingATourTrackShowsItsNewRatingAndLocksTheButton()
        {
            // RaceTests.ToTourRace brings the game into a started tour race.
            RaceTests.ToTourRace();
            string track = GameManager.CurrentTrackId;
            int votes = Stored(() => Store.Maps[track].Votes.Count);
            // Before voting, the client's rate for the track equals the stored vote count.
            Assert.Equal(votes, OnlineTrackHandler.instance.GetTrackRate(track));
            for (int lap = 0; lap < GameManager.LapsInRace; lap++)
                RaceTests.DriveLap();
            Online.Until(() => UnityEngine.Object.FindObjectOfType<RatePanel>() != null, 10, "the highscore dialog");

            RatePanel rate = UnityEngine.Object.FindObjectOfType<RatePanel>();
            rate.RateTrack();
            // The vote adds one stored vote, the client shows the new count, and the button stops
            // being interactable.
            Online.Until(() => OnlineTrackHandler.instance.GetTrackRate(track) == votes + 1, 10, "the new rating");
            Assert.False(rate.VoteIndicator.GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.Equal(votes + 1, Stored(() => Store.Maps[track].Votes.Count));
        }
    }
}

/*
 * Drives the career map through the menu's own handlers: a tour's tracks are raced for tiers, a
 * finished tour is posted or a tour is left, and a boss is joined, raced and paid. Career brings
 * the menu to the tour map. RaceTourTrack goes from a track's marker through the race dialog and
 * the GameScene (Race) and back (BackToCareer). FinishTour closes a tour whose tracks all have
 * tiers. Most checks read the server store through Stored and wait on it with Online.Until,
 * because the client's posts arrive there later.
 */
using System.Linq;
using RaceCentral;
using RaceCentral.Azure.Models;
using RaceCentral.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The career map: the tour's tracks raced for tiers, the tour finished or left; the bosses.</summary>
    public class TourBossTests
    {
        /// <summary>
        /// Looked up anew on each read, so a check sees the server store's record of the logged-in
        /// player as it is at that moment, not the client's copy.
        /// </summary>
        static global::Server.PlayerState Stored { get { return global::Server.Store.PlayerOf(RaceCentralClient.CurrentPlayer.Id); } }

        static CareerMenu Career()
        {
            Online.InMenu();
            // Markers and RaceTourTrack read OnlineTrackHandler.OnlineTracks, so a drawn tour with
            // at least one track is needed before the map is used.
            Online.Until(() => PlayerProgression.ActiveTour != null && OnlineTrackHandler.NumOfTracks > 0, 20, "the tour set");
            // The start screen's tap, which sets up the quest log that the race's finish counts in.
            if (PlayerProgression.QuestDatas == null)
            {
                Online.Until(() => Object.FindObjectOfType<StartManager>().IsReady, 10, "the menu's loading");
                UIManager.instance.ToggleGameStartingState();
            }
            UIManager.instance.ToggleCareerMenu(Enums.GameModes.Tour);
            // Lets the career map's frames run before the menu and its markers are read.
            Engine.Run(0.5f);
            return UIManager.instance.GetMenu<CareerMenu>();
        }

        static MapMarkerItem[] Markers()
        {
            // Searched anew on each call, so after a scene change or a new tour the markers are
            // those of the map now shown.
            return Object.FindObjectsOfType<MapMarkerItem>();
        }

        /// <summary>Drives the race loaded in the GameScene lap by lap to its finish (the physics' trigger messages), after the
        /// given look at its start.</summary>
        static void Race(System.Action started = null)
        {
            // The checkpoints are waited for as well, since DriveLap sends one trigger per
            // checkpoint; with none it would drive only the finish line, which counts no lap.
            Online.Until(() => GameManager.CurrentScene == Enums.Scene.GameScene && TrackManager.instance != null && TrackManager.instance.CheckPoints.Count > 0, 20, "the GameScene with its track");
            Engine.Run(1);
            InGameUIManager.instance.StartRace();
            Online.Until(() => GameManager.IsRaceStart, 10, "the countdown");
            if (started != null) started();
            // LapsInRace is read after the start, so a two-lap track is driven twice.
            for (int lap = 0; lap < GameManager.LapsInRace; lap++)
                RaceTests.DriveLap();
            Assert.True(GameManager.IsRaceFinish);
        }

        static void BackToCareer()
        {
            InGameUIManager.instance.BackToMenuButton();
            // Waiting on the window as well as the scene means the next marker search runs on the
            // career map.
            Online.Until(() => GameManager.CurrentScene == Enums.Scene.MenuScene && GameManager.CurrentWindow == Enums.Window.CareerMenu, 15, "the career map");
            Engine.Run(0.5f);
        }

        /// <summary>Races the last track of the tour that has no tier yet: its marker on the map, the race button, the race.</summary>
        static TourMapPreview RaceTourTrack()
        {
            // A raced track gets a PlayerTier, so each call picks another track. With every track
            // tiered, Last throws, which is why the boss loop calls FinishTour first in that case.
            TourMapPreview track = OnlineTrackHandler.OnlineTracks.Last(t => t.PlayerTier == null);
            Markers().First(m => m.MapPreview == track).Button.onClick.Invoke();
            Object.FindObjectOfType<RaceInfoDialog>().OnRaceButtonPressed();
            UIManager.instance.StartGame();
            Race();
            // Waits until the server store holds this player's best on the track, so the tier is
            // set before the map is checked.
            Online.Until(() => global::Server.Store.Best(RaceCentralClient.CurrentPlayer.Id, track.MapData.Id, 0, null) != null, 10, "the tour score");
            BackToCareer();
            return track;
        }

        /// <summary>A finished tour opens its finish dialog on the career map; finishing it posts the tour and pays.</summary>
        static void FinishTour()
        {
            TourFinishDialog finish = UIManager.instance.GetMenu<CareerMenu>().GetDialog<TourFinishDialog>();
            Online.Until(() => finish.gameObject.activeSelf, 5, "the finish dialog");
            // The expected reward is parsed from the dialog's coin text, and Tours is read first
            // so the post shows as exactly one more.
            int tours = Stored.Tours, coins = PlayerProgression.Coins, reward = int.Parse(finish.CoinTextField.text);
            ActiveTourData tour = PlayerProgression.ActiveTour;
            finish.OnFinishTourButtonClicked();
            // The reference comparison shows that the client holds a newly drawn tour set, not the
            // one just finished.
            Online.Until(() => Stored.Tours == tours + 1 && PlayerProgression.ActiveTour != null && PlayerProgression.ActiveTour != tour, 10, "the tour posted and a new one");
            Online.Until(() => PlayerProgression.Coins == coins + reward && Stored.P.Coins == coins + reward, 5, "the finish reward");
        }

        [Fact]
        public void ATourTrackIsRacedForItsTierThenTheTourIsLeftForANewOne()
        {
            CareerMenu career = Career();
            Assert.InRange(OnlineTrackHandler.NumOfTracks, 3, 5);
            Assert.All(OnlineTrackHandler.OnlineTracks, t => Assert.Contains(Markers(), m => m.MapPreview == t));

            int lp = Stored.P.LeaguePoints;
            TourMapPreview raced = RaceTourTrack();
            // The tier shown on the track's preview must equal the tier of the server's best
            // score.
            Assert.Equal(global::Server.Store.Best(RaceCentralClient.CurrentPlayer.Id, raced.MapData.Id, 0, null).Tier, (int?)raced.PlayerTier);
            Assert.True(Markers().First(m => m.MapPreview == raced).TierImage.gameObject.activeSelf);
            Assert.True(Stored.P.LeaguePoints > lp);

            // Leaving the next tour (from the info dialog, or the finish dialog if its tracks are all raced already).
            CareerTourTab tab = UIManager.instance.GetMenu<CareerMenu>().GetTab<CareerTourTab>();
            ActiveTourData left = PlayerProgression.ActiveTour;
            tab.OnTourInfoButtonClicked();
            TourInfoDialog info = UIManager.instance.GetMenu<CareerMenu>().GetDialog<TourInfoDialog>();
            if (info.gameObject.activeSelf) info.OnLeaveTourButtonClicked();
            else UIManager.instance.GetMenu<CareerMenu>().GetDialog<TourFinishDialog>().OnLeaveTourButtonClicked();
            // Answers the popup that the leave button raises with its true button.
            PopupManager.instance.HandleButtons(true);
            Online.Until(() => PlayerProgression.ActiveTour != null && PlayerProgression.ActiveTour != left, 10, "a new tour after leaving");
            Engine.Run(0.5f);
            Assert.All(OnlineTrackHandler.OnlineTracks, t => Assert.Contains(Markers(), m => m.MapPreview == t));
        }

        [Fact]
        public void ABeatenBossPaysItsRewardsAndUnlocksTheNextBoss()
        {
            Career();
            // The first boss opens from the first league rank on: the player earns it on the tour.
            while (PlayerProgression.GetCurrentLeagueRank < 1)
            {
                if (OnlineTrackHandler.instance.IsAllTracksTier()) FinishTour();
                else RaceTourTrack();
            }
            Assert.True(PlayerProgression.GetCurrentLeagueRank >= 1);
            // The expected boss is the lowest of 1 to 5 not yet beaten: with {1} beaten it is 2,
            // so the map must be boss-2 and the next join dialog must read "Boss 3".
            int boss = Enumerable.Range(1, 5).First(i => !PlayerProgression.BeatedBosses.Contains(i));

            // Boss markers are those without a map preview; the first active one is the boss now
            // open.
            Markers().First(m => m.MapPreview == null && m.gameObject.activeSelf).Button.onClick.Invoke();
            BossJoinDialog join = UIDialogManager.instance.GetDialog<BossJoinDialog>();
            Assert.True(join.gameObject.activeSelf && join.JoinButton.interactable);
            join.OnJoinButtonClicked();
            Online.Until(() => GameManager.CurrentWindow == Enums.Window.GarageMenu, 10, "the boss map and the garage");
            Assert.Equal("boss-" + boss, BossManager.Instance.SelectedBoss.BossMap.Id);

            // The reward is read before the race, since beating the boss changes the league
            // multiplier that GetRewardWithMultiplier may use.
            int coins = PlayerProgression.Coins, reward = BossManager.Instance.SelectedBoss.GetRewardWithMultiplier;
            UIManager.instance.StartGame();
            Race(() =>
            {
                // The boss races as its ghost car, driving its recording.
                Engine.Run(1.5f);
                RaceTests.OnRecording(GameObject.Find("GhostCar(Clone)").transform, RaceTests.Recording(BossManager.Instance.SelectedBoss.BossGhost.Data));
            });
            // LeagueReward is indexed by the boss number itself, while BOSSCARS below is indexed
            // from zero, hence boss - 1.
            Online.Until(() => Stored.Bosses.Contains(boss) && PlayerProgression.MultiplierData.LeagueMultiplier == Constants.LeagueReward[boss], 10, "the beaten boss posted");
            Assert.Contains(boss, PlayerProgression.BeatedBosses);
            Assert.Contains(PlayerProgression.PurchasedCars, c => c.Code == Constants.BOSSCARS[boss - 1]);
            Online.Until(() => Stored.P.Coins == coins + reward, 5, "the boss coins");

            BackToCareer();
            Markers().First(m => m.MapPreview == null && m.gameObject.activeSelf).Button.onClick.Invoke();
            Assert.Equal("Boss " + (boss + 1), UIDialogManager.instance.GetDialog<BossJoinDialog>().BossNameText.text);
        }
    }
}

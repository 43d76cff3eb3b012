using System.Collections.Generic;
using System.Linq;
using RaceCentral;
using RaceCentral.Azure.Models;
using RaceCentral.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TutorialTests
    {
        static readonly string[] Flags = { "TUTORIAL_STARTED", "TUTORIAL_DONE", "TUTORIAL_STAGE", "TUTORIAL_STEP", "TUTORIAL_SINGLE_STAGE", "TUTORIAL_SINGLE_STEP",
            "TUTORIAL_TRACKEDITOR_DONE", "KEY_TUTORIAL_TOUR_PROGRESS_DONE", "KEY_TUTORIAL_GARAGE_DONE", "KEY_TUTORIAL_MYTRACKS_DONE",
            "KEY_A_TUTORIAL_TOUR_DONE", "KEY_B_TUTORIAL_TOUR_DONE", "KEY_C_TUTORIAL_TOUR_DONE" };

        /// <summary>
        /// A player who has not done the tutorial (its flags cleared) gets the tutorial from the InitScene; the menu's
        /// loading takes tutorial tour A and the tutorial track from Resources; "Tap to continue" starts the tutorial
        /// race; its claim button, the career map and the garage's race button lead through the forced stages to Done;
        /// the first tutorial tour track is raced offline against the ghosts shipped with the game and gets its tier.
        /// The shared run's post-tutorial player (flags, tour, quest log) is put back afterwards.
        /// </summary>
        [Fact]
        public void FreshPlayerIsLedThroughTheTutorialRaceStagesAndTutorialTour()
        {
            Online.InMenu();
            Online.Until(() => PlayerProgression.ActiveTour != null, 10, "the player's tour");
            Dictionary<string, int> flags = Flags.ToDictionary(k => k, k => PlayerPrefs.GetInt(k));
            ActiveTourData tour = PlayerProgression.ActiveTour;
            LocalQuestLogData quests = PlayerProgression.QuestDatas;
            bool questsInitialized = QuestManager.Initialized;
            HashSet<GameObject> before = new HashSet<GameObject>(Object.FindObjectsOfType<Component>().Select(c => c.gameObject));
            try
            {
                foreach (string k in Flags) PlayerPrefs.DeleteKey(k);
                GameManager.LoadScene("InitScene", true);
                Online.Until(() => TutorialManager.instance != null, 5, "the tutorial object");
                // The InitScene's managers are there already: only its tutorial object is kept.
                foreach (Component c in Object.FindObjectsOfType<Component>().Where(c => c.transform.parent == null && !before.Contains(c.gameObject) && !c.GetComponent<TutorialManager>()))
                    Object.Destroy(c.gameObject);

                // A fresh install has no tour yet: the menu's loading takes tutorial tour A and the tutorial track.
                PlayerProgression.ActiveTour = null;
                int loads = Game.Loaded.Count;
                RaceCentralClient.Instance.SoftReset();
                Online.Until(() => Game.Loaded.Count > loads && Object.FindObjectOfType<StartManager>().IsReady, 10, "the menu's loading");
                Assert.Equal(new[] { "tutorial-a1", "tutorial-a2", "tutorial-a3" }, PlayerProgression.ActiveTour.MapIds);
                Assert.Equal("tutorial-track", BossManager.Instance.SelectedBoss.BossMap.Id);

                // Tap to continue: the tutorial race against the tutorial ghost.
                UIManager.instance.ToggleGameStartingState();
                Online.Until(() => GameManager.CurrentScene == Enums.Scene.GameScene && TrackManager.instance != null && TrackManager.instance.CheckPoints.Count > 0, 15, "the tutorial race");
                Assert.Equal(Enums.GameModes.Tutorial, GameManager.CurrentGameMode);
                Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_STARTED"));
                Engine.Run(1);
                InGameUIManager.instance.StartRace();
                Online.Until(() => GameManager.IsRaceStart, 6, "the countdown");
                Engine.Run(1.5f);
                RaceTests.OnRecording(GameObject.Find("GhostCar(Clone)").transform, RaceTests.Recording(BossManager.Instance.SelectedBoss.BossGhost.Data));
                for (int lap = 0; lap < GameManager.LapsInRace; lap++) RaceTests.DriveLap();
                BossResultPanel result = InGameUIManager.instance.HighscoreDialog.BossResultPanel.GetComponent<BossResultPanel>();
                Online.Until(() => result.gameObject.activeInHierarchy, 10, "the tutorial result");
                result.ClaimButton.GetComponent<Button>().onClick.Invoke();
                Assert.Equal(TutorialManager.ForcedTutorialStages.Tour, TutorialManager.CurrentForcedStage);
                result.OnClaimButtonClicked();
                Online.Until(() => GameManager.CurrentScene == Enums.Scene.MenuScene && UIManager.instance != null, 10, "back to the menu");
                Engine.Run(1);

                // The Tour stage: main menu, career map, the first tutorial tour track, the tutorial's tap, the garage's race button.
                UIManager.instance.ToggleMainMenu();
                Assert.Equal(1, TutorialManager.ForcedStep);
                UIManager.instance.ToggleCareerMenu();
                Assert.Equal(2, TutorialManager.ForcedStep);
                UIManager.instance.GetMenu<CareerMenu>().OpenRaceInfoDialog(OnlineTrackHandler.OnlineTracks[0]);
                RaceInfoDialog info = Object.FindObjectOfType<RaceInfoDialog>();
                info.CheckTutorial();
                info.OnRaceButtonPressed();
                TutorialManager.instance.OnForcedTutorialButtonClicked();
                UIManager.instance.GetMenu<GarageMenu>().RaceButton.GetComponent<Button>().onClick.Invoke();
                Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_DONE"));
                Assert.Equal(TutorialManager.ForcedTutorialStages.Done, TutorialManager.CurrentForcedStage);

                // Tutorial tour A's first race, offline: the competitors are the shipped ghosts, the tier is given locally.
                UIManager.instance.StartGame();
                Online.Until(() => GameManager.CurrentScene == Enums.Scene.GameScene && TrackManager.instance != null && OnlineTrackHandler.TourTierScores.Count == 3, 15, "the tutorial tour race");
                Assert.Equal(new[] { 44f, 48.4f, 55f }, OnlineTrackHandler.TourTierScores);
                Engine.Run(1);
                InGameUIManager.instance.StartRace();
                Online.Until(() => GameManager.IsRaceStart, 6, "the countdown");
                for (int lap = 0; lap < GameManager.LapsInRace; lap++) RaceTests.DriveLap();
                Online.Until(() => OnlineTrackHandler.OnlineTracks[0].PlayerTier != null, 10, "the tier");
                Assert.Equal(RewardTier.First, OnlineTrackHandler.OnlineTracks[0].PlayerTier);
            }
            finally
            {
                foreach (var kv in flags) PlayerPrefs.SetInt(kv.Key, kv.Value);
                if (TutorialManager.instance != null) Object.Destroy(TutorialManager.instance.gameObject);
                PlayerProgression.ActiveTour = tour;
                RaceCentral.System.DataUtils.SaveCareerData();
                PlayerProgression.QuestDatas = quests;
                QuestManager.Initialized = questsInitialized;
                Engine.Run(0.1f);
            }
        }
    }
}

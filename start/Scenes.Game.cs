// The GameScene's content: the race's managers, the player's car "Car1", the track builder, the in-game UI, and
// the block sets in Resources that TrackManager builds the track from (GameManager.Track arrays).
using Bellaria.GhostSystem;
using RaceCentral.UI;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        static partial void Game(SceneContent s)
        {
            Race(s);
            s.Add<TransitionDialog>(null, false);
            s.Add<GameManagerBackendHandler>();
            s.Add<EventBackendHandler>();
            QuestManager quests = s.Add<QuestManager>();
            quests.TutorialQuestItem = TutorialQuestItem();
            quests.QuestItem = QuestItem();
            s.Add<OnlineTrackHandler>();
            s.Add<CupManager>();
            s.Add<EventManager>();
            s.Add<BossManager>().Bosses = Bosses();
            s.Add<UIDialogManager>();
            s.Add<RetryDialog>(null, false);
            s.Add<TicketConvertDialog>(null, false);
            s.Add<PopupManager>();
            s.Add<ErrorManager>();
            s.Add<ProgressionHandler>();
            s.Add<LevelUpDialog>(null, false);
            s.Add<AvatarManager>();
            // A beaten boss is posted from the race, and the mode it unlocks queued as a dialog.
            s.Add<BossBackendHandler>();
            s.Add<ContentUnlockedDialog>(null, false);
        }

        /// <summary>
        /// A race on the track in GameManager's arrays: GameManager (its Start builds the track), the track builder,
        /// the player's car, cameras and the in-game UI. The GameScene and the editor's test scene both hold it.
        /// </summary>
        public static void Race(SceneContent s)
        {
            BlockSets();
            GameManager gm = s.Add<GameManager>(RaceCentral.Enums.GAMEMANAGER);
            s.On<CarControl>(gm);
            s.On<AiCars>(gm);

            TrackManager track = s.Add<TrackManager>();
            s.On<trackChecker>(track);
            s.On<Block3dModelsControl>(track);
            s.On<ModelHandler>(track);

            PlayerControl car = s.Add<PlayerControl>("Car1");
            s.On<Rigidbody2D>(car);
            s.On<CarManager>(car);
            s.On<CarValuesHandler>(car);
            s.On<CarFXHandler>(car);
            s.On<GhostManager>(car).GhostCarPrefab = Engine.Asset("GhostCar");
            // The car's heading and side points, ahead of and beside it, and its triggers.
            new GameObject("LookPoint").transform.SetParent(car.transform, false);
            car.transform.Find("LookPoint").localPosition = Vector3.right;
            new GameObject("SidePoint").transform.SetParent(car.transform, false);
            car.transform.Find("SidePoint").localPosition = Vector3.up;
            foreach (string point in new[] { "frontLeftTrigger", "frontRightTrigger", "CarVelocityPoint" })
                new GameObject(point).transform.SetParent(car.transform, false);
            s.Add<CarBodyEffects>(null, true, car.transform);
            // The car's particle effects, bound by name in PlayerControl.setUp.
            foreach (string effect in new[] { "TyreSmokeR", "TyreSmokeL", "SandEffect", "SparkL", "SparkR", "SandJump", "SandLandL", "SandLandR", "GrassEffect",
                "GravelEffect", "Gravel-dustDriftL", "Gravel-dustDriftR", "Snow-dustDriftL", "Snow-dustDriftR", "SnowEffect", "SnowBigEffect", "OffRoadHIT", "GraveSandEffect" })
                s.Add<ParticleSystem>(effect, true, car.transform);

            Camera play = s.Add<Camera>("PlayCamera");
            play.tag = "MainCamera";
            s.On<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>(play);
            s.On<SmoothCameraControl>(play);
            Camera tracking = s.Add<Camera>("TrackingCamera");
            s.On<TrackingCameraControl>(tracking);

            InGameUIManager ui = s.Add<InGameUIManager>();
            ui.PlayCamera = play;
            ui.TrackingCamera = tracking;
            ui.GUICamera = s.Add<Camera>("GUICamera");
            RaceStartUI start = s.Add<RaceStartUI>(null, false, ui.transform);
            ui.RaceStartDialog = start.gameObject;
            start.TourStartPanel = s.Add<TourStartPanel>(null, false, start.transform).gameObject;
            s.On<OfflineTourData>(start.TourStartPanel.GetComponent<TourStartPanel>());
            start.CupStartPanel = s.Add<CupStartPanel>(null, false, start.transform).gameObject;
            start.EventStartPanel = s.Add<EventStartPanel>(null, false, start.transform).gameObject;
            start.BossStartPanel = s.Add<BossStartPanel>(null, false, start.transform).gameObject;
            start.MyTracksPanel = s.Add<MyTrackStartPanel>(null, false, start.transform).gameObject;
            start.TrackSendPanel = s.Add<TrackSendStartPanel>(null, false, start.transform).gameObject;
            ui.HighscoreDialog = s.Add<HighscoreDialog>(null, false, ui.transform);
            ui.RaceOverDialog = ui.HighscoreDialog.gameObject;
            ui.HighscoreDialog.BossResultPanel = BossResult(s, ui.HighscoreDialog);
            s.Add<RatePanel>(null, true, ui.HighscoreDialog.transform);

            s.Add<RaceCountdown>();
            s.Add<GameSoundManager>();
            s.Add<FXHandler>();
            s.On<MeshRenderer>(s.Add<BFSSkybox>());
            s.Add<CheckIngameInput>();
            s.Add<MiniMapHandler>();
        }

        /// <summary>
        /// The block sets in Resources (track_blocks/...): one prefab per block number, each with the "CheckPoint"
        /// trigger that TrackManager orders the laps by; the start line block (2) also carries the "Finishline".
        /// </summary>
        public static void BlockSets()
        {
            foreach (string set in new[] { "AsphaltBlocks", "GravelBlocks", "GraveBlocks", "WinterBlocks", "DecorationBlocks" })
            {
                GameObject prefab = Resources.Load<GameObject>("track_blocks/" + set);
                if (prefab.GetComponent<RaceCentral.Blocks.BlockModels>().Blocks.Count > 0) continue;
                for (int n = 0; n < 64; n++)
                {
                    GameObject block = Engine.Asset(set + n);
                    Trigger("CheckPoint", "checkPoint", block);
                    if (n == 2) Trigger("Finishline", "Untagged", block);
                    prefab.GetComponent<RaceCentral.Blocks.BlockModels>().Blocks.Add(block);
                }
            }
        }

        static void Trigger(string name, string tag, GameObject block)
        {
            GameObject trigger = Engine.Asset(name);
            trigger.tag = tag;
            trigger.AddComponent<BoxCollider2D>().isTrigger = true;
            trigger.transform.SetParent(block.transform, false);
        }
    }
}

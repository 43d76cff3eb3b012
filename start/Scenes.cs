// The scenes' content: the objects each scene's code expects, created as the engine would load them.
using RaceCentral.UI;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        public static void Build(string scene)
        {
            SceneContent s = new SceneContent();
            switch (scene)
            {
                case "SplashScene":
                    s.Add<SplashScene>();
                    break;
                case "InitScene":
                    Init(s);
                    break;
                case "PreloaderScene":
                    s.Add<Preloader>();
                    break;
                case "MenuScene":
                    Menu(s);
                    break;
                case "GameScene":
                    Game(s);
                    break;
                case "TrackEditorScene":
                    TrackEditor(s);
                    break;
                case "TrackTestScene":
                    TrackTest(s);
                    break;
            }
            s.Wire();
        }

        static partial void Game(SceneContent s);
        static partial void TrackEditor(SceneContent s);
        static partial void TrackTest(SceneContent s);

        // Loaded once, additively: the managers that live on across scenes, and the tutorial prefab.
        static void Init(SceneContent s)
        {
            s.Add<InitScene>().TutorialObject = s.Prefab<TutorialManager>();
            s.Add<AsyncHandler>();
            s.Add<MenuNavigationUIManager>();
            s.On<CanvasGroup>(s.Add<TransitionManager>());
            s.Add<Bellaria.Localization.BellariaLanguageManager>();
            s.Add<Bellaria.AdsSystem.AdsSystem>();
            s.Add<Bellaria.Facebook.FacebookUtil>();
            // The hub connection made at login and the Google Play sign-in live on with MobileApp, across scenes.
            s.On<Bellaria.GameServices.BellariaGameService>(s.On<Bellaria.Azure.SignalR>(s.Add<Bellaria.Azure.MobileApp>()));
            s.Add<BulletTime>();
        }

        static void Menu(SceneContent s)
        {
            CarValues();
            // StartManager first: its Start makes the GameManager that UIManager's Start uses on a return from a race.
            GameObject gameManager = s.Prefab<GameManager>();
            s.On<CarControl>(gameManager.GetComponent<GameManager>());
            s.Add<StartManager>().GameManagerPrefab = gameManager;
            s.Add<UIManager>();
            s.Add<UIDialogManager>();
            s.Add<PopupManager>();
            s.Add<RaceCentralClient>();
            s.Add<RaceCentral.Azure.LoginManager>();
            s.Add<ErrorManager>();
            s.Add<MenuSoundManager>();
            QuestManager quests = s.Add<QuestManager>();
            quests.TutorialQuestItem = TutorialQuestItem();
            quests.QuestItem = QuestItem();
            s.Add<GameManagerBackendHandler>();
            s.Add<UIManagerBackendHandler>();
            s.Add<CupBackendHandler>();
            s.Add<EventBackendHandler>();
            s.Add<RaceCentral.System.TutorialBackendHandler>();
            s.Add<BossBackendHandler>();
            s.Add<CupManager>();
            s.Add<EventManager>();
            s.Add<BossManager>().Bosses = Bosses();
            TeamAvatars(s, s.Add<AvatarManager>());
            s.Add<OnlineTrackHandler>();
            s.Add<Bellaria.IAP.Purchaser>();
            s.Add<TopBarUI>();
            s.Add<FacebookConnect>();
            s.Add<CarSelectHandler>();
            s.Add<TuningManager>();
            s.Add<ProgressionHandler>();
            s.Add<GaragePreviewHandler>();
            s.Add<CarPreviewHandler>();
            s.Add<AvatarSelector>();
            foreach (RaceCentral.Enums.Popup type in System.Enum.GetValues(typeof(RaceCentral.Enums.Popup)))
                s.Add<Popup>(type + "Popup", false).Type = type;
            StartMenu start = s.Add<StartMenu>();
            // Its label's text is the language data's, as the scene's static labels are.
            start.TextTapToContinue = Engine.Blank("TextTapToContinue", start.transform).GetComponent<UnityEngine.UI.Text>();
            s.On<SmartLocalization.Editor.LocalizedText>(start.TextTapToContinue).localizedKey = "StartScreen.TapToContinue";
            // The career map's marker spots (CareerTourTab.AllMapMarkerPositions, BossMapMarkerPositions).
            for (int i = 0; i < 8; i++) s.Add<RectTransform>("MapMarkerPosition" + i);
            MyTracks(s);
            s.On<CarStatBars>(s.Add<GarageMenu>(null, false));
            s.AddAll<BaseMenu>(false);
            s.AddAll<BaseTab>(false);
            foreach (RaceCentral.Enums.ShopBundles bundle in System.Enum.GetValues(typeof(RaceCentral.Enums.ShopBundles)))
                s.Prefab<ShopBundleItem>(bundle + "Bundle").GetComponent<ShopBundleItem>().BundleType = bundle;
            // The tour track's info dialog finds its border by name.
            s.Add<UnityEngine.UI.Image>("TrackInfoPanel", true, s.Add<RaceInfoDialog>(null, false).transform);
            s.AddAll<BaseMenuDialog>(false);
            s.AddAll<BaseDialog>(false);
        }
    }
}

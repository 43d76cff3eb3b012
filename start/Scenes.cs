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
            s.Add<TransitionManager>();
            s.Add<Bellaria.Localization.BellariaLanguageManager>();
            s.Add<Bellaria.AdsSystem.AdsSystem>();
            s.Add<Bellaria.Facebook.FacebookUtil>();
            s.Add<Bellaria.Azure.MobileApp>();
            s.Add<BulletTime>();
        }

        static void Menu(SceneContent s)
        {
            s.Add<UIManager>();
            s.Add<UIDialogManager>();
            s.Add<PopupManager>();
            s.Add<StartManager>().GameManagerPrefab = s.Prefab<GameManager>();
            s.Add<RaceCentralClient>();
            s.Add<RaceCentral.Azure.LoginManager>();
            s.Add<Bellaria.Azure.SignalR>();
            s.Add<ErrorManager>();
            s.Add<MenuSoundManager>();
            s.Add<QuestManager>();
            s.Add<GameManagerBackendHandler>();
            s.Add<UIManagerBackendHandler>();
            s.Add<CupBackendHandler>();
            s.Add<EventBackendHandler>();
            s.Add<RaceCentral.System.TutorialBackendHandler>();
            s.Add<BossBackendHandler>();
            s.Add<CupManager>();
            s.Add<EventManager>();
            s.Add<BossManager>();
            s.Add<AvatarManager>();
            s.Add<OnlineTrackHandler>();
            s.Add<Bellaria.IAP.Purchaser>();
            s.Add<Bellaria.GameServices.BellariaGameService>();
            s.Add<TopBarUI>();
            foreach (RaceCentral.Enums.Popup type in System.Enum.GetValues(typeof(RaceCentral.Enums.Popup)))
                s.Add<Popup>(type + "Popup", false).Type = type;
            s.Add<StartMenu>();
            s.AddAll<BaseMenu>(false);
            s.AddAll<BaseMenuDialog>(false);
            s.AddAll<BaseDialog>(false);
        }
    }
}

// Assets the menu's scripts read their items from: the cars' values in Resources ("CarValuesPrefab"), one Car per
// code of the showroom order (Constants.CARORDER), its class from its code; QuestManager's tutorial quests, one
// per TutorialQuestType, handed out in that order; and the team avatars, the team tab's preview showing the first.
using System.Linq;
using RaceCentral.UI;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        public static void CarValues()
        {
            GameObject prefab = Resources.Load<GameObject>("CarValuesPrefab");
            if (prefab.GetComponentsInChildren<Car>(true).Length > 0) return;
            foreach (string code in Constants.CARORDER)
            {
                Car car = Engine.Asset(code).AddComponent<Car>();
                car.CarCode = car.CarName = code;
                car.CarClass = code.StartsWith("Street") ? CarClass.Street : code.StartsWith("Rally") ? CarClass.Rally : CarClass.Race;
                car.BossCar = Constants.BOSSCARS.Contains(code);
                // Values chosen (the prefab's own are not in the code): price rising with the showroom order, skin 1 for coins, 2 for tickets.
                int i = System.Array.IndexOf(Constants.CARORDER, code);
                car.CarPrice = 1000 * i * i;
                car.SkinPrices = new[] { Vector2.zero, new Vector2(500, 0), new Vector2(0, 5), new Vector2(2000, 0) };
                // Upgrades: the first level 250 coins for a street car, 500 rally, 1000 race; each next level half as dear again.
                car.TopSpeedUpgradeStartPrice = car.GripUpgradeStartPrice = car.TurnUpgradeStartPrice = 250 << (int)car.CarClass;
                car.TopSpeedUpgradeTimer = car.GripUpgradeTimer = car.TurnUpgradeTimer = 1.5f;
                car.CarBody = Engine.Asset(code + "Body");
                car.transform.SetParent(prefab.transform, false);
            }
        }

        /// <summary>The team avatars' art; the team tab's avatar preview shows the first, as the scene's image does.</summary>
        static void TeamAvatars(SceneContent s, AvatarManager avatars)
        {
            avatars.TeamAvatars = Enumerable.Range(0, 8).Select(i => new Sprite { name = "TeamAvatar" + i }).ToArray();
            TeamAvatarSelector selector = s.Add<TeamAvatarSelector>(null, true, s.Add<TeamEditTab>(null, false).transform);
            selector.AvatarPreviewImage = Engine.Blank("AvatarPreviewImage", selector.transform).GetComponent<UnityEngine.UI.Image>();
            selector.AvatarPreviewImage.sprite = avatars.TeamAvatars[0];
        }

        static GameObject tutorialQuests;

        public static GameObject TutorialQuestItem()
        {
            if (tutorialQuests != null) return tutorialQuests;
            tutorialQuests = Engine.Asset("TutorialQuestItem");
            for (RaceCentral.Enums.TutorialQuestType t = 0; t < RaceCentral.Enums.TutorialQuestType.None; t++)
            {
                Quest quest = Engine.Asset("TutorialQuest" + t).AddComponent<Quest>();
                quest.QuestId = 100 + (int)t;
                quest.Type = RaceCentral.Enums.QuestType.Tutorial;
                quest.TutorialQuest = t;
                quest.TargetValue = 1;
                quest.transform.SetParent(tutorialQuests.transform, false);
            }
            return tutorialQuests;
        }
    }
}

// Assets the menu's scripts read their items from: the cars' values in Resources ("CarValuesPrefab"), one Car per
// code of the showroom order (Constants.CARORDER), its class from its code; and QuestManager's tutorial quests, one
// per TutorialQuestType, handed out in that order.
using System.Linq;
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
                car.CarBody = Engine.Asset(code + "Body");
                car.transform.SetParent(prefab.transform, false);
            }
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

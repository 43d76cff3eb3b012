// The daily quests' templates (QuestManager.QuestItem, a prefab whose children carry Quest): one per quest type that the
// game's code checks (QuestChecker.QuestCheck's callers), the targets and reward cards chosen here, as the prefab's own are not in the code.
using RaceCentral;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        static GameObject dailyQuests;

        public static GameObject QuestItem()
        {
            if (dailyQuests != null) return dailyQuests;
            dailyQuests = Engine.Asset("QuestItem");
            foreach (Enums.QuestType t in new[] { Enums.QuestType.TourRace, Enums.QuestType.TourFinish, Enums.QuestType.TourStreak, Enums.QuestType.DriftInRace,
                Enums.QuestType.DriftContinuously, Enums.QuestType.Event, Enums.QuestType.CreateTrack })
            {
                Quest quest = Engine.Asset("Quest" + t).AddComponent<Quest>();
                quest.QuestId = 1 + (int)t;
                quest.Type = t;
                // Tour quests: a tier at or better than 2; drift quests: at least 500 points; tracks: any type.
                quest.TargetValue = t == Enums.QuestType.DriftInRace || t == Enums.QuestType.DriftContinuously ? 500 : t == Enums.QuestType.CreateTrack ? -1 : 2;
                quest.ProgressionTarget = t == Enums.QuestType.TourRace ? 3 : 1;
                quest.RewardCards = 2;
                quest.transform.SetParent(dailyQuests.transform, false);
            }
            return dailyQuests;
        }
    }
}

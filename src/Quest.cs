using UnityEngine;
using static RaceCentral.Enums;

/// <summary>
/// A quest template on the quest prefabs; QuestManager draws from these and logs a copy.
/// </summary>
public class Quest : MonoBehaviour
{
    public int QuestId;
    public QuestType Type;
    public TutorialQuestType TutorialQuest = TutorialQuestType.None;
    public int TargetValue;
    public int ProgressionTarget = 1;
    public int RewardCards = 1;

    public QuestData GetQuestData
    {
        get
        {
            return new QuestData
            {
                QuestId = QuestId,
                Type = Type,
                TutorialQuest = TutorialQuest,
                TargetValue = TargetValue,
                ProgressionTarget = ProgressionTarget,
                RewardCards = RewardCards
            };
        }
    }
}

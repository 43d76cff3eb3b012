using System;
using System.Collections.Generic;
using static RaceCentral.Enums;

/// <summary>
/// The player's quest log as saved on the device.
/// </summary>
[Serializable]
public class LocalQuestLogData
{
    public List<QuestData> QuestDatas = new List<QuestData>();
    public DateTime LastReceivedQuestDateTime;
    /// <summary>
    /// How many tutorial quests have been handed out so far.
    /// </summary>
    public int TutorialQuestsSet;
    public bool DailyRerollDone;
}

/// <summary>
/// One quest in the log. Each check the quest passes (QuestChecker) adds one to ProgressionValue;
/// the quest is complete when that reaches ProgressionTarget. TargetValue is what a check must
/// meet: the worst tier still counted for tour quests, the least drift points for drift quests,
/// the track type for track quests (-1 any).
/// </summary>
[Serializable]
public class QuestData
{
    public int QuestId;
    public QuestType Type;
    public TutorialQuestType TutorialQuest = TutorialQuestType.None;
    public int TargetValue;
    public int ProgressionTarget = 1;
    public int ProgressionValue;
    /// <summary>
    /// Number of reward cards drawn on completion.
    /// </summary>
    public int RewardCards;

    public bool IsComplete { get { return ProgressionValue >= ProgressionTarget; } }
}

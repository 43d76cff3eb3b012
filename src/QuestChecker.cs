using System.Linq;
using static RaceCentral.Enums;

/// <summary>
/// Checks game results against the quests in the log and advances the ones they satisfy.
/// </summary>
public class QuestChecker
{
    /// <summary>
    /// Tour quests count a tier (0 = win) at or better than their TargetValue, drift quests at
    /// least TargetValue points, track quests a track of type TargetValue (-1 any); other quests
    /// count every check. A tour streak quest starts over on a tier that does not count.
    /// </summary>
    public void QuestCheck(QuestType type, int value)
    {
        foreach (QuestData quest in QuestManager.ActiveQuestLog.QuestDatas.Where(x => x.Type == type && !x.IsComplete).ToList())
        {
            bool counts;
            switch (type)
            {
                case QuestType.TourRace:
                case QuestType.TourFinish:
                case QuestType.TourStreak:
                    counts = value <= quest.TargetValue;
                    break;
                case QuestType.DriftInRace:
                case QuestType.DriftContinuously:
                    counts = value >= quest.TargetValue;
                    break;
                case QuestType.CreateTrack:
                    counts = quest.TargetValue < 0 || value == quest.TargetValue;
                    break;
                default:
                    counts = true;
                    break;
            }

            if (counts)
                QuestManager.instance.UpdateQuestEvent(quest);
            else if (type == QuestType.TourStreak && quest.ProgressionValue > 0)
                QuestManager.instance.SetQuestProgressionValue(quest, 0);
        }
    }

    public void TutorialQuestCheck(TutorialQuestType type)
    {
        foreach (QuestData quest in QuestManager.ActiveQuestLog.QuestDatas.Where(x => x.Type == QuestType.Tutorial && x.TutorialQuest == type && !x.IsComplete).ToList())
        {
            QuestManager.instance.UpdateQuestEvent(quest);
        }
    }

    /// <summary>
    /// Tutorial quests are only handed out in order, never drawn; cup, event and track quests need
    /// those features unlocked.
    /// </summary>
    public bool IsQuestPossibleForPlayer(QuestData quest)
    {
        switch (quest.Type)
        {
            case QuestType.Tutorial:
                return false;
            case QuestType.Cup:
            case QuestType.CupFinish:
                return PlayerProgression.CurrentUserLevel >= RaceCentralClient.Config.CupUnlockLevel;
            case QuestType.Event:
                return PlayerProgression.CurrentUserLevel >= RaceCentralClient.Config.EventUnlockLevel;
            case QuestType.CreateTrack:
                return PlayerProgression.CurrentUserLevel >= RaceCentralClient.Config.TrackEditorUnlockLevel;
            default:
                return true;
        }
    }
}

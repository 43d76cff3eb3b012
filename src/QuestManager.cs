/*
 * Keeps a daily quest log of up to three quests in PlayerProgression.QuestDatas, filling it from
 * random quest templates or, for new players, from an ordered tutorial list. OnEnable subscribes
 * to OnQuestUpdate and requests network time. The result sets GlobalDateTimeNow and
 * DeviceTimeIsLegit, which the daily 16:00 reset checks depend on. Progress flows from
 * UpdateQuestEvent through OnQuestUpdate to UpdateQuest. StartQuestCompletion builds the reward
 * cards and, once the reward screen calls back, CompleteQuest removes the quest. Most log changes
 * are saved through DataUtils.SaveQuestData, while UpdateQuest only sets IsLogChange and leaves
 * the save to OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Bellaria;
using RaceCentral;
using RaceCentral.System;
using static RaceCentral.Enums;
using RaceCentral.UI;
using RaceCentral.Azure.Models;

public class QuestManager : MonoBehaviour
{
	private static QuestManager _instance;
	private const int MAX_QUEST_LOG_VALUE = 3;

	/// <summary>
	/// Children of this object supply the random quest templates, and children of TutorialQuestItem
	/// supply the tutorials in order. Both are fetched with GetComponentsInChildren on every
	/// access.
	/// </summary>
	public GameObject QuestItem;
	public GameObject TutorialQuestItem;
	public QuestChecker Checker = new QuestChecker();

	[HideInInspector]
	public bool IsLogChange;

	/// <summary>
	/// Set from TimeManager's network time query. It stays at its default value until the first
	/// query reports back.
	/// </summary>
	public static DateTime GlobalDateTimeNow;

	public static event QuestUpdateHandler OnQuestUpdate;

	public static event QuestLogHandler OnQuestLogRefresh;

	public static event QuestRerollHandler OnQuestReroll;

	public static event QuestFinishHandler OnQuestFinished;

	public static event QuestCompletionHandler OnQuestCompletion;

	public delegate void QuestUpdateHandler(QuestData data);
	public delegate void QuestLogHandler();
	public delegate void QuestRerollHandler(QuestData questData);
	public delegate void QuestFinishHandler(QuestData questData);
	public delegate void QuestCompletionHandler();

	private enum QuestResetMethod
	{
		OnePerDay,
		ReplaceCompleted,
		Reroll,
		FillLog
	}

	private QuestResetMethod currentResetMethod;

	public static QuestManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (QuestManager)FindObjectOfType(typeof(QuestManager));
			}
			
			return _instance;
		}
	}

	public static bool Initialized { get; set; }
	public static DateTime DateTimeNow
	{
		get
		{
			return DateTime.UtcNow;
		}
	}

	public static bool DeviceTimeIsLegit { get; set; }
	public static void CalculateTimeOffset()
	{
		// Device time counts as legitimate only when it lies strictly within ten minutes of the
		// network time in either direction. For example, network time 12:00 accepts device times
		// from 11:50 to 12:10, both ends excluded.
		if (GlobalDateTimeNow < DateTimeNow.AddMinutes(10) && GlobalDateTimeNow > DateTimeNow.AddMinutes(-10))
			DeviceTimeIsLegit = true;
		else
			DeviceTimeIsLegit = false;
	}

	/// <summary>
	/// The daily reset is at 16:00 on the UTC clock that DateTimeNow returns.
	/// </summary>
	public static TimeSpan DailyResetHours { get { return new TimeSpan(16, 0, 0); } }

	private Quest[] Quests { get { return QuestItem.GetComponentsInChildren<Quest>(); } }

	private int TutorialsSet { get { return PlayerProgression.QuestDatas.TutorialQuestsSet; } }

	private Quest[] TutorialQuests { get { return TutorialQuestItem.GetComponentsInChildren<Quest>(); } }

	public static LocalQuestLogData ActiveQuestLog
	{
		get
		{
			return PlayerProgression.QuestDatas;
		}
	}

	public static bool QuestLogFull
	{
		get
		{
			if (ActiveQuestLog.QuestDatas.Count >= MAX_QUEST_LOG_VALUE)
				return true;
			else
				return false;
		}
	}

	public bool QuestLogHasQuestType(QuestType type)
	{
		if (ActiveQuestLog.QuestDatas.Any(x => x.Type == type))
			return true;

		return false;
	}

	public bool AllQuestsCompleted
	{
		get
		{
			bool result = true;

			for (int i = 0; i < ActiveQuestLog.QuestDatas.Count; i++)
			{
				if (!ActiveQuestLog.QuestDatas[i].IsComplete)
				{
					result = false;
				}
			}

			return result;
		}


	}

	/// <summary>
	/// With the last quest received at 10:00, the check time is 16:00 that same day. If the last
	/// quest arrived at 18:00, the check time moves to 16:00 the next day. The player becomes
	/// eligible once the current time reaches the check time, and never while device time is not
	/// legitimate.
	/// </summary>
	public bool IsEligibleForNewQuests()
	{
		bool result = false;

		if (DeviceTimeIsLegit)
		{
			DateTime last = DateTimeNow;
			
			DateTime dateTimeToCheck = ActiveQuestLog.LastReceivedQuestDateTime.Date.Add(DailyResetHours);
			
			if (dateTimeToCheck < ActiveQuestLog.LastReceivedQuestDateTime)
				dateTimeToCheck = dateTimeToCheck.AddDays(1);
			
			if (ActiveQuestLog.LastReceivedQuestDateTime < dateTimeToCheck && last >= dateTimeToCheck)
				result = true;
		}

		return result;
	}

	public bool IsEligibleForReroll
	{
		get
		{
			bool result = false;
			
			// Uses network time and the time since the last login. Before today's reset, the
			// previous login must predate yesterday's reset. From the reset onward, both the
			// previous login and the last received quest must predate today's reset.
			DateTime now = GlobalDateTimeNow;
			DateTime dailyDateTime = now.Date.Add(DailyResetHours);
			DateTime previousLogin = now.Subtract(PlayerProgression.TimeSinceLastLogin);

			if (now < dailyDateTime)
			{
				if (previousLogin < dailyDateTime.AddDays(-1))
					result = true;
			}
			else if (now >= dailyDateTime)
			{
				if (previousLogin < dailyDateTime && ActiveQuestLog.LastReceivedQuestDateTime < dailyDateTime)
					result = true;
			}
			
			return result;
		}
	}
	void OnDestroy()
	{
		// UpdateQuest changes progress without saving, so the log is written here if any such
		// change happened.
		if (IsLogChange)
			DataUtils.SaveQuestData(PlayerProgression.QuestDatas);
	}

	void OnEnable()
	{
		OnQuestUpdate += OnQuestUpdatedEvent;
		TimeManager.OnTimeQueryDone += OnTimeQueryUpdated;
		// The time query is started after subscribing so that its result is not missed.
		TimeManager.Instance.InvokeQueryTimeFromNet();
	}

	void OnDisable()
	{
		TimeManager.OnTimeQueryDone -= OnTimeQueryUpdated;
		OnQuestUpdate -= OnQuestUpdatedEvent;
	}

	void OnApplicationFocus(bool hasFocus)
	{
	}

	void OnApplicationPause(bool pauseStatus)
	{
	}

	/// <summary>
	/// The static Initialized flag makes only the first call do anything until ResetQuests clears
	/// it. With no saved log, the normal path marks every tutorial as already set and fills the log
	/// with three random quests. The tutorial path fills the log from the tutorial list instead.
	/// With an existing log, both paths fall through to RefreshLog, but only the normal path passes
	/// true.
	/// </summary>
	public void Initialize(bool paramIsTutorial = false)
	{
		if (!paramIsTutorial)
		{
			if (!Initialized)
			{
				currentResetMethod = QuestResetMethod.FillLog;
				Initialized = true;
				
				if (ActiveQuestLog == null)
				{
					PlayerProgression.QuestDatas = new LocalQuestLogData();
					ActiveQuestLog.TutorialQuestsSet = TutorialQuests.Length;
					
					for (int i = 0; i < MAX_QUEST_LOG_VALUE; i++)
					{
						CreateQuest();
					}
					DataUtils.SaveQuestData(ActiveQuestLog);
				}
				else
				{
					RefreshLog(true);
				}
			}
		}
		else
		{
			if (!Initialized)
			{
				currentResetMethod = QuestResetMethod.FillLog;
				Initialized = true;

				if (ActiveQuestLog == null)
				{
					PlayerProgression.QuestDatas = new LocalQuestLogData();
					for (int i = 0; i < MAX_QUEST_LOG_VALUE; i++)
					{
						CreateTutorialQuest();
					}
					DataUtils.SaveQuestData(ActiveQuestLog);
				}
				else
				{
					RefreshLog(false);
				}
			}
	
		}
	}

	public void ResetQuests(bool isTutorial = false)
	{
		PlayerProgression.QuestDatas = null;
		Initialized = false;
		Initialize(isTutorial);
	}

	void CreateQuest()
	{
		if (ActiveQuestLog.QuestDatas.Count < MAX_QUEST_LOG_VALUE)
		{
			QuestData newQuest = RandomizeQuest();
			
			if (newQuest != null)
			{
				ActiveQuestLog.QuestDatas.Add(newQuest);
				ActiveQuestLog.LastReceivedQuestDateTime = DateTimeNow;
			}
		}
	}

	void CreateTutorialQuest()
	{
		if (ActiveQuestLog.QuestDatas.Count < MAX_QUEST_LOG_VALUE)
		{
			QuestData newQuest = GetNextTutorialQuest();
		
			if (newQuest != null)
			{
				ActiveQuestLog.QuestDatas.Add(newQuest);
				// TutorialQuestsSet is also the index GetNextTutorialQuest reads, so incrementing
				// it advances to the next tutorial.
				PlayerProgression.QuestDatas.TutorialQuestsSet++;
				ActiveQuestLog.LastReceivedQuestDateTime = DateTimeNow;
			}
		}
	}

	public void RerollQuest(QuestData quest)
	{
		QuestData questToSend = RandomizeQuest();
		// The daily reroll is consumed even when no replacement is found, in which case the
		// original quest stays in its slot.
		ActiveQuestLog.DailyRerollDone = true;
		
		int index = ActiveQuestLog.QuestDatas.IndexOf(quest);
		if (questToSend != null)
		{
			ActiveQuestLog.QuestDatas[index] = questToSend;
			ActiveQuestLog.LastReceivedQuestDateTime = DateTimeNow;
		}

		RefreshLog();

		if (OnQuestReroll != null)
			OnQuestReroll.Invoke(questToSend);
	}

	public void CompleteQuest(QuestData paramQuest)
	{
		// Listeners are notified before the quest is removed, so they still find it in the log. If
		// tutorials remain, the next one takes the freed slot.
		if (OnQuestFinished != null)
			OnQuestFinished.Invoke(paramQuest);

		ActiveQuestLog.QuestDatas.Remove(paramQuest);

		if (TutorialsSet >= TutorialQuests.Length)
			RefreshLog();
		else
		{
			CreateTutorialQuest();
			RefreshLog();
		}
	}

	public void RefreshLog(bool isLogin = false)
	{
		// Only a login refresh applies the reset method, and Initialize sets that method to
		// FillLog. Every call, login or not, raises OnQuestLogRefresh and saves the log.
		if (isLogin) 
		{
			switch (currentResetMethod)
			{
			case QuestResetMethod.OnePerDay:
				int questLogsExpired = GetPotentialNewQuestAmount();
				
				for (int i = 0; i < questLogsExpired; i++)
				{
					if (ActiveQuestLog.QuestDatas.Count < MAX_QUEST_LOG_VALUE)
						CreateQuest();
				}

				break;
			case QuestResetMethod.ReplaceCompleted:
				
				// Iterates over a copy so that completed quests can be removed from the log during
				// the loop.
				foreach (QuestData data in ActiveQuestLog.QuestDatas.ToList())
				{
					if (data.IsComplete)
					{
						ActiveQuestLog.QuestDatas.Remove(data);
						
						if (TutorialsSet > TutorialQuests.Length)
							CreateQuest();
						else
							CreateTutorialQuest();
					}
				}

				break;
			case QuestResetMethod.FillLog:

				// Tops the log up to three quests only once the daily reset has passed since the
				// last quest was received. The reroll is reset separately when the reroll window
				// opens on trusted device time.
				if (ActiveQuestLog.QuestDatas.Count < MAX_QUEST_LOG_VALUE && IsEligibleForNewQuests())
				{
					int questAmount = MAX_QUEST_LOG_VALUE - ActiveQuestLog.QuestDatas.Count;
					for (int i = 0; i < questAmount; i++)
					{
						CreateQuest();
						ResetRerolls();
					}
				}
				if (IsEligibleForReroll && DeviceTimeIsLegit)
				{
					ResetRerolls();
				}
			
				break;
			default:
				break;
			}
		}


		if (OnQuestLogRefresh != null)
			OnQuestLogRefresh.Invoke();
		DataUtils.SaveQuestData(ActiveQuestLog);
	}

	public void CheckLogForUpdates()
	{
		ResetTimeRefresh();
	}

	private void ResetRerolls()
	{
		ActiveQuestLog.DailyRerollDone = false;
	}

	public void UpdateQuest(QuestData paramData)
	{
		// A quest whose id is not in the log is ignored.
		int index = ActiveQuestLog.QuestDatas.FindIndex(x => x.QuestId == paramData.QuestId);
		// A quest whose id is not in the log is ignored here, and so is one that is already
		// complete.
		if (index < 0)
			return;
		
		if (!ActiveQuestLog.QuestDatas[index].IsComplete)
		{
			//Increment the progression value by one each update.
			if (!ActiveQuestLog.QuestDatas[index].IsComplete)
				ActiveQuestLog.QuestDatas[index].ProgressionValue++;

			// IsComplete is read again after the increment, so a completion counts toward
			// questsCompleted and raises OnQuestCompletion only on the update that makes it true.
			if (ActiveQuestLog.QuestDatas[index].IsComplete)
			{
				PlayerProgression.LocalPlayerStats.questsCompleted++;

				if (OnQuestCompletion != null)
				{
					OnQuestCompletion.Invoke();
				}
			}
			
			if (OnQuestLogRefresh != null)
				OnQuestLogRefresh.Invoke();
			
			IsLogChange = true;

		}
	}

	public void SetQuestProgressionValue(QuestData paramData, int paramValue)
	{
		// Writes the value directly and saves at once, unlike UpdateQuest, which defers saving.
		int index = ActiveQuestLog.QuestDatas.FindIndex(x => x.QuestId == paramData.QuestId);

		ActiveQuestLog.QuestDatas[index].ProgressionValue = paramValue;
		DataUtils.SaveQuestData(ActiveQuestLog);
	}

	void OnQuestUpdatedEvent(QuestData paramData)
	{
		if (QuestLogHasQuestType(paramData.Type))
		{
			UpdateQuest(paramData);
		}	
	}

	/// <summary>
	/// Keeps drawing random templates until one is possible for the player and its id is not
	/// already in the log.
	/// </summary>
	QuestData RandomizeQuest()
	{
		bool stillSearching = true;
		QuestData newQuestData = new QuestData();
		
		while (stillSearching == true)
		{
			newQuestData = Quests[UnityEngine.Random.Range(0, Quests.Length)].GetQuestData;
			
			if (Checker.IsQuestPossibleForPlayer(newQuestData) && !ActiveQuestLog.QuestDatas.Any(x => x.QuestId == newQuestData.QuestId))
				stillSearching = false;
		}
		
		return newQuestData;	
	}

	QuestData GetNextTutorialQuest()
	{
		QuestData newQuestData = new QuestData();
		// Reads the tutorial at index TutorialsSet, so callers must first check that index against
		// TutorialQuests.Length, as CompleteQuest does. Receiving a tutorial also marks the daily
		// reroll as used.
		newQuestData = TutorialQuests[TutorialsSet].GetQuestData;
		ActiveQuestLog.DailyRerollDone = true;

		return newQuestData;
	}

	/// <summary>
	/// Counts missed daily resets since the previous login, capped at three. It uses device time
	/// when that is legitimate and network time otherwise. For example, at 10:00 with the previous
	/// login 40 hours earlier, that login falls after 16:00 two days ago but before yesterday's
	/// 16:00, which gives 1. At 18:00, a login before today's 16:00 adds one only if
	/// IsEligibleForNewQuests also holds.
	/// </summary>
	int GetPotentialNewQuestAmount()
	{
		DateTime dateTimeNow;

		if (DeviceTimeIsLegit)
		{
			dateTimeNow = DateTime.UtcNow;
		}
		else
		{
			dateTimeNow = GlobalDateTimeNow;
		}

		int newQuests = 0;

		TimeSpan dailyResetHours = DailyResetHours;
		DateTime dailyDateTime = dateTimeNow.Date.Add(dailyResetHours);
		DateTime previousLogin = dateTimeNow.Subtract(PlayerProgression.TimeSinceLastLogin);
		TimeSpan playerTimeOfDay = dateTimeNow.TimeOfDay.Subtract(dailyResetHours);

		DateTime dateNow = dateTimeNow.Date;
		DateTime yesterDay = dateNow.AddDays(-1);
		DateTime twoDaysAgo = dateNow.AddDays(-2);
		DateTime threeDaysAgo = dateNow.AddDays(-3);
		
		if (playerTimeOfDay < TimeSpan.Zero)
		{
			if (previousLogin < yesterDay.Add(dailyResetHours))
			{
				newQuests++;
				if (previousLogin < twoDaysAgo.Add(dailyResetHours))
				{
					newQuests++;
					if (previousLogin < threeDaysAgo.Add(dailyResetHours))
					{
						newQuests++;
					}
				}
			}

		}
		else if (playerTimeOfDay >= TimeSpan.Zero)
		{
			if (previousLogin < dailyDateTime)
			{
				if (IsEligibleForNewQuests())
					newQuests++;
				if (previousLogin < yesterDay.Add(dailyResetHours))
				{
					newQuests++;
					if (previousLogin < twoDaysAgo.Add(dailyResetHours))
						newQuests++;
				}
			}

		}
		

		if (newQuests >= MAX_QUEST_LOG_VALUE)
			newQuests = MAX_QUEST_LOG_VALUE;

		// As a side effect, this also resets the daily reroll when the reroll window is open.
		if (IsEligibleForReroll && DeviceTimeIsLegit)
			ResetRerolls();

		return newQuests;
	}

	public void ResetTimeRefresh()
	{

		// Outside of login, OnePerDay adds at most one quest and FillLog tops the log up to three.
		// Both then go through a non-login RefreshLog, which only notifies listeners and saves.
		switch (currentResetMethod)
		{
		case QuestResetMethod.OnePerDay:

			if (ActiveQuestLog.QuestDatas.Count < MAX_QUEST_LOG_VALUE && IsEligibleForNewQuests())
			{
				CreateQuest();
				ResetRerolls();
			}
			
			break;
		case QuestResetMethod.ReplaceCompleted:

			break;
		case QuestResetMethod.FillLog:
			if (ActiveQuestLog.QuestDatas.Count < MAX_QUEST_LOG_VALUE && IsEligibleForNewQuests())
			{
				int questAmount = MAX_QUEST_LOG_VALUE - ActiveQuestLog.QuestDatas.Count;
				for (int i = 0; i < questAmount; i++)
				{
					CreateQuest();
					ResetRerolls();
				}
			}
			
			break;
		default:
			break;
		}

		RefreshLog();
	}

	/// <summary>
	/// Raises OnQuestUpdate. This manager's own handler passes the quest on to UpdateQuest only
	/// when a quest of the same type is in the log.
	/// </summary>
	public void UpdateQuestEvent(QuestData paramData)
	{
		if (OnQuestUpdate != null)
			OnQuestUpdate.Invoke(paramData);
	}

	void OnTimeQueryUpdated(DateTime newDateTimeNow)
	{
		GlobalDateTimeNow = newDateTimeNow;
		CalculateTimeOffset();
	}

	public void StartQuestCompletion(QuestData data)
	{
		ClientRewardData rewardData = new ClientRewardData();
		List<ClientCardData> cards = new List<ClientCardData>();

		if (data.Type == QuestType.Tutorial)
		{
			cards = GetTutorialQuestCards(data.TutorialQuest);
		}
		else
		{
			cards = RandomizeCards(data.RewardCards);
		}

		for (int i = 0; i < cards.Count; i++)
		{
			if (cards[i].Type == LevelRewardType.Tickets)
			{
				// Tickets are scaled only by RewardMultiplier, while money is also scaled by
				// LeagueMultiplier, and each product is truncated to an int. For example, 400
				// coins with multipliers 1.5 and 2 gives 1200, and 1 ticket times 1.5 gives 1. The
				// card amount is overwritten so the reward screen shows the scaled value.
				rewardData.Tickets += (int)(cards[i].Amount * PlayerProgression.MultiplierData.RewardMultiplier);
				cards[i].Amount = (int)(cards[i].Amount * PlayerProgression.MultiplierData.RewardMultiplier);
			}
			if (cards[i].Type == LevelRewardType.Money)
			{
				rewardData.Coins += (int)(cards[i].Amount * PlayerProgression.MultiplierData.RewardMultiplier * PlayerProgression.MultiplierData.LeagueMultiplier);
				cards[i].Amount = (int)(cards[i].Amount * PlayerProgression.MultiplierData.RewardMultiplier * PlayerProgression.MultiplierData.LeagueMultiplier);
			}
		}
		
		rewardData.Cards = cards;
		
		// The quest is completed only when the reward screen invokes this callback.
		UIDialogManager.instance.ToggleQuestRewards(RewardScreenTypes.Quest, rewardData, () => CompleteQuest(data));
	}

	public static List<ClientCardData> RandomizeCards(int cardAmount)
	{
		System.Random random = new System.Random();
		
		List<ClientCardData> cards = new List<ClientCardData>();
		
		for (int i = 0; i < cardAmount; i++)
		{
			// Next(1, 100) returns 1 to 99. That gives 24 values for a track block card, 25 for
			// tickets and 50 for money.
			int number = random.Next(1, 100);
			if (number < 25)
			{
				int amount = 2;
				int type = PlayerProgression.RandomTrackTheme();
				
				cards.Add(new ClientCardData { Type = LevelRewardType.TrackBlock, Amount = amount, TrackBlockType = type, TrackBlockNum = PlayerProgression.RandomTrackBlockNum(type) });
			}
			else if (number < 50)
			{
				int amount = random.Next(1, 2);
				
				cards.Add(new ClientCardData { Type = LevelRewardType.Tickets, Amount = amount });
			}
			else
			{
				int amount = (random.Next(300, 800).RoundOff(50));
				
				cards.Add(new ClientCardData { Type = LevelRewardType.Money, Amount = amount });
			}
		}

		return cards;
	}

	/// <summary>
	/// Tutorial rewards are fixed per tutorial type and are not randomized. A type without a case
	/// yields an empty card list.
	/// </summary>
	public static List<ClientCardData> GetTutorialQuestCards(TutorialQuestType paramType)
	{
		List<ClientCardData> cards = new List<ClientCardData>();

		switch (paramType)
		{
		case TutorialQuestType.TourFinish:
			cards.Add(new ClientCardData { Type = LevelRewardType.Tickets, Amount = 2 });
			break;
		case TutorialQuestType.CarUpgrade:
			cards.Add(new ClientCardData { Type = LevelRewardType.Tickets, Amount = 1 });
			break;
		case TutorialQuestType.GiveName:
			cards.Add(new ClientCardData { Type = LevelRewardType.Money, Amount = 500 });
			break;
		case TutorialQuestType.JoinTeam:
			cards.Add(new ClientCardData { Type = LevelRewardType.Tickets, Amount = 1 });
			break;
		case TutorialQuestType.CreateTrack:
			cards.Add(new ClientCardData { Type = LevelRewardType.Money, Amount = 500 });
			cards.Add(new ClientCardData { Type = LevelRewardType.Tickets, Amount = 1 });
			break;
		case TutorialQuestType.None:
			break;
		default:
			break;
		}

		return cards;
	}
}

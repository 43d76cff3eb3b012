/*
 * Turns level-up and league-up notifications from PlayerProgression into dialogs, bundle offers
 * and queued reward transactions. LevelUpListener is subscribed in Start and appends each level's
 * transaction to the static RewardTransactions list, and GiveRewards later applies and removes the
 * oldest one, so the two form a first-in, first-out queue. Each dialog is either shown at once or
 * handed to UIDialogManager's queue, depending on the current scene and whether another dialog or
 * popup is already open. The static LeveledUp and LeagueUp flags record that an event is waiting
 * to be handled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Bellaria.Localization;
using RaceCentral;
using static RaceCentralClient;
using RaceCentral.System;
using static RaceCentral.Enums;
using RaceCentral.UI;
using RaceCentral.Azure.Models;

public class ProgressionHandler : MonoBehaviour
{
	private static ProgressionHandler _instance;

	private LevelUpDialog levelUpDialog;

	public static bool LeveledUp = false;
	public static bool LeagueUp = false;

	private Scene currentScene;

	/// <summary>
	/// Lazily finds the scene's ProgressionHandler on first access and caches it, so later reads
	/// skip the scene search until the object is destroyed.
	/// </summary>
	public static ProgressionHandler instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (ProgressionHandler)FindObjectOfType(typeof(ProgressionHandler));
			}
			
			return _instance;
		}
	}

	public static List<StatsTransaction> RewardTransactions
	{ get; set; }

	void Start()
	{
		// The static list is replaced each time a handler starts, which drops any transactions
		// still queued from an earlier instance.
		RewardTransactions = new List<StatsTransaction>();

		PlayerProgression.LevelUpEvent += LevelUpListener;
	}

	void OnDisable()
	{
		PlayerProgression.LevelUpEvent -= LevelUpListener;
	}

	public void ResetLevel()
	{
		// Saved preferences and server-side stats are cleared before the local level is reset.
		DataUtils.ClearPlayerPrefs();
		UtilApi.ResetStats();
		PlayerProgression.ResetLevel();
	}

	/// <summary>
	/// The dialog's data is filled before any show-or-queue decision, so the level-up dialog holds
	/// the rewards whether it opens now or later.
	/// </summary>
	public void LevelUpListener(List<LevelReward> lr, StatsTransaction paramTransaction)
	{
		RewardTransactions.Add(paramTransaction);

		UIDialogManager.instance.GetDialog<LevelUpDialog>().SetLevelUpData(lr);
		
		// In the menu or track editor, the dialog opens immediately only when no other dialog and
		// no popup is open. In GameScene it is always queued so that it does not interrupt a race.
		if(GameManager.CurrentScene == Scene.MenuScene || GameManager.CurrentScene == Scene.TrackEditorScene)
		{
			if(UIDialogManager.instance.DialoguesOpen || PopupManager.instance.IsPopUpOpen)
			{
				UIDialogManager.instance.QueueLevelUpDialog();
			}
			else if(UIDialogManager.instance.DialoguesOpen && PopupManager.instance.IsPopUpOpen)
			{
				UIDialogManager.instance.QueueLevelUpDialog();
			}
			else
			{
				UIDialogManager.instance.ToggleLevelUp();
			}
		}
		else if(GameManager.CurrentScene == Scene.GameScene)
		{
			UIDialogManager.instance.QueueLevelUpDialog();
		}
		
		if(PlayerProgression.CurrentUserLevel == Config.TrackEditorUnlockLevel)
		{
			UIDialogManager.instance.QueueUnlockContentDialog(BellariaLanguageManager.GetText("UI.TrackEditorUnlocked"), GameModes.TrackEditor, () => ContentUnlockCallback(MenuTabTypes.Tracks));
		}
		
		// The beginner bundle is offered only on reaching level 5 while it is active and current.
		// Its start time is stamped and career data saved at once so the offer's timer persists.
		if(PlayerProgression.CurrentUserLevel == 5 && PlayerProgression.ShopBeginnerBundleActive && PlayerProgression.GetCurrentBundle == ShopBundles.Beginner)
		{
			UIDialogManager.instance.QueueBundleDialog(ShopBundles.Beginner);
			PlayerProgression.BundleStartDateTime = DateTime.UtcNow;
			DataUtils.SaveCareerData();
		}

		LeveledUp = true;
	}

	public void ContentUnlockCallback(MenuTabTypes menuTab)
	{
	}

	public void LeagueUpListener(int newLp, int previousLeagueRank)
	{
		// LeagueUp is recomputed on every call. For example, newLp mapping to rank 3 with
		// previousLeagueRank 2 sets it true, and an equal or lower rank leaves it false.
		LeagueUp = false;

		if(PlayerProgression.GetLeagueRank(newLp) > previousLeagueRank)
		{
			PlayerProgression.LeagueTrackPublish = false;
			DataUtils.SavePlayerData();

			if(GameManager.CurrentGameMode == GameModes.Tour && GameManager.CurrentWindow == Window.CareerMenu)
			{
				UIManager.instance.GetMenu<CareerMenu>().GetTab<CareerTourTab>().InitializeBossProgress();
			}

			LeagueUp = true;
		}

		// Each league reached marks every lower bundle key as shown in PlayerPrefs and offers only
		// the bundle for the new league, if that bundle is active.
		if(LeagueUp)
		{
			if(PlayerProgression.GetCurrentLeagueRank == 2)
			{
				PlayerPrefs.SetString("BEGINNER_BUNDLE_SHOWED", "TRUE");

				if(PlayerProgression.ShopAmateurBundleActive)
				{
					UIDialogManager.instance.QueueBundleDialog(ShopBundles.Amateur);
					PlayerProgression.BundleStartDateTime = DateTime.UtcNow;
					DataUtils.SaveCareerData();
				}
			}
			else if(PlayerProgression.GetCurrentLeagueRank == 3)
			{
				PlayerPrefs.SetString("BEGINNER_BUNDLE_SHOWED", "TRUE");
				PlayerPrefs.SetString("AMATEUR_BUNDLE_SHOWED", "TRUE");

				if(PlayerProgression.ShopProBundleActive)
				{
					UIDialogManager.instance.QueueBundleDialog(ShopBundles.Pro);
					PlayerProgression.BundleStartDateTime = DateTime.UtcNow;
					DataUtils.SaveCareerData();
				}
			}
			else if(PlayerProgression.GetCurrentLeagueRank == 4)
			{
				PlayerPrefs.SetString("BEGINNER_BUNDLE_SHOWED", "TRUE");
				PlayerPrefs.SetString("AMATEUR_BUNDLE_SHOWED", "TRUE");
				PlayerPrefs.SetString("PRO_BUNDLE_SHOWED", "TRUE");

				if(PlayerProgression.ShopLegendBundleActive)
				{
					UIDialogManager.instance.QueueBundleDialog(ShopBundles.Legend);
					PlayerProgression.BundleStartDateTime = DateTime.UtcNow;
					DataUtils.SaveCareerData();
				}
			}
		}
	}
	
	public void SetLoginBonusDialogInQueue()
	{
		UIDialogManager.instance.QueueLoginBonusDialog();
	}
	
	public ClientRewardData SetLoginBonusCards()
	{
		ClientRewardData rewardData = new ClientRewardData();
		List<ClientCardData> newCards = new List<ClientCardData>();
		
		// The login bonus is fixed at 1000 coins and 1 ticket. The cards mirror those totals so
		// the reward screen shows the same amounts that are granted.
		rewardData.Coins = 1000;
		rewardData.Tickets = 1;
		
		newCards.Add(new ClientCardData { Type = LevelRewardType.Money, Amount = rewardData.Coins });
		newCards.Add(new ClientCardData { Type = LevelRewardType.Tickets, Amount = rewardData.Tickets });
		
		rewardData.Cards = newCards;
		
		return rewardData;
	}
	
	public void SetLeagueUpInQueue()
	{
		// Unlike level-up, a league-up dialog in GameScene can open immediately when nothing else
		// is showing. LeagueUp is cleared afterwards in every case.
		if(GameManager.CurrentScene == Scene.MenuScene || GameManager.CurrentScene == Scene.TrackEditorScene)
		{
			if(UIDialogManager.instance.DialoguesOpen || PopupManager.instance.IsPopUpOpen)
			{
				UIDialogManager.instance.QueueLeagueUpDialog();
			}
			else if(UIDialogManager.instance.DialoguesOpen && PopupManager.instance.IsPopUpOpen)
			{
				UIDialogManager.instance.QueueLeagueUpDialog();
			}
			else
			{
				UIDialogManager.instance.ToggleLeagueUp();
			}
		}
		else if(GameManager.CurrentScene == Scene.GameScene)
		{
			if(UIDialogManager.instance.DialoguesOpen || PopupManager.instance.IsPopUpOpen)
			{
				UIDialogManager.instance.QueueLeagueUpDialog();
			}
			else if(UIDialogManager.instance.DialoguesOpen && PopupManager.instance.IsPopUpOpen)
			{
				UIDialogManager.instance.QueueLeagueUpDialog();
			}
			else
			{
				UIDialogManager.instance.ToggleLeagueUp();
			}	
		}

		LeagueUp = false;
	}

	public void GiveRewards()
	{
		LeveledUp = false;

		// Expects at least one queued transaction, because indexing an empty list throws. The
		// oldest transaction is applied as a gained reward and then removed.
		PlayerProgression.UpdateStats(RewardTransactions[0], StatsChangeType.GainedReward, Item.Default);

		RewardTransactions.RemoveAt(0);
	}

	public void OpenLevelUpDialog()
	{
	}
}

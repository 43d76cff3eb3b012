/*
 * Manages a scene's popup dialogs so that usually only one is visible at a time. Most Toggle
 * methods call ShowDialog to hide every registered dialog and activate the requested type with a
 * shared mask button. They then set the menu navigation mode and pass data to the dialog. Most
 * Close methods go through CloseDialog, which resets navigation, hides the dialog and mask, then
 * checks the level-up queue. Queued dialogs therefore open one after another as each is closed.
 * Dialogs are looked up by type in the Dialogs list, and the manager is reached through a lazily
 * found static instance.
 */
using System.Collections.Generic;
using UnityEngine;
using RaceCentral;
using RaceCentral.UI;
using System;
using static RaceCentral.Enums;
using System.Linq;
using RaceCentral.Azure.Models;

public class UIDialogManager : MonoBehaviour
{
	public List<BaseDialog> Dialogs = new List<BaseDialog>();

	private static UIDialogManager _instance = null;
	/// <summary>
	/// Resolved lazily: the first access searches the loaded scene for a UIDialogManager and caches
	/// it. While none exists the getter returns null and searches again on every access.
	/// </summary>
	public static UIDialogManager instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<UIDialogManager>();
			}

			return _instance;
		}
	}

	/*
	 * Every dialog is shown through the ShowDialog<T> method: all other dialogs are hidden, the dialog of type T
	 * is shown together with the mask, whose interactivity is set by the parameter.
	 */
	private void ShowDialog<T>(bool interactiveMask) {
		// Every registered dialog is deactivated, including any of type T, which is then
		// reactivated in the same pass; if several dialogs are of type T, all of them are shown.
		foreach(BaseDialog dialog in Dialogs) {
			dialog.gameObject.SetActive(false);
			if(dialog is T) {
				dialog.gameObject.SetActive(true);
				MaskButton.SetActive(true);
				// Result and reward dialogs pass false, so the mask is visible but can't be
				// clicked; the shop, player card and similar dialogs pass true.
				MaskButton.GetComponent<UnityEngine.UI.Button>().interactable = interactiveMask;
			}
		}
	}

	public T GetDialog<T>() where T : class
	{
		// Returns the first registered dialog assignable to T, or null when the list holds none,
		// so callers that dereference the result need that dialog registered.
		return Dialogs.OfType<T>().FirstOrDefault();
	}

	public bool DialoguesOpen
	{
		get
		{
			bool dialoguesOpen = false;
			foreach(BaseDialog dialog in Dialogs)
			{
				// activeSelf reads the dialog's own active flag, so a dialog whose parent is
				// inactive still counts as open.
				if (dialog.gameObject.activeSelf)
						dialoguesOpen = true;
			}
			return dialoguesOpen;
		}
	}
	/// <summary>
	/// Within this class it is only read, by CheckLevelUpQueue; it is separate from the
	/// LevelUpDialoguesQueued property, which inspects the queue itself.
	/// </summary>
	public static bool LevelUpDialogsQueued;
	public bool LevelUpDialoguesQueued
	{
		get
		{
			if (LevelUpQueue != null && LevelUpQueue.Count > 0)
			{
				return true;
			} else
			{
				return false;
			}
		}
	}

	public bool CupResultDialoguesQueued
	{
		get
		{
			if (CupResultQueue != null && CupResultQueue.Count > 0)
			{
				return true;
			} else
			{
				return false;
			}
		}
	}

	private void CloseDialog<T>() {
		// Navigation is reset before hiding, and CheckLevelUpQueue runs last. Closing a dialog can
		// therefore open the next queued one at once, and that dialog sets its own navigation mode
		// over this reset.
		MenuNavigationUIManager.instance.ResetNavigationMode(GameManager.CurrentScene);
		foreach(BaseDialog dialog in Dialogs) {
			if(dialog is T)
				dialog.gameObject.SetActive(false);
			// Runs on every iteration, so the mask ends up hidden whenever Dialogs is non-empty,
			// whichever type was closed.
			MaskButton.SetActive(false);
		}
		CheckLevelUpQueue();
	}

	public void CloseAllDialogs()
	{
		// Nothing is closed while the transition dialog is active. Dialogs must contain a
		// TransitionDialog, because the FirstOrDefault result is dereferenced here.
		if (!Dialogs.OfType<TransitionDialog>().FirstOrDefault().gameObject.activeSelf)
		{
			foreach (BaseDialog dialog in Dialogs)
			{
				dialog.gameObject.SetActive(false);
			}

			MaskButton.SetActive(false);
			MenuNavigationUIManager.instance.ResetNavigationMode(GameManager.CurrentScene);
			CheckLevelUpQueue();
		}
	}

	public void ToggleShop() {
		ShowDialog<ShopDialog>(true);
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.PopupsAndCurrency);
	}

	public void TogglePlayerCard(string userId)
	{
		ShowDialog<PlayerCardDialog>(true);
		// A null or empty id falls back to the signed-in player's own card; Initialize runs after
		// the dialog has been shown.
		if (string.IsNullOrEmpty(userId))
		{
			userId = RaceCentralClient.CurrentPlayer.Id;
		}
		GetDialog<PlayerCardDialog>().Initialize(userId);
	}

	public void ToggleTeamDialog(string teamId)
	{
		ShowDialog<TeamDialog>(true);
		// With no id given, this falls back to the current player's team, which requires
		// CurrentPlayer.TeamData to be set.
		if (string.IsNullOrEmpty(teamId))
		{
			teamId = RaceCentralClient.CurrentPlayer.TeamData.Id;
		}
		GetDialog<TeamDialog>().Initialize(teamId);
	}

	public void ToggleNewsFeed() {
	}

	public void ToggleNameChangeDialog()
	{
		ShowDialog<NameChangeDialog>(true);
	}

	public void ToggleAdvancedSettingsDialog() {
		ShowDialog<AdvancedSettingsDialog>(true);
	}

	public void ToggleCupResult(CupResultData cupResult)
	{
		ShowDialog<CupResultDialog>(false);
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.Popups);
		GetDialog<CupResultDialog>().SetCupResultData(cupResult);
	}

	public void ToggleEventResult(EventResultData eventResult)
	{
		ShowDialog<EventResultDialog>(false);
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.Popups);
		GetDialog<EventResultDialog>().SetEventResultData(eventResult);
	}

	public void ToggleMyTrackReward(RewardData reward, Action callback)
	{
		ShowDialog<MyTracksRewardDialog>(false);
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.Popups);
		GetDialog<MyTracksRewardDialog>().SetMyTracksRewardData(reward, callback);
	}

	public void ToggleLevelUp()
	{
		ShowDialog<LevelUpDialog>(false);
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.Popups);
	}

	public void ToggleLeagueUp()
	{
		ShowDialog<LeagueUpDialog>(false);
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.Popups);
	}

	public void ToggleTicketConvert(bool coins, int currencyNeeded)
	{
		ShowDialog<TicketConvertDialog>(false);
		GetDialog<TicketConvertDialog>().Initialize(coins, currencyNeeded);
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.PopupsAndCurrency);
	}

	public void ToggleContentUnlocked()
	{
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.Popups);
		ShowDialog<ContentUnlockedDialog>(false);
	}

	/// <summary>
	/// Returns the shown transition dialog to the caller. CloseTransition hides it again, and
	/// CloseAllDialogs does nothing while it remains active.
	/// </summary>
	public TransitionDialog ToggleTransition()
	{
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.Popups);
		ShowDialog<TransitionDialog>(false);
		return GetDialog<TransitionDialog>();
	}

	public void ToggleRetry(Action executable, Action executableNoCost, bool playerHasCurrency, int paramRetryCost)
	{
		// Here Initialize runs before ShowDialog, so the dialog is configured while still
		// inactive. The income, leaderboard and bundle dialogs use the same order.
		GetDialog<RetryDialog>().Initialize(executable,executableNoCost, playerHasCurrency, paramRetryCost);
		ShowDialog<RetryDialog>(true);
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.PopupsAndCurrency);
	}

	public void ToggleIncomeDoubleDialog(string mapId, int coins, Action<int> callback)
	{
		GetDialog<IncomeDoubleDialog>().Initialize(mapId, coins, callback);
		ShowDialog<IncomeDoubleDialog>(true);
	}

	public void ToggleTrackLeaderboard(string trackId)
	{
		GetDialog<TrackLeaderboardDialog>().Initialize(trackId);
		ShowDialog<TrackLeaderboardDialog>(true);
	}

	public void ToggleEventJoin() {
		ShowDialog<EventJoinDialog>(false);
	}

	public void ToggleAdsDialog()
	{
	}

	public void ToggleClassUpgradeDialog()
	{
		ShowDialog<ClassUpgradeDialog>(false);
	}

	public void ToggleCreditsDialog()
	{
		ShowDialog<CreditsDialog>(true);
	}

	public void ToggleTrackInfo(string mapId, bool isCreator = false)
	{
		ShowDialog<TrackInfoDialog>(true);
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.PopupsAndCurrency);
		GetDialog<TrackInfoDialog>().Initialize(mapId, isCreator);
	}

	public void ToggleBossJoin(int paramBossIndex)
	{
		ShowDialog<BossJoinDialog>(true);
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.Popups);
		// The index is resolved to a boss through BossManager before being handed to the dialog.
		GetDialog<BossJoinDialog>().Initialize(BossManager.Instance.GetBossWithIndex(paramBossIndex));
	}


	public void ToggleQuestRewards(RewardScreenTypes rewardType,ClientRewardData rewardData, Action executable = null)
	{
		ShowDialog<QuestRewardDialog>(false);
		MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.Popups);
		GetDialog<QuestRewardDialog>().SetQuestRewardData(rewardType,rewardData, executable);
	}

	public void ToggleServerMessageDialog(){
		ShowDialog<ServerMessageDialog>(true);
	}

	public void ToggleBundleDialog() {
		// The offer is shown only if no purchased car's Code matches the current bundle's car.
		// Example: if that car's code is already in PurchasedCars, the method returns without
		// showing anything.
		if (!PlayerProgression.PurchasedCars.Any(x => x.Code == PlayerProgression.GetBundleCar(PlayerProgression.GetCurrentBundle)))
		{
			GetDialog<BundleDialog>().Initialize(PlayerProgression.GetCurrentBundle);
			ShowDialog<BundleDialog>(true);
		}
	}

	public void CloseTransition()
	{
		CloseDialog<TransitionDialog>();
	}

	public void CloseNewsFeed() {
	}

	public void CloseNameChange()
	{
		CloseDialog<NameChangeDialog>();
	}

	public void CloseCashShop() {
		CloseDialog<ShopDialog>();
	}

	public void ClosePlayerCard()
	{
		CloseDialog<PlayerCardDialog>();
	}

	public void CloseContentUnlockedDialog()
	{
		CloseDialog<ContentUnlockedDialog>();
	}

	public void CloseTeamDialog()
	{
		CloseDialog<TeamDialog>();
	}

	public void CloseCupResult() {
		CloseDialog<CupResultDialog>();
	}

	public void CloseEventResult()
	{
		CloseDialog<EventResultDialog>();
	}

	public void CloseMyTrackReward()
	{
		CloseDialog<MyTracksRewardDialog>();
	}

	public void CloseLevelUp() {
		// Rewards are granted first, before CloseDialog's queue check can open the next dialog.
		ProgressionHandler.instance.GiveRewards();
		CloseDialog<LevelUpDialog>();
	}

	public void CloseIncomeDoubleDialog()
	{
		CloseDialog<IncomeDoubleDialog>();
	}

	public void CloseLeagueUp()
	{
		CloseDialog<LeagueUpDialog>();
	}

	public void CloseEventJoin() {
		CloseDialog<EventJoinDialog>();
	}

	public void CloseTourProgress() {
		CloseDialog<TourProgressDialog>();
	}

	public void CloseQuestRewardDialog() {
		CloseDialog<QuestRewardDialog>();
	}

	public void CloseTrackLeaderboards()
	{
		CloseDialog<TrackLeaderboardDialog>();
	}

	public void CloseTicketConvert()
	{
		CloseDialog<TicketConvertDialog>();
	}

	public void CloseRetry()
	{
		CloseDialog<RetryDialog>();
	}

	public void CloseAdvancedSettings() {
		CloseDialog<AdvancedSettingsDialog>();
	}

	public void CloseCredits() {
		CloseDialog<CreditsDialog>();
	}

	public void CloseCupPreview() {
		CloseDialog<CupPreviewDialog>();
	}

	public void CloseTrackInfo()
	{
		CloseDialog<TrackInfoDialog>();
	}

	public void CloseBossJoin()
	{
		CloseDialog<BossJoinDialog>();
	}

	public void CloseServerMessagesDialog()
	{
		CloseDialog<ServerMessageDialog>();
	}

	public void CloseBundleDialog() {
		CloseDialog<BundleDialog>();
	}

	private void ToggleDialog<T>(bool maskInteractive) {
	}

	#region level up dialog queueing

	/// <summary>
	/// Serialized, so pending entries appear in the Inspector. It holds dialog instances in display
	/// order, with the front at index 0. Besides level-up it also carries league-up, login bonus,
	/// content unlock and bundle entries.
	/// </summary>
	[SerializeField]
	private List<BaseDialog> LevelUpQueue = new List<BaseDialog>();
	/// <summary>
	/// Filled by QueueCupResultDialog and reported by CupResultDialoguesQueued; it is not
	/// serialized.
	/// </summary>
	private List<BaseDialog> CupResultQueue = new List<BaseDialog>();

	public void QueueDialog(BaseDialog dialog)
	{
		LevelUpQueue.Add(dialog);
	}

	public void QueueLevelUpDialog()
	{
		// The queue stores the shared dialog instance, so queuing twice adds two entries for the
		// same object, and the dialog is shown twice in succession.
		LevelUpQueue.Add(GetDialog<LevelUpDialog>());
	}

	public void QueueLeagueUpDialog()
	{
		LevelUpQueue.Add(GetDialog<LeagueUpDialog>());
	}

	public void QueueLoginBonusDialog()
	{
		LevelUpQueue.Add(GetDialog<QuestRewardDialog>());
	}

	public void QueueCupResultDialog()
	{
		CupResultQueue.Add(GetDialog<CupResultDialog>());
	}


	public void QueueUnlockContentDialog(string text, GameModes gameMode, System.Action acceptCallback)
	{
		// The dialog is initialized with its text and callback at queue time, and Initialize's
		// return value is what gets queued. ToggleContentUnlocked later shows it without passing
		// new data.
		LevelUpQueue.Add(GetDialog<ContentUnlockedDialog>().Initialize(text, gameMode, acceptCallback, null));
	}

	public void QueueBundleDialog(ShopBundles bundleType)
	{
		LevelUpQueue.Add(GetDialog<BundleDialog>());
	}

	public void ClearDialogQueue()
	{
		LevelUpQueue.Clear();
	}

	public void CheckLevelUpQueue()
	{
		// Runs after CloseDialog and CloseAllDialogs, and a non-empty queue opens its front entry.
		// Example: with level-up then league-up queued, closing any dialog shows level-up. Closing
		// that shows league-up, and the next close finds the queue empty.
		if (LevelUpQueue.Count > 0)
		{
			ToggleNextFromLevelUpQueue();
		}
		else if(LevelUpDialogsQueued)
		{
			ClearDialogQueue();
		}
	}


	public void ToggleNextFromLevelUpQueue()
	{
		// Requires a non-empty queue, since index 0 is read. A matched entry is shown through its
		// Toggle method and then removed, and ShowDialog hides whatever else was open.
		if (LevelUpQueue[0] is LevelUpDialog)
		{
			ToggleLevelUp();
			LevelUpQueue.RemoveAt(0);
		}
		else if (LevelUpQueue[0] is LeagueUpDialog)
		{
			ToggleLeagueUp();
			LevelUpQueue.RemoveAt(0);
		}
		else if (LevelUpQueue[0] is ContentUnlockedDialog)
		{
			ToggleContentUnlocked();
			LevelUpQueue.RemoveAt(0);
		}
		else if (LevelUpQueue[0] is BundleDialog)
		{
			// A bundle entry is shown and removed only in MenuScene; elsewhere it stays at the
			// front and holds back later entries. If the car is already owned, ToggleBundleDialog
			// shows nothing, yet the entry is still removed.
			if (GameManager.CurrentScene == Scene.MenuScene)
			{
				ToggleBundleDialog();
				LevelUpQueue.RemoveAt(0);
			}
		}
		else if (LevelUpQueue[0] is QuestRewardDialog)
		{
			// The login bonus cards come from SetLoginBonusCards at display time, not when the
			// entry was queued.
			ToggleQuestRewards(RewardScreenTypes.Login, ProgressionHandler.instance.SetLoginBonusCards() );
			LevelUpQueue.RemoveAt(0);
		}
	}

	#endregion

	public bool dialogueOpen = false;

	private GameObject _currentActiveDialog;

	/// <summary>
	/// Shared backdrop that ShowDialog activates and that CloseDialog and CloseAllDialogs hide. It
	/// must be assigned and carry a UnityEngine.UI Button, since ShowDialog reads that component.
	/// </summary>
	public GameObject MaskButton;


}

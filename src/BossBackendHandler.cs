/*
 * Handles boss races against the tour API. GetBossMap requests a boss's map and ghost, and
 * BossTrackCallback stores them on BossManager.Instance.SelectedBoss. It also copies the map's
 * block types into GameManager.Track_Block_Type and marks the boss manager initialised.
 * SendBossBeated grants the reward once per boss, reports the win, unlocks the achievement and,
 * for some bosses, a game mode, then saves. BossBeatedCallback applies the multipliers the server
 * returns. The instance is found lazily, so one handler must exist in the scene.
 */
using UnityEngine;
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using Bellaria.GameServices;
using Bellaria.Localization;
using RaceCentral;

public class BossBackendHandler : MonoBehaviour
{

    private static BossBackendHandler _instance;
    public static BossBackendHandler instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<BossBackendHandler>();
            }

            return _instance;
        }
    }

    public void GetBossMap(string MapId)
    {
        RaceCentralClient.TourApi.GetBoss(MapId, BossTrackCallback);
    }

    private void BossTrackCallback(Result<CustomQuery<MapData, GhostCarData>> response)
    {
        // The transition dialog is released before the result is checked, so a failed request
        // releases it too.
        UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();

        if (response.Success)
        {
            print("Success find Boss track!");
            BossManager.Instance.SelectedBoss.BossMap = response.Data.FirstItem;
            BossManager.Instance.SelectedBoss.BossHighScore = response.Data.SecondItem.Highscore;
            BossManager.Instance.SelectedBoss.BossGhost = response.Data.SecondItem;

            // TypeCharacters is read as comma-separated integers, one per entry of
            // Track_Block_Type, so "1,0,2" fills a three-entry array with 1, 0, 2. Too few values
            // throws, extra values are ignored, and non-numeric text makes int.Parse throw.
            string[] array = BossManager.Instance.SelectedBoss.BossMap.TypeCharacters.Split(',');

            for (int i = 0; i < GameManager.Track_Block_Type.Length; i++)
            {
                GameManager.Track_Block_Type[i] = int.Parse(array[i]);
            }
            // Set last, once the map, ghost, high score and block types are all stored.
            BossManager.Instance.Initialized = true;
        }
        else
        {
            print("responce is null");
            print("Fail get map!");
        }
    }

    public void SendBossBeated(bool paramValue)
    {
        if (paramValue)
        {
            int bossId = BossManager.Instance.SelectedBoss.BossId;
            string mapId = BossManager.Instance.SelectedBoss.MapId;
            // The BeatedBosses check limits coins and the car to the first win. A repeat win still
            // reports to the server, unlocks the achievement, queues the dialog and saves.
            if (!PlayerProgression.BeatedBosses.Contains(BossManager.Instance.SelectedBoss.BossId))
            {
                // The coin amount is RewardCoins scaled by the player's combined non-coin
                // multipliers, as computed by Boss.GetRewardWithMultiplier.
                StatsTransaction bossReward = new StatsTransaction(BossManager.Instance.SelectedBoss.GetRewardWithMultiplier, 0, 0, 0);
                PlayerProgression.UpdateStats(bossReward, StatsChangeType.GainedReward, Item.Default);
                PlayerProgression.BeatedBosses.Add(BossManager.Instance.SelectedBoss.BossId);
                PlayerProgression.AddCarReward(BossManager.Instance.SelectedBoss.RewardCar);
            }

            RaceCentralClient.TourApi.BossBeated(bossId, mapId, BossBeatedCallback);

            switch (bossId)
            {
                case 1:
                    BellariaGameService.Instance.UnlockAchievement(BellariaGameService.AchievementType.BossCaptainSlow);
                    // Bosses 1 and 2 also queue an unlock dialog for the Cup and Event modes; its
                    // callback passes the Career tab to ProgressionHandler.
                    UIDialogManager.instance.QueueUnlockContentDialog(BellariaLanguageManager.GetText("UI.CupUnlocked"),
                    Enums.GameModes.Cup,
                    () => 
                    {
                        ProgressionHandler.instance.ContentUnlockCallback(Enums.MenuTabTypes.Career);
                    });
                    break;
                case 2:
                    BellariaGameService.Instance.UnlockAchievement(BellariaGameService.AchievementType.BossPriussian);
                    UIDialogManager.instance.QueueUnlockContentDialog(BellariaLanguageManager.GetText("UI.EventUnlocked"),
                    Enums.GameModes.Event,
                    () =>
                    {
                        ProgressionHandler.instance.ContentUnlockCallback(Enums.MenuTabTypes.Career);
                    });
                    break;
                case 3:
                    BellariaGameService.Instance.UnlockAchievement(BellariaGameService.AchievementType.BossMerc);
                    break;
                case 4:
                    BellariaGameService.Instance.UnlockAchievement(BellariaGameService.AchievementType.BossCount);
                    break;
                case 5:
                    BellariaGameService.Instance.UnlockAchievement(BellariaGameService.AchievementType.BossIceman);
                    break;
                default:
                    break;
            }

            // Saves for every win, new or repeat, before the server has answered.
            RaceCentral.System.DataUtils.SavePlayerData();
        }
    }

    public void BossBeatedCallback(Result<string> response)
    {
        if (response.Success)
        {
            // The league multiplier changes only once the server confirms the win, using the entry
            // for the last beaten boss.
            PlayerProgression.LeagueMultiplier = Constants.LeagueReward[PlayerProgression.GetLastBeatedBoss];
            Bellaria.Azure.SignalR.Instance.UpdateMultipliersNoSignal(response.Data);
            Debug.Log("BossBeated callback success!");
        }
        else
        {
            Debug.Log("BossBeated callback fail!");
        }
    }
}

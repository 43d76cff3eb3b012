using System.Linq;
using Bellaria.IAP;
using RaceCentral;
using RaceCentral.Azure.Models;
using RaceCentral.System;
using RaceCentral.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    /// <summary>The player's own jobs in the menu: shop, garage, profile, progression and quests.</summary>
    public class PlayerTests
    {
        static global::Server.PlayerState Stored { get { return global::Server.Store.PlayerOf(RaceCentralClient.CurrentPlayer.Id); } }

        [Fact]
        public void ShopConvertsTicketsAndSellsOnlyWhatIsPaid()
        {
            Online.InMenu();
            UIManager.instance.ToggleMainMenu(Enums.MenuTabTypes.Shop);
            Engine.Run(0.5f);
            ShopTab shop = Object.FindObjectOfType<ShopTab>();
            Assert.NotNull(shop);
            ShopProcessingMask mask = MenuNavigationUIManager.instance.ProcessingMask;
            Online.Until(() => Purchaser.Instance.IsInitialized(), 10, "the store");

            // An in-app purchase that the store does not get paid for fails on the processing mask.
            int coins = PlayerProgression.Coins, tickets = PlayerProgression.Tickets;
            shop.btnBuyCoinsClick(1);
            Online.Until(() => mask.FailedNotice.activeSelf, 5, "the failed purchase notice");
            Assert.Equal(coins, PlayerProgression.Coins);
            mask.OnCloseButtonClicked();

            // Paid: the tickets are granted through updatestats.
            StandInStore.PayNextPurchase();
            shop.btnBuyTicketsClick(1);
            Online.Until(() => Stored.P.Tickets == tickets + 30, 10, "the bought tickets stored");
            Assert.False(mask.gameObject.activeSelf);

            // Tickets to coins: 1000 coins cost the tickets Utilities.ConvertCoinsToTickets asks.
            coins = PlayerProgression.Coins;
            tickets = PlayerProgression.Tickets;
            int price = Bellaria.Utilities.ConvertCoinsToTickets(1000);
            UIDialogManager.instance.ToggleTicketConvert(true, 1000);
            TicketConvertDialog convert = UIDialogManager.instance.GetDialog<TicketConvertDialog>();
            Assert.True(convert.ConvertButton.interactable);
            convert.btnConvertClick();
            Online.Until(() => Stored.P.Coins == coins + 1000 && Stored.P.Tickets == tickets - price && PlayerProgression.Coins == coins + 1000, 10, "the conversion stored");

            // More coins than the tickets can buy: the convert button is refused.
            UIDialogManager.instance.ToggleTicketConvert(true, 100000000);
            Assert.False(convert.ConvertButton.interactable);
            UIDialogManager.instance.CloseTicketConvert();

            // The multipliers through their calls.
            float ad = PlayerProgression.MultiplierData.AdMultiplier;
            StandInStore.PayNextPurchase();
            shop.btnBuyAdMultiplierClick();
            Online.Until(() => PlayerProgression.MultiplierData.AdMultiplier == ad + 1, 10, "the ad multiplier");
            StandInStore.PayNextPurchase();
            shop.btnBuyRewardMultiplierClick();
            Online.Until(() => PlayerProgression.MultiplierData.RewardMultiplierTimeLeft.HasValue, 10, "the reward multiplier");
            Assert.False(shop.RewardMultiplierBuyButton.interactable);

            // The beginner bundle: its coins, tickets and car.
            string car = PlayerProgression.GetBundleCar(Enums.ShopBundles.Beginner);
            coins = PlayerProgression.Coins;
            StandInStore.PayNextPurchase();
            shop.btnOnBeginnerBundlePurchaseClick();
            Online.Until(() => PlayerProgression.PurchasedCars.Any(c => c.Code == car) && Stored.P.Coins == coins + 30000, 10, "the bundle");
        }

        [Fact]
        public void GarageBuysTunesAndSkinsACarAndSavesIt()
        {
            Online.InMenu();
            // The garage opened from the tour career (a job before may have left the event mode, whose garage rents).
            UIManager.instance.ToggleCareerMenu(Enums.GameModes.Tour);
            Assert.Equal(Enums.GameModes.Tour, GameManager.CurrentGameMode);
            UIManager.instance.ToggleGaragePanel();
            GarageMenu garage = UIManager.instance.GetMenu<GarageMenu>();
            Assert.True(garage.gameObject.activeSelf);
            CarSelectHandler cars = CarSelectHandler.instance;

            // The next car in the showroom is not owned yet: it shows its price; buying it costs the coins.
            Car next = Enumerable.Range(0, cars.GetTotalNumOfCars()).Select(cars.GetCarValuesWithIndex)
                .First(c => !c.BossCar && c.CarPrice > 0 && !PlayerProgression.PurchasedCars.Any(p => p.Code == c.CarCode));
            cars.SelectCar(next);
            Assert.True(garage.BuyButton.gameObject.activeSelf);
            int coins = PlayerProgression.Coins, price = GameManager.selectedCar.Cost;
            if (coins < price) PlayerProgression.UpdateStats(new StatsTransaction(price - coins, 0, 0, 0), StatsChangeType.Converted);
            coins = PlayerProgression.Coins;
            garage.OnBuyButtonPressed();
            Assert.Equal(coins - price, PlayerProgression.Coins);
            Assert.True(garage.RaceButton.activeSelf);
            Online.Until(() => Stored.P.Coins == coins - price, 10, "the purchase stored");

            // Tuning, its three buttons usable on the new car, raises the car's levels; a ticket skin is bought and worn.
            CarUpgradePanel upgrades = garage.UpgradePanel;
            Assert.True(upgrades.TopSpeedUpgradeButton.interactable && upgrades.GripUpgradeButton.interactable && upgrades.TurnSpeedUpgradeButton.interactable);
            CarData owned = PlayerProgression.PurchasedCars.First(c => c.Code == next.CarCode);
            int speed = owned.TopSpeedUpgrade, grip = owned.GripUpgrade, turn = owned.TurnSpeedUpgrade;
            TuningManager.instance.UpgradeTopSpeedCallback();
            TuningManager.instance.UpgradeGripCallback();
            TuningManager.instance.UpgradeTurnSpeedCallback();
            owned = PlayerProgression.PurchasedCars.First(c => c.Code == next.CarCode);
            Assert.Equal(new[] { speed + 1, grip + 1, turn + 1 }, new[] { owned.TopSpeedUpgrade, owned.GripUpgrade, owned.TurnSpeedUpgrade });
            int tickets = PlayerProgression.Tickets;
            TuningManager.instance.BuySkinButtonClick(2);
            Assert.Equal(tickets - 5, PlayerProgression.Tickets);

            // Saved: the stored player data has the car, its levels, its skin, as the last used car.
            PlayerData saved = DataUtils.LoadPlayerData<PlayerData>();
            CarData stored = saved.PurchasedCars.First(c => c.Code == next.CarCode);
            Assert.Equal(next.CarCode, saved.LastUsedCar);
            Assert.Equal("2", stored.Skin);
            Assert.Equal(speed + 1, stored.TopSpeedUpgrade);

            // A car beyond the player's coins opens the ticket conversion instead.
            Car dear = Enumerable.Range(0, cars.GetTotalNumOfCars()).Select(cars.GetCarValuesWithIndex).Last(c => !c.BossCar);
            cars.SelectCar(dear);
            Assert.True(GameManager.selectedCar.Cost > PlayerProgression.Coins);
            garage.OnBuyButtonPressed();
            Assert.True(UIDialogManager.instance.GetDialog<TicketConvertDialog>().gameObject.activeSelf);
            Assert.DoesNotContain(PlayerProgression.PurchasedCars, c => c.Code == dear.CarCode);
            UIDialogManager.instance.CloseTicketConvert();
        }

        [Fact]
        public void ProfileRenamesAndPicksAnAvatarShowsACardAndFindsAPlayer()
        {
            Online.InMenu();
            global::Server.PlayerState rival;
            lock (global::Server.Store.Gate)
            {
                rival = global::Server.Store.NewPlayer(global::Server.Store.NewId(), "FI");
                rival.P.Nickname = "Rival" + rival.P.Id.Substring(0, 6);
                rival.P.LeaguePoints = 42;
            }

            // Nickname and avatar go to POST player/.
            string nick = "Ace" + rival.P.Id.Substring(0, 6);
            UIDialogManager.instance.ToggleNameChangeDialog();
            NameChangeDialog rename = UIDialogManager.instance.GetDialog<NameChangeDialog>();
            rename.NameInput.text = " " + nick + " ";
            rename.OnConfirmButtonClicked();
            Online.Until(() => RaceCentralClient.CurrentPlayer.Nickname == nick && Stored.P.Nickname == nick, 10, "the new nickname");
            Object.FindObjectOfType<AvatarSelector>().OnNextButtonClick();
            string avatar = AvatarManager.instance.CurrentAvatar.name;
            Online.Until(() => Stored.P.AvatarCode == avatar && RaceCentralClient.CurrentPlayer.AvatarCode == avatar, 10, "the new avatar");

            // Another player's card (player/gamercard/).
            UIDialogManager.instance.TogglePlayerCard(rival.P.Id);
            PlayerCardUI card = UIDialogManager.instance.GetDialog<PlayerCardDialog>().PlayerCard;
            Online.Until(() => card.UserNameText.text == rival.P.Nickname, 10, "the player card");
            Assert.Equal("42 LP", card.LeaguePointsText.text);

            // Search by name (player/search/): a match enables the result button (disabled until then, as in the scene).
            UIManager.instance.ToggleChallengeMenu();
            ChallengeMenu search = UIManager.instance.GetMenu<ChallengeMenu>();
            search.PlayerNameInput.text = rival.P.Nickname;
            search.ResultButton.interactable = false;
            search.SearchPlayerButton.onClick.Invoke();
            Online.Until(() => search.ResultButton.interactable, 10, "the search result");

            // A name that no player has leaves the button off; two searches of the test's own, one after the other, give the menu's time to answer.
            search.ResultButton.interactable = false;
            search.PlayerNameInput.text = "Nobody" + rival.P.Id;
            search.SearchPlayerButton.onClick.Invoke();
            bool searched = false;
            RaceCentralClient.PlayerApi.Search(search.PlayerNameInput.text, r => RaceCentralClient.PlayerApi.Search(search.PlayerNameInput.text, r2 => searched = true));
            Online.Until(() => searched, 10, "the searches");
            Assert.False(search.ResultButton.interactable);
        }

        [Fact]
        public void ProgressionLevelsUpRanksUpAndPaysTheDailyBonusOnce()
        {
            Online.InMenu();
            // The licence refusal's popup, still open behind the gate, is dismissed as a player would.
            if (PopupManager.instance.IsPopUpOpen) PopupManager.instance.HandleButtons(true);
            UIDialogManager.instance.CloseAllDialogs();
            SettingsTab settings = UIManager.instance.GetMenu<MainMenu>().GetTab<SettingsTab>();

            // Experience from the server (updatestats) crosses a threshold: the level-up dialog; closing it pays the level's reward.
            int level = PlayerProgression.CurrentUserLevel, xp = PlayerProgression.Experience;
            for (int i = 0; i < 8 && PlayerProgression.CurrentUserLevel == level; i++)
            {
                settings.OnExpButtonClicked();
                xp += 1000;
                Online.Until(() => PlayerProgression.Experience >= xp, 10, "the experience");
            }
            LevelUpDialog levelUp = UIDialogManager.instance.GetDialog<LevelUpDialog>();
            Online.Until(() => levelUp.gameObject.activeSelf, 10, "the level-up dialog");
            Assert.True(PlayerProgression.CurrentUserLevel > level);
            StatsTransaction reward = ProgressionHandler.RewardTransactions[0];
            int coins = Stored.P.Coins, tickets = Stored.P.Tickets;
            UIDialogManager.instance.CloseLevelUp();
            Online.Until(() => Stored.P.Coins == coins + reward.Coins && Stored.P.Tickets == tickets + reward.Tickets, 10, "the level reward stored");
            UIDialogManager.instance.CloseAllDialogs();

            // League points up to the next rank: the league-up dialog.
            int rank = PlayerProgression.GetCurrentLeagueRank;
            settings.OnLPButtonClicked();
            Online.Until(() => UIDialogManager.instance.GetDialog<LeagueUpDialog>().gameObject.activeSelf, 10, "the league-up dialog");
            Assert.Equal(rank + 1, PlayerProgression.GetCurrentLeagueRank);
            UIDialogManager.instance.CloseAllDialogs();

            // The daily bonus: once on a new day, not again the same day.
            PlayerProgression.LastLoginBonus = System.DateTime.UtcNow.AddDays(-1);
            PlayerProgression.CheckDailyBonus();
            QuestRewardDialog bonus = UIDialogManager.instance.GetDialog<QuestRewardDialog>();
            // Queued behind the dialogs that the level and league raised: each close shows the next.
            for (int i = 0; i < 10 && !bonus.gameObject.activeSelf; i++) UIDialogManager.instance.CloseAllDialogs();
            Assert.True(bonus.gameObject.activeSelf);
            coins = Stored.P.Coins;
            bonus.OnClaimButtonClicked();
            Online.Until(() => Stored.P.Coins == coins + 1000, 10, "the daily bonus stored");
            PlayerProgression.CheckDailyBonus();
            bool again = false;
            for (int i = 0; i < 10; i++) { UIDialogManager.instance.CloseAllDialogs(); again |= bonus.gameObject.activeSelf; }
            Assert.False(again);
        }

        [Fact]
        public void QuestsCountTheGamesEventsAndPayTheirReward()
        {
            Online.InMenu();
            if (PopupManager.instance.IsPopUpOpen) PopupManager.instance.HandleButtons(true);
            // The start screen's tap sets up the quest log.
            if (QuestManager.ActiveQuestLog == null)
            {
                Online.Until(() => Object.FindObjectOfType<StartManager>().IsReady, 10, "the menu's loading");
                UIManager.instance.ToggleGameStartingState();
            }
            UIDialogManager.instance.CloseAllDialogs();

            // A plain race counts for a race quest; a tour tier counts when at or better than the quest's.
            QuestData quest = QuestManager.ActiveQuestLog.QuestDatas.First(q => !q.IsComplete);
            int value = quest.Type == Enums.QuestType.DriftInRace || quest.Type == Enums.QuestType.DriftContinuously ? 1000 : 0;
            for (int i = 0; i < quest.ProgressionTarget && !quest.IsComplete; i++)
            {
                int progress = quest.ProgressionValue;
                if (quest.Type == Enums.QuestType.Tutorial) QuestManager.instance.Checker.TutorialQuestCheck(quest.TutorialQuest);
                else QuestManager.instance.Checker.QuestCheck(quest.Type, value);
                Assert.Equal(progress + 1, quest.ProgressionValue);
            }
            Assert.True(quest.IsComplete);

            // Completing it shows the reward cards (drawn at random); claiming pays them through updatestats and takes the quest off the log.
            QuestManager.instance.StartQuestCompletion(quest);
            QuestRewardDialog reward = UIDialogManager.instance.GetDialog<QuestRewardDialog>();
            Assert.True(reward.gameObject.activeSelf);
            int coins = Stored.P.Coins, tickets = Stored.P.Tickets, coinsBefore = PlayerProgression.Coins, ticketsBefore = PlayerProgression.Tickets;
            reward.OnClaimButtonClicked();
            int coinsGained = PlayerProgression.Coins - coinsBefore, ticketsGained = PlayerProgression.Tickets - ticketsBefore;
            Online.Until(() => Stored.P.Coins == coins + coinsGained && Stored.P.Tickets == tickets + ticketsGained, 10, "the quest reward stored");
            Assert.False(reward.gameObject.activeSelf);
            Assert.DoesNotContain(QuestManager.ActiveQuestLog.QuestDatas, q => q.QuestId == quest.QuestId);
        }
}
}

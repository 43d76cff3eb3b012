using System.Linq;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// The garage: the selected car with its class, upgrades and skins, and the buy (or, in an
    /// event, rent) and race buttons.
    /// </summary>
    public class GarageMenu : BaseMenu
    {
        public GameObject GaragePanel;
        public CarUpgradePanel UpgradePanel;
        public GameObject RaceButton;
        public Button BuyButton;
        public Text PriceText;
        public Image CurrencyImage;
        public Sprite CoinSprite;
        public Sprite TicketSprite;
        public GameObject BuyEffect;

        [Header("Class Tab")]
        public Image ClassImage;
        public Sprite[] ClassSprites;

        /// <summary>
        /// Opens the garage on the event's rental car, or else on the car the player used last.
        /// </summary>
        public void SetGarageUI(bool open)
        {
            GaragePanel.SetActive(open);
            if (!open)
                return;

            if (GameManager.CurrentGameMode == Enums.GameModes.Event)
                EventManager.Instance.SetGarage();
            else
                CarSelectHandler.instance.SelectCar(CarSelectHandler.instance.GetLastUsedCar());

            CheckButtons(GameManager.selectedCar.Code, GameManager.selectedCar.Cost);
            RefreshClassTab();
        }

        /// <summary>
        /// An owned (or, in an event, rented) car can race and be upgraded; any other shows its price.
        /// </summary>
        public void CheckButtons(string carCode, int cost)
        {
            bool eventMode = GameManager.CurrentGameMode == Enums.GameModes.Event;
            bool owned = eventMode ? EventManager.IsCarRentedInEvent : PlayerProgression.PurchasedCars.Any(x => x.Code == carCode);

            RaceButton.SetActive(owned);
            BuyButton.gameObject.SetActive(!owned);
            UpgradePanel.gameObject.SetActive(owned && !eventMode);
            PriceText.text = cost.ToString();
            CurrencyImage.sprite = eventMode ? TicketSprite : CoinSprite;
        }

        public void RefreshClassTab()
        {
            int carClass = (int)GameManager.selectedCar.CarPerformanceClass;
            if (carClass >= 0 && carClass < ClassSprites.Length)
                ClassImage.sprite = ClassSprites[carClass];
        }

        /// <summary>
        /// Plays the purchase effect once a buy has gone through.
        /// </summary>
        public void StartBuyProcessing()
        {
            BuyEffect.SetActive(false);
            BuyEffect.SetActive(true);
        }

        public void OnBuyButtonPressed()
        {
            if (GameManager.CurrentGameMode == Enums.GameModes.Event)
            {
                if (PlayerProgression.Tickets >= GameManager.selectedCar.Cost)
                    EventManager.Instance.RentCar();
                else
                    UIDialogManager.instance.ToggleTicketConvert(false, GameManager.selectedCar.Cost - PlayerProgression.Tickets);
            }
            else
            {
                CarSelectHandler.instance.BuyCar();
            }
        }

        public void OnBackButtonPressed()
        {
            UIManager.instance.TogglePreviousMenu();
        }
    }
}

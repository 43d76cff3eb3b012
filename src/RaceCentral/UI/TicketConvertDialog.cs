/*
 * Covers a currency shortfall. Missing coins can be bought with tickets, while missing tickets
 * send the player to the shop. Initialize stores the shortfall, prices coins in tickets through
 * Utilities.ConvertCoinsToTickets, and chooses one of three modes that toggle the buttons and
 * labels. btnConvertClick applies a single stats transaction that adds the coins and removes the
 * tickets. btnShopClick opens the shop, either through a scene change or by switching the menu
 * tab. Initialize must run before either button is used, since both read the values it stores.
 */
using System;
using Bellaria;
using Bellaria.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    public class TicketConvertDialog : BaseDialog
    {
 

        public enum TicketDialogMode
        {
            Convert,
            NotEnoughCoins,
            NotEnoughTickets
        }

        public GameObject CoinContainer;

        public Button ConvertButton;
        public Button BuyMoreButton;

        public Text ConvertText;
        public Text CurrencyAmountText;
        public Text PriceText;

        public Sprite CoinIcon;
        public Sprite TicketIcon;

        public Sprite CoinHeader;
        public Sprite TicketHeader;

        public Image CurrencyIcon;
        public Image CurrencyHeaderImage;

        /// <summary>
        /// Written by Initialize and read by btnConvertClick. The ticket path does not reassign
        /// _coinsNeeded, but its mode hides the convert button.
        /// </summary>
        int _ticketsNeeded;
        int _coinsNeeded;

        /// <summary>
        /// Initialize dialog.
        /// </summary>
        public void Initialize(bool coins, int curNeeded)
        {
            if (coins)
            {
                _coinsNeeded = curNeeded;
                _ticketsNeeded = Utilities.ConvertCoinsToTickets(curNeeded);

                CurrencyAmountText.text = _coinsNeeded.ToString();
                CurrencyIcon.sprite = CoinIcon;
                CurrencyHeaderImage.sprite = CoinHeader;

                // Holding exactly the ticket price is enough. With 3 needed and 3 owned, Convert
                // mode is chosen.
                if (_ticketsNeeded > PlayerProgression.Tickets)
                {
                    SetMode(TicketDialogMode.NotEnoughCoins);
                }
                else
                {
                    SetMode(TicketDialogMode.Convert);
                }
            }
            else
            {
                // A ticket shortfall cannot be converted, so this path always uses
                // NotEnoughTickets.
                _ticketsNeeded = curNeeded;
                CurrencyAmountText.text = _ticketsNeeded.ToString();
                CurrencyIcon.sprite = TicketIcon;
                CurrencyHeaderImage.sprite = TicketHeader;
                SetMode(TicketDialogMode.NotEnoughTickets);
            }

            // Formatted with the missing amount of whichever currency is short. SetMode shows this
            // text only in NotEnoughTickets mode.
            ConvertText.text = BellariaLanguageManager.GetText("Notification.BuyMissing", coins ? _coinsNeeded : _ticketsNeeded);
            // Shows the ticket price for coins, or the ticket shortfall itself in ticket mode.
            PriceText.text = _ticketsNeeded.ToString();
        }

        /// <summary>
        /// Sets the mode of the dialog.
        /// </summary>
        /// <param name="mode">Mode to show.</param>
        private void SetMode(TicketDialogMode mode)
        {
            // NotEnoughCoins differs from Convert only in the locked, disabled-tinted convert
            // button.
            switch(mode)
            {
                case TicketDialogMode.Convert:
                    ConvertButton.gameObject.SetActive(true);
                    ConvertText.gameObject.SetActive(false);
                    BuyMoreButton.gameObject.SetActive(true);
                    CoinContainer.SetActive(true);
                    ConvertButton.image.color = enabledColor;
                    ConvertButton.interactable = true;
                    break;
                case TicketDialogMode.NotEnoughCoins:
                    ConvertButton.gameObject.SetActive(true);
                    ConvertText.gameObject.SetActive(false);
                    CoinContainer.SetActive(true);
                    ConvertButton.image.color = disabledColor;
                    ConvertButton.interactable = false;
                    BuyMoreButton.gameObject.SetActive(true);
                    break;
                case TicketDialogMode.NotEnoughTickets:
                    ConvertButton.gameObject.SetActive(false);
                    ConvertText.gameObject.SetActive(true);
                    CoinContainer.SetActive(false);
                    ConvertButton.image.color = disabledColor;
                    ConvertButton.interactable = false;
                    BuyMoreButton.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Redirect to shop.
        /// </summary>
        public void btnShopClick()
        {
            // Outside the menu scene it records the shop as the redirect target and closes the
            // scene through TransitionManager. Inside the menu it switches the tab directly.
            if(GameManager.CurrentScene != Enums.Scene.MenuScene)
            {
                GameManager.MenuRedirectTarget = Enums.MenuOverrideRedirects.Shop;
                GameManager.NextScene = Enums.Scene.MenuScene;
                TransitionManager.instance.CloseScene();
            }
            else
            {
                UIDialogManager.instance.CloseTicketConvert();
                UIManager.instance.ToggleMainMenu(Enums.MenuTabTypes.Shop);
            }
            
            // The dialog is closed on both paths.
            UIDialogManager.instance.CloseTicketConvert();

            // Only when a TutorialManager exists: the tutorial is closed and the main menu's nav
            // bar is reset.
            if (TutorialManager.instance != null)
            {
                TutorialManager.instance.CloseTutorial();
                UIManager.instance.GetMenu<MainMenu>().ResetNavBar();
            }
        }

        /// <summary>
        /// Convert tickets into coins.
        /// </summary>
        public void btnConvertClick()
        {
            // Coins are added and tickets removed in one transaction, so a price of 3 tickets for
            // 5000 coins gives (+5000, -3). No balance is checked here; the Convert mode gating
            // the button is what prevents an unaffordable conversion.
            var txn = new StatsTransaction(_coinsNeeded, -_ticketsNeeded, 0, 0);

            PlayerProgression.UpdateStats(txn, Azure.Models.StatsChangeType.Converted, Azure.Models.Item.Default);

            UIDialogManager.instance.CloseTicketConvert();
        }
    }
}

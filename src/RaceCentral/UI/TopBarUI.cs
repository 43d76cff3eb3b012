/*
 * Runs the top bar, which shows coins, tickets, the level bar, the league icon, the avatar and a
 * booster icon. Start subscribes to avatar, player, multiplier, stats and login events, and
 * OnDestroy removes the same handlers. Most of these events end in UpdateUserCurrencies, which
 * redraws everything from PlayerProgression and AvatarManager. A stats change first plays a
 * punch-and-colour tween on the coin and ticket texts. The shop button either switches the menu
 * tab or redirects through a scene change.
 */
using DG.Tweening;
using Bellaria;
using RaceCentral.Azure;
using RaceCentral.Azure.Models;
using RaceCentral.Trackeditor;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    public class TopBarUI : MonoBehaviour
    {
        [Header("Buttons")]
        public GameObject ButtonsMask;
        public GameObject CoinsBuyButton;
        public GameObject TicketsBuyButton;

        [Header("Player Info")]
        public Image PlayerAvatar;
        [Header("Player Info")]
        public Image LeagueIcon;
        public RectTransform LevelBar;
        public RectTransform BarFill;

        [Header("Currency Info")]
        public GameObject BoosterIcon;
        public Text CoinsText;
        public Text TicketsText;
        public Text CoinsEffectText;
        public Text TicketsEffectText;
        public Text LPEffectsText;
        public Text XPEffectText;
        public Text LvlText;
        public Font CurrencyReceivedFont;
        public Font CurrencyLostFont;

        /// <summary>
        /// Fetched in Start and used only by AnimatePanel, so AnimatePanel needs Start to have run
        /// first.
        /// </summary>
        Animator topbarAnimator;
        /// <summary>
        /// The five subscriptions here must stay matched with the five removals in OnDestroy; a
        /// handler left subscribed would keep being called on a destroyed bar.
        /// </summary>
        void Start()
        {
            topbarAnimator = GetComponent<Animator>();
            AvatarManager.OnAvatarChange += ChangePicture;
            RaceCentralClient.OnPlayerUpdateEvent += UpdatePlayerCallback;
            RaceCentralClient.OnMultiplierUpdateEvent += OnMultiplierUpdate;
            PlayerProgression.OnStatsUpdate += UiUpdateUserCurrencies;
            LoginManager.OnPlayerLogin += LoginEventHandler;
            // Refreshes only once a player exists, since all values are read from the current
            // player's progression.
            if (RaceCentralClient.CurrentPlayer != null) { UpdateUserCurrencies(); }
        }

        void OnEnable()
        {
            // Catches up on changes skipped while the bar was inactive, because
            // UpdatePlayerCallback ignores updates then.
            if (RaceCentralClient.CurrentPlayer != null) { UpdateUserCurrencies(); }
        }

        void OnDisable()
        {
            ResetUIEffects();
        }

        void OnDestroy()
        {
            AvatarManager.OnAvatarChange -= ChangePicture;
            RaceCentralClient.OnPlayerUpdateEvent -= UpdatePlayerCallback;
            RaceCentralClient.OnMultiplierUpdateEvent -= OnMultiplierUpdate;
            PlayerProgression.OnStatsUpdate -= UiUpdateUserCurrencies;
            LoginManager.OnPlayerLogin -= LoginEventHandler;
        }

        void ChangePicture(Sprite newAvatar)
        {
            PlayerAvatar.sprite = newAvatar;
        }

        void SetCoinsText(bool animate = false)
        {
            // The animate flag is not used. The "n0" format adds group separators by culture, so
            // 12500 shows as "12,500" under an English culture.
            CoinsText.GetComponent<Text>().text = PlayerProgression.Coins.ToString("n0");
        }

        void SetTickets(bool animate = false)
        {
            TicketsText.GetComponent<Text>().text = PlayerProgression.Tickets.ToString("n0");

        }

        void SetAvatar()
        {
            PlayerAvatar.sprite = AvatarManager.instance.CurrentAvatar;
        }

        /// <summary>
        /// Resets the fill to zero width, then sizes it by progress within the current level.
        /// Example: the current level needs 100 XP, the next needs 250, and the player has 175.
        /// That gives expDiff 150 and expPlayer 75, so the percentage is 0.5 and the fill is half
        /// of LevelBar's width. Mathf.Lerp clamps the percentage to 0..1.
        /// </summary>
        void SetPlayerStats()
        {
            BarFill.sizeDelta = new Vector2(0, BarFill.rect.height);
            LvlText.text = "LVL. " + PlayerProgression.CurrentUserLevel.ToString();
            float expDiff = PlayerProgression.Levels[PlayerProgression.CurrentUserNextLevel].ExperienceNeeded - PlayerProgression.Levels[PlayerProgression.CurrentUserLevel].ExperienceNeeded;
            float expPlayer = PlayerProgression.Experience - PlayerProgression.Levels[PlayerProgression.CurrentUserLevel].ExperienceNeeded;
            float percentage = (expPlayer / expDiff);

            float barWidth = Mathf.Lerp(0, LevelBar.rect.width, percentage);
            BarFill.sizeDelta = new Vector2(barWidth, BarFill.rect.height);

            LeagueIcon.sprite = AvatarManager.instance.GetLeagueIcon(PlayerProgression.LeaguePoints);
        }

        private void LoginEventHandler(LoginPlayerResult value)
        {
            UpdateUserCurrencies();
        }

        void UpdatePlayerCallback(Player player)
        {
            // Skipped while inactive; OnEnable refreshes once the bar is shown again.
            if (gameObject.activeSelf) { UpdateUserCurrencies(); }
        }

        /// <summary>
        /// Redraws, in order, the coins, the tickets, the level bar with the league icon, and the
        /// avatar. It then sets the booster icon from the current MultiplierData. The animate flag
        /// reaches the setters but changes nothing.
        /// </summary>
        public void UpdateUserCurrencies(bool animate = false)
        {
            SetCoinsText(animate);
            SetTickets(animate);
            SetPlayerStats();
            SetAvatar();
            OnMultiplierUpdate(PlayerProgression.MultiplierData);
        }

        public void ToggleShopRedirectButtons(bool open)
        {
            CoinsBuyButton.SetActive(open);
            TicketsBuyButton.SetActive(open);
        }

        /// <summary>
        /// Closes all dialogs first. Outside the menu scene, it records a shop redirect and the
        /// menu as the next scene, then has TransitionManager close the current scene. Inside the
        /// menu, it switches to the shop tab, saves the track if a track editor exists, and closes
        /// any running tutorial and resets the nav bar.
        /// </summary>
        public void OnShopRedirectButtonClick()
        {
            UIDialogManager.instance.CloseAllDialogs();
            if (GameManager.CurrentScene != Enums.Scene.MenuScene)
            {
                GameManager.MenuRedirectTarget = Enums.MenuOverrideRedirects.Shop;
                GameManager.NextScene = Enums.Scene.MenuScene;
                TransitionManager.instance.CloseScene();

            }
            else
            {
                UIManager.instance.ToggleMainMenu(Enums.MenuTabTypes.Shop);
                if (TrackEditorManager.instance != null)
                {
                    TrackEditorManager.instance.SaveTrack();
                }
                if (TutorialManager.instance != null)
                {
                    TutorialManager.instance.CloseTutorial();
                    UIManager.instance.GetMenu<MainMenu>().ResetNavBar();
                }
            }
        }

        /// <summary>
        /// Runs on each stats change. The transaction's sign picks the effect for coins and tickets
        /// separately, and a zero change plays no effect.
        /// </summary>
        void UiUpdateUserCurrencies(StatsTransaction transaction, StatsTransaction oldAmount)
        {
            //Force complete all DoTween animations
            CoinsText.GetComponent<RectTransform>().DOComplete();
            // Finishing any running tweens first returns scale and colour to their end values, so
            // the scale read next is not taken mid-punch.
            TicketsText.GetComponent<RectTransform>().DOComplete();
            CoinsText.DOComplete();
            TicketsText.DOComplete();
            Vector3 coinScales = CoinsText.GetComponent<RectTransform>().localScale;
            Vector3 ticketScales = TicketsText.GetComponent<RectTransform>().localScale;

            // Effects play only while the bar is active, but the texts are refreshed at the end
            // either way.
            if (base.gameObject.activeSelf)
            {
                if (transaction.Coins < 0)
                {
                    // A loss plays a shrinking punch run with From and turns the text red, then
                    // fades it to white over one second after a 0.3 second delay. A gain uses a
                    // stretch punch and green instead.
                    CoinsText.GetComponent<RectTransform>().DOPunchScale(new Vector3(coinScales.x * -0.2f, coinScales.y * -0.2f, 1), 0.40f, 0, 0f).From();
                    CoinsText.color = Color.red;
                    CoinsText.DOColor(Color.white, 1.0f).SetDelay(0.3f);
                }
                else if (transaction.Coins > 0)
                {
                    CoinsText.GetComponent<RectTransform>().DOPunchScale(new Vector3(coinScales.x * 0.8f, coinScales.y * 1.2f, 1), 0.40f, 0, 0f);
                    CoinsText.color = Color.green;
                    CoinsText.DOColor(Color.white, 1.0f).SetDelay(0.3f);
                }

                if (transaction.Tickets < 0)
                {
                    // Tickets follow the same loss and gain pattern, with punch sizes taken from
                    // the coin text's scale.
                    TicketsText.GetComponent<RectTransform>().DOPunchScale(new Vector3(coinScales.x * -0.2f, coinScales.y * -0.2f, 1), 0.40f, 0, 0f);
                    TicketsText.color = Color.red;
                    TicketsText.DOColor(Color.white, 1.0f).SetDelay(0.3f);
                }
                else if (transaction.Tickets > 0)
                {
                    TicketsText.GetComponent<RectTransform>().DOPunchScale(new Vector3(coinScales.x * 0.8f, coinScales.y * 1.2f, 1), 0.40f, 0, 0f);
                    TicketsText.color = Color.green;
                    TicketsText.DOColor(Color.white, 1.0f).SetDelay(0.3f);
                }
            }

            // The new amounts are written after the tweens start, so the numbers change at once
            // while the effects play.
            UpdateUserCurrencies();
        }

        public void AnimatePanel()
        {
            topbarAnimator.Play("TopBarDown");
        }

        public void ToggleButtonsMask(bool open)
        {
            ButtonsMask.SetActive(open);
        }

        void ResetUIEffects()
        {
            if (CoinsEffectText != null) { CoinsEffectText.gameObject.SetActive(false); }
            if (TicketsEffectText != null) { TicketsEffectText.gameObject.SetActive(false); }
            if (LPEffectsText != null) { LPEffectsText.gameObject.SetActive(false); }
        }

        public void OnMultiplierUpdate(MultiplierData data)
        {
            // Shown only when the multiplier is strictly above 1; a multiplier of exactly 1.0
            // hides the icon.
            if (data.RewardMultiplier > 1.0f) { BoosterIcon.SetActive(true); }
            else { BoosterIcon.SetActive(false); }
        }

        void CheckBooster()
        {
        }

        void SwitchEffectFont(bool currencyReceived)
        {
        }
    }
}

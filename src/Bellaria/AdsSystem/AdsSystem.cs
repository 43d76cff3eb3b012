/*
 * Wraps the Supersonic rewarded-video SDK. After a player logs in, it starts the SDK using the
 * device's Android advertising ID. The Show methods check whether a video is available, then
 * either pause music, log analytics and play a video, or log and show a no-ad popup. The requested
 * AdPlacement is kept in currentPlacement, which the SDK callbacks read later to choose the reward
 * in GiveVideoReward and to decide whether to raise the static AdFinishedEvent. Handlers are
 * attached in OnEnable and detached in OnDisable, and the object survives scene loads, so one
 * instance serves every scene.
 */
namespace Bellaria.AdsSystem
{
    using Bellaria.AnalyticsSystem;
    using Bellaria.Azure;
    using Bellaria.Localization;
    using RaceCentral.Azure;
    using RaceCentral.Azure.Models;
    using UnityEngine;
    using UnityEngine.Events;

    public class AdsSystem : MonoBehaviour
    {
        /// <summary>
        /// Mirrors the SDK's latest availability report. Only VideoAvailabilityChangedEvent sets
        /// it, so it stays false until the SDK reports.
        /// </summary>
        public bool RewardedVideoAvailability;
        public delegate void OnAdFinish();
        /// <summary>
        /// Static, so listeners subscribe without holding a reference to this component and must
        /// remove themselves when done.
        /// </summary>
        public static event OnAdFinish AdFinishedEvent;

        /// <summary>
        /// Tags each Show request so the later reward callback knows what to grant. Empty means no
        /// request is pending, and GiveVideoReward resets to it.
        /// </summary>
        public enum AdPlacement
        {
            Empty,
            MenuCoins,
            MenuTickets,
            RaceDouble,
            RaceRetry,
            IncomeDouble,
        };

        /// <summary>
        /// Base amount for RaceDouble, stored by the two-argument ShowRewardedAdByPlacement and set
        /// back to zero once paid.
        /// </summary>
        private int tempRewardAmount;
        /// <summary>
        /// Coin count taken just before a reward transaction, so AddCallback can report how many
        /// coins were gained.
        /// </summary>
        private int oldCoins;
        private int oldTickets;

        private AdPlacement currentPlacement;
        private readonly string SUPERSONIC_KEY = "YOUR_SUPERSONIC_APP_KEY";

        private void Awake()
        {
            // Keeps this object, and so its static event subscriptions, alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Subscribes each time the component is enabled, and OnDisable removes the same handlers,
        /// so enable and disable cycles don't stack duplicate handlers.
        /// </summary>
        public void OnEnable()
        {
            LoginManager.OnPlayerLogin += OnLoggedIn;
            SetEvents();
        }

        private void SetEvents()
        {
            SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
            SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
            SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
            SupersonicEvents.onVideoStartEvent += VideoStartEvent;
            SupersonicEvents.onVideoEndEvent += VideoEndEvent;
        }

        public void OnDisable()
        {
            LoginManager.OnPlayerLogin -= OnLoggedIn;
            RemoveEvents();
        }

        /// <summary>
        /// Must mirror SetEvents exactly, because a handler left on these static events keeps this
        /// component referenced after it is destroyed.
        /// </summary>
        private void RemoveEvents()
        {
            SupersonicEvents.onRewardedVideoInitSuccessEvent -= RewardedVideoInitSuccessEvent;
            SupersonicEvents.onRewardedVideoInitFailEvent -= RewardedVideoInitFailEvent;
            SupersonicEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
            SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
            SupersonicEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
            SupersonicEvents.onVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
            SupersonicEvents.onVideoStartEvent -= VideoStartEvent;
            SupersonicEvents.onVideoEndEvent -= VideoEndEvent;
        }

        /// <summary>
        /// Any exception from starting the SDK is only logged, not rethrown, so the rest of the
        /// login handlers still run.
        /// </summary>
        private void OnLoggedIn(LoginPlayerResult value)
        {
            try
            {
                InitSuperSonic(value.Player.Id);
            }
            catch (System.Exception v)
            {
                UnityEngine.Debug.Log("AdsSystem: " + v.Message + "\nPropably editor bug, Sam fix this since it breaks lots of other things");
            }
        }

        /// <summary>
        /// Leaves currentPlacement unchanged, so the reward depends on whatever an earlier request
        /// set. After a completed reward that is Empty, which grants nothing.
        /// </summary>
        public void ShowRewardedAd()
        {
            if (Supersonic.Agent.isRewardedVideoAvailable())
            {
                // Music is paused here and resumed in GiveVideoReward, both only when music is
                // enabled.
                if (SoundManager.MusicEnabled)
                {
                    SoundManager.instance.TogglePause(true);
                }

                //
                //  Analytics
                //
                CustomAnalyticEvents.SendCustomData("AdvertisementEvent", "video_play_supersonic", "available");

                Supersonic.Agent.showRewardedVideo();
                return;
            }
            else
            {
                CustomAnalyticEvents.SendCustomData("AdvertisementEvent", "video_play_supersonic", "not_available");
                string text = BellariaLanguageManager.GetText("Popup.VideoAd.NoAd");
                RaceCentral.UI.PopupManager.ShowNotification("Video Ad!", text, RaceCentral.UI.PopupType.Error, null, RaceCentral.Enums.Size.Medium);
            }
        }

        public void ShowRewardedAdByPlacement(AdPlacement placement)
        {
            Debug.Log("placement " + placement.ToString());

            //
            //  Analytics
            //
            CustomAnalyticEvents.SendCustomData("AdvertisementEvent", placement.ToString(), "try");

            // Stored before the availability check, so the placement stays set even when no video
            // plays.
            currentPlacement = placement;
            if (Supersonic.Agent.isRewardedVideoAvailable())
            {
                if (SoundManager.MusicEnabled)
                {
                    SoundManager.instance.TogglePause(true);
                }

                // MenuTickets plays under the CareerTicket placement name, and every other
                // placement uses the SDK default.
                if (placement == AdPlacement.MenuTickets)
                {
                    //
                    //  Analytics
                    //
                    CustomAnalyticEvents.SendCustomData("AdvertisementEvent", placement.ToString(), "available");
                    CustomAnalyticEvents.SendCustomData("AdvertisementEvent", "video_play_supersonic", "available");

                    Supersonic.Agent.showRewardedVideo("CareerTicket");
                }
                else
                {
                    //
                    //  Analytics
                    //
                    CustomAnalyticEvents.SendCustomData("AdvertisementEvent", placement.ToString(), "available");
                    CustomAnalyticEvents.SendCustomData("AdvertisementEvent", "video_play_supersonic", "available");

                    Supersonic.Agent.showRewardedVideo();
                }
            }
            else
            {
                //
                //  Analytics
                //
                CustomAnalyticEvents.SendCustomData("AdvertisementEvent", placement.ToString(), "not_available");
                CustomAnalyticEvents.SendCustomData("AdvertisementEvent", "video_play_supersonic", "not_available");

                string text = BellariaLanguageManager.GetText("Popup.VideoAd.NoAd");
                RaceCentral.UI.PopupManager.ShowNotification("Video Ad!", text, RaceCentral.UI.PopupType.Error, null, RaceCentral.Enums.Size.Medium);
            }
        }

        /// <summary>
        /// Follows the one-argument flow but also stores rewardAmount for the RaceDouble payout.
        /// The amount is kept only when a video is available.
        /// </summary>
        public void ShowRewardedAdByPlacement(AdPlacement placement, int rewardAmount)
        {
            currentPlacement = placement;

            //
            //  Analytics
            //
            CustomAnalyticEvents.SendCustomData("AdvertisementEvent", placement.ToString(), "try");
            

            if (Supersonic.Agent.isRewardedVideoAvailable())
            {
                if (SoundManager.MusicEnabled)
                {
                    SoundManager.instance.TogglePause(true);
                }

                //
                //  Analytics
                //
                CustomAnalyticEvents.SendCustomData("AdvertisementEvent", placement.ToString(), "available");
                CustomAnalyticEvents.SendCustomData("AdvertisementEvent", "video_play_supersonic", "available");

                Supersonic.Agent.showRewardedVideo();
                tempRewardAmount = rewardAmount;
            }
            else
            {
                //
                //  Analytics
                //
                CustomAnalyticEvents.SendCustomData("AdvertisementEvent", placement.ToString(), "not_available");
                CustomAnalyticEvents.SendCustomData("AdvertisementEvent", "video_play_supersonic", "not_available");

                string text = BellariaLanguageManager.GetText("Popup.VideoAd.NoAd");

                RaceCentral.UI.PopupManager.ShowNotification("Video Ad!", text, RaceCentral.UI.PopupType.Error, null, RaceCentral.Enums.Size.Medium);
            }
        }

        /// <summary>
        /// Reports the coin change after a stats update. For example, with oldCoins at 500 and a
        /// returned player holding 1500 coins, the popup shows 1000. A failed result shows the
        /// error text instead.
        /// </summary>
        private void AddCallback(Result<Player> result)
        {
            if (result.Success)
            {
                string text = BellariaLanguageManager.GetText("Popup.VideoAd.AdRewards", result.Data.Coins - oldCoins);
                RaceCentral.UI.PopupManager.ShowNotification("Video Ad!", text, RaceCentral.UI.PopupType.Information, null, RaceCentral.Enums.Size.Medium);
            }
            else
            {
                string text = BellariaLanguageManager.GetText("Popup.VideoAd.AdError");
                RaceCentral.UI.PopupManager.ShowNotification("Video Ad!", text, RaceCentral.UI.PopupType.Information, null, RaceCentral.Enums.Size.Medium);
            }
        }

        /// <summary>
        /// Returns right after the no-ad popup when nothing is available. Otherwise it pauses music
        /// and plays the default placement without touching currentPlacement.
        /// </summary>
        internal void ShowRewardedAd(string v)
        {
            bool videoAvailable = Supersonic.Agent.isRewardedVideoAvailable();
            if (!videoAvailable)
            {
                //
                //  Analytics
                //
                CustomAnalyticEvents.SendCustomData("AdvertisementEvent", "video_play_supersonic", "not_available");

                string message = BellariaLanguageManager.GetText("Popup.VideoAd.NoAd");
                RaceCentral.UI.PopupManager.ShowNotification("Video Ad!", message, RaceCentral.UI.PopupType.Error, null, RaceCentral.Enums.Size.Medium);
                return;
            }

            if (SoundManager.MusicEnabled)
            {
                SoundManager.instance.TogglePause(true);
            }

            //
            //  Analytics
            //
            CustomAnalyticEvents.SendCustomData("AdvertisementEvent", "video_play_supersonic", "available");

            Supersonic.Agent.showRewardedVideo();
        }

        private void RewardedVideoInitSuccessEvent()
        {
            // Called After The Rewarded Video Unit Is Succesfully Loaded (onInitSuccess).
            // After This Callback, The Availability Status Might Change And It Is Highly
            // Recommended To Use The OnVideoAvailabilityChanged Callback As A Trigger For
            // Enabling Video Playback
        }

        private void RewardedVideoInitFailEvent(SupersonicError error)
        {
            //Called After The Rewarded Video Unit Is Failed To Load (onInitFailed).
        }

        private void RewardedVideoAdOpenedEvent()
        {
            //Called Each Time The Rewarded Video Unit Is Opened (onAdOpened).
            //Use This CallBack For Any Suitable Needs.
        }

        /// <summary>
        /// Only RaceDouble raises the event here. GiveVideoReward resets currentPlacement to Empty,
        /// so if the reward callback has already run, this close does nothing; if the close arrives
        /// first, listeners get the event a second time from the reward.
        /// </summary>
        private void RewardedVideoAdClosedEvent()
        {
            //Called After The Video Unit Is Closed Regardless Of Whether An Offer Was
            // Done Or Not. The Finer Logic For Rewarding The User Should Be Handled Using
            //The RewardedVideoAdRewaredEvent Event Delegate Above.
            if (currentPlacement == AdPlacement.RaceDouble)
            {
                if(AdFinishedEvent != null)
                {
                    AdFinishedEvent();
                }
               
            }
        }

        private void VideoAvailabilityChangedEvent(bool available)
        {
            // Cached for CheckIfTicketAvailable and RewardVideosAvailable, which both return it.
            RewardedVideoAvailability = available;
            //Indicates The Availability Of The Rewarded Video Unit. If Available Is True 
            //Then Video Playback Is Available. Else, Video Might Be Unavailable Due To No 
            //Fill Or Due To Video Capping.It Is Recommended To Use This Delegate Method As A
            //Trigger To Enable Video Playback-Enabling It By Default Might Result In Limited
            // Player Experience.
        }

        private void VideoStartEvent()
        {
            //Called Each Time The Video Starts Playing.
        }

        private void VideoEndEvent()
        {
            //Called Each Time The Video Finishes Playing.
        }

        /// <summary>
        /// The reward is chosen from currentPlacement, set by the Show call, not from the SDK's
        /// placement argument.
        /// </summary>
        private void RewardedVideoAdRewardedEvent(SupersonicPlacement placement)
        {
            //The Reward Event, You Should Reward The User With The Supplied Amount.

            //
            //  Analytics
            //
            CustomAnalyticEvents.SendCustomData("AdvertisementEvent", "video_play_supersonic", "finished");

            GiveVideoReward();
        }

        /// <summary>
        /// Builds at most one StatsTransaction. MenuCoins puts 1000 in the first slot, MenuTickets
        /// puts 1 in the second, and RaceDouble uses the stored amount times the ad multiplier,
        /// truncated by the int cast (155 at 1.5 gives 232). RaceRetry, IncomeDouble and Empty
        /// build none, so no stats update is sent for them.
        /// </summary>
        private void GiveVideoReward()
        {
            StatsTransaction transaction = null;
            switch (currentPlacement)
            {
                case AdPlacement.MenuCoins:
                    // Taken before UpdateStats runs, so it holds the pre-reward balance.
                    oldCoins = RaceCentralClient.CurrentPlayer.Coins;
                    transaction = new StatsTransaction(1000, 0, 0, 0);
                    break;
                case AdPlacement.MenuTickets:
                    oldCoins = RaceCentralClient.CurrentPlayer.Coins;
                    transaction = new StatsTransaction(0, 1, 0, 0);
                    break;
                case AdPlacement.RaceDouble:
                    oldCoins = RaceCentralClient.CurrentPlayer.Coins;
                    transaction = new StatsTransaction((int)(tempRewardAmount * PlayerProgression.MultiplierData.AdMultiplier), 0, 0, 0);
                    // Cleared so a later RaceDouble with no fresh amount pays zero instead of
                    // repeating this payout.
                    tempRewardAmount = 0;
                    break;
                case AdPlacement.RaceRetry:
                    break;
                default:
                    break;
            }
            if (transaction != null)
                PlayerProgression.UpdateStats(transaction, StatsChangeType.WatchedAd, RaceCentral.Azure.Models.Item.Default);
            // Resumes the music paused by the Show methods.
            if (SoundManager.MusicEnabled)
            {
                SoundManager.instance.TogglePause(false);
            }

            // RaceRetry and IncomeDouble notify listeners even though no stats changed, while
            // MenuCoins never raises the event.
            if (currentPlacement == AdPlacement.RaceRetry || currentPlacement == AdPlacement.RaceDouble || currentPlacement == AdPlacement.IncomeDouble || currentPlacement == AdPlacement.MenuTickets)
            {
                UnityEngine.Debug.Log("TriggeringAdFinishedEvent");
                if(AdFinishedEvent != null)
                {
                    AdFinishedEvent();
                }
                else
                {
                    UnityEngine.Debug.Log("Was null");
                }
            }

            Debug.Log("End of GiveVideoReward");
            // Reset last so the checks above still see this request's placement, and so a later
            // close callback grants nothing.
            currentPlacement = AdPlacement.Empty;
        }

        public void InitSuperSonic(string uniqueUserId)
        {
            // Client-side callbacks and the agent start must come before initRewardedVideo, which
            // takes the app key and the user ID fetched below.
            SupersonicConfig.Instance.setClientSideCallbacks(true);
            Supersonic.Agent.start();
            string appKey = SUPERSONIC_KEY;

            string userId = string.Empty;
            bool advertisementEnabled = false;

            #region | ADVERTISEMENT ID FETCHING |
            #region | ANDROID AD ID |
            // Fetches the current Activity through UnityPlayer, because getAdvertisingIdInfo takes
            // it as its context argument.
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
            AndroidJavaObject adInfo = client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);

            userId = adInfo.Call<string>("getId").ToString();
            advertisementEnabled = adInfo.Call<bool>("isLimitAdTrackingEnabled");
            #endregion
            #endregion
            Supersonic.Agent.initRewardedVideo(appKey, userId);
        }

        /// <summary>
        /// Returns the same cached video availability as RewardVideosAvailable; no ticket data is
        /// checked here.
        /// </summary>
        public bool CheckIfTicketAvailable()
        {
            bool ticketAvailable = false;
            if (RewardedVideoAvailability)
                ticketAvailable = true;
            return ticketAvailable;
        }

        void OnApplicationPause(bool isPaused)
        {
        }

        public bool RewardVideosAvailable()
        {
            return RewardedVideoAvailability;
        }
    }
}

/*
 * Shows one track's earnings panel: either a coin meter with a claim button, or a full gift meter
 * when the track has reward data. Initialize must run first, because the periodic fetch, the
 * SignalR coin callback and both click handlers read the stored track. Coin updates arrive through
 * a static SignalR event that is subscribed only while the component is enabled. Claiming coins
 * credits the player, zeroes the local count, tells the server and reschedules the fill-up
 * notification. The RewardClaimed flag then stops bar redraws until the next 60-second tick clears
 * it.
 */
using System;
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using RaceCentral.System;
using RaceCentral.UI;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 649

public class ClaimContainer : MonoBehaviour
{
    private MyTrack _myTrack;

    public GameObject ClaimMoneyContainer;
    public GameObject ClaimGiftContainer;
    public Button ClaimMoneyButton;
    public Button ClaimGiftButton;

    public Text MoneyAmountText;
    public Text LikeAmountText;

    public BaseProgressBar IncomeProgressBar;
    public BaseProgressBar LikeProgressBar;

    /// <summary>
    /// Seconds of unscaled time since the last fetch or claim, so pausing or slowing game time does
    /// not delay polling.
    /// </summary>
    private float timer;
    private bool offerAd;
    /// <summary>
    /// Set by GiveRewards. While it is true, UpdateMoneyBar zeroes incoming coin counts instead of
    /// redrawing, and the next tick past 60 seconds only clears it, skipping one fetch.
    /// </summary>
    private bool RewardClaimed;

    private void OnEnable()
    {
        Bellaria.Azure.SignalR.OnMapCoinsReceived += CoinsUpdatedCallback;
    }

    private void OnDisable()
    {
        Bellaria.Azure.SignalR.OnMapCoinsReceived -= CoinsUpdatedCallback;
    }

    private void Update()
    {
        timer += Time.unscaledDeltaTime;

        // Fetch the track's updated coins every 60 seconds
        if (timer > 60)
        {
            if (!RewardClaimed)
            {
                timer = 0;
                Bellaria.Azure.SignalR.Instance.GetMapCoins(_myTrack.Slot);
            }
            else
            {
                timer = 0;
                RewardClaimed = false;
            }
        }
    }

    private void CoinsUpdatedCallback(int slot, int coins)
    {
        // The event is static and shared by every slot's container, so updates meant for other
        // slots are ignored.
        if (slot == _myTrack.Slot)
        {
            _myTrack.CurrentCoins = coins;
            UpdateMoneyBar();
        }
    }

    #region Main methods

    public void Initialize(MyTrack trackData)
    {
        _myTrack = trackData;

        // Reward data means a gift is waiting, so the gift panel replaces the coin panel and the
        // like bar is drawn full.
        if (trackData.RewardData != null)
        {
            ClaimMoneyContainer.SetActive(false);
            ClaimGiftContainer.SetActive(true);
            UpdateLikeBar();
        }
        else
        {
            ClaimMoneyContainer.SetActive(true);
            ClaimGiftContainer.SetActive(false);
            UpdateMoneyBar();
        }

        SetNotification(trackData);
    }

    private void SetNotification(MyTrack trackData)
    {
        try
        {
            // Null when the track earns nothing per hour, in which case no timer is scheduled.
            var delay = CalculateNotificationDelay(trackData);
            if (delay != null)
            {
                // The assignment replaces whatever timer GameManager held, so the most recently
                // initialized or claimed track decides it.
                GameManager.instance.Timer = new MyTracksNotification()
                {
                    Seconds = (int)delay,
                    SetTime = DateTime.Now
                };
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Failed to add notifications: " + ex.Message);
        }
    }

    #endregion

    #region Button methods

    public void btnClaimGiftClick()
    {
        // Stays disabled until ClaimTrackRewardCallback runs, which prevents a second dialog for
        // the same reward.
        ClaimGiftButton.interactable = false;
        UIDialogManager.instance.ToggleMyTrackReward(_myTrack.RewardData, ClaimTrackRewardCallback);
    }

    public void btnClaimIncomeClick()
    {
        UIDialogManager.instance.ToggleIncomeDoubleDialog(_myTrack.MapData.Id, _myTrack.CurrentCoins, GiveRewards);
    }

    #endregion

    #region Util methods

    private void GiveRewards(int amount)
    {
        // The claimed amount goes in the first transaction field, and the other three stay zero.
        StatsTransaction trans = new StatsTransaction(amount, 0, 0, 0);
        PlayerProgression.UpdateStats(trans, RaceCentral.Azure.Models.StatsChangeType.GainedReward, RaceCentral.Azure.Models.Item.TrackRewardClaim);
        _myTrack.CurrentCoins = 0;
        RaceCentralClient.PlayerApi.ClaimCoins(_myTrack.MapData.Id);
        // Runs before RewardClaimed is set, so the bar is redrawn showing zero coins.
        UpdateMoneyBar();
        RewardClaimed = true;
        timer = 0;
        SetNotification(_myTrack);
    }

    private void UpdateMoneyBar()
    {
        if (!RewardClaimed)
        {
            // A zero balance greys the button to half brightness and blocks claiming.
            if (_myTrack.CurrentCoins != 0)
            {
                ClaimMoneyButton.interactable = true;
                ClaimMoneyButton.image.color = new Color(1, 1, 1);
            }
            else
            {
                ClaimMoneyButton.interactable = false;
                ClaimMoneyButton.image.color = new Color(.5f, .5f, .5f);
            }

            MoneyAmountText.text = _myTrack.CurrentCoins + "/" + _myTrack.MaxCoins;
            // The fill fraction is mapped onto 0 to 87.5, and the float casts avoid integer
            // division. For example, 40 of 80 coins gives 0.5, which becomes 43.75.
            IncomeProgressBar.UpdateBar(Mathf.Lerp(0f, 87.5f, (float)_myTrack.CurrentCoins / (float)_myTrack.MaxCoins), BaseProgressBar.Orientation.Horizontal, 0.15f);

        }
        else
        {
            _myTrack.CurrentCoins = 0;
        }
    }

    private void UpdateLikeBar()
    {
        LikeAmountText.text = "FULL";
        LikeProgressBar.UpdateBar(87.5f, BaseProgressBar.Orientation.Horizontal, 0.5f);
    }

    #endregion

    #region Event handlers

    void ClaimTrackRewardCallback()
    {
        ClaimGiftButton.interactable = true;
        // Refresh makes the parent slot fetch its track again, which redraws this container from
        // fresh server data.
        GetComponentInParent<MyTrackSlot>().Refresh(_myTrack.Slot);
    }

    #endregion

    private int? CalculateNotificationDelay(MyTrack track)
    {
        int? seconds = null;
        if (track.CoinsPerHour != 0)
        {
            // Hours until full are the remaining capacity divided by the hourly rate. For example,
            // max 100, current 40 and 30 per hour give 2 hours, which is 7200 seconds.
            var me = (double)(track.MaxCoins - track.CurrentCoins) / track.CoinsPerHour;
            seconds = (int)TimeSpan.FromHours(me).TotalSeconds;
        }

        return seconds;
    }
}

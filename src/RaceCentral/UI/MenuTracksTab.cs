/*
 * Controls the tab listing the player's own track slots. One mask covers the editor until the
 * player reaches the configured unlock level, and separate masks cover slots 1 and 2 until those
 * slots are bought. Initialize records the user id and passes it to SlotContainer, which loads the
 * slots, and while the tab is enabled, level-ups re-run the unlock check through Refresh. The two
 * buy handlers read the price from a label and charge it if the player can afford it, then mark
 * the slot bought and hide its mask. If the player cannot afford it, they open the shop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaceCentral.System;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    public class MenuTracksTab : BaseTab
    {
        private const int TRUE = 1;
        private const int FALSE = 0;

        public string CurrentUserId { get; private set; }
        public SlotContainer SlotContainer;
        public GameObject LockMaskOne;
        public GameObject LockMaskTwo;
        public GameObject LockMask;

        /// <summary>
        /// Recomputed on every read, so it always reflects the current level.
        /// </summary>
        private bool IsTrackEditorUnlocked
        {
            get 
            { 
                return PlayerProgression.CurrentUserLevel >= RaceCentralClient.Config.TrackEditorUnlockLevel;
            }
        }

        private void Awake()
        {
            // Passes the unlock level into the mask's translated text as a parameter.
            LockMask.GetComponentInChildren<TranslatableItem>().SetParameter(RaceCentralClient.Config.TrackEditorUnlockLevel);
        }

        private void OnEnable()
        {
            // Removed again in OnDisable, so level-ups only touch the masks while the tab is
            // shown.
            PlayerProgression.LevelUpEvent += Refresh;

            if (IsTrackEditorUnlocked)
            {
                if (LockMask != null)
                    LockMask.SetActive(false);
            }
            else
            {
                if (LockMask != null)
                    LockMask.SetActive(true);
            }

            // Slot masks are applied here even when the editor is locked, whereas Refresh only
            // updates them once it is unlocked.
            SetLockMasks();
        }

        private void SetLockMasks()
        {
            // A slot counts as bought only if a TrackSlots entry has that slot number and Bought
            // set to true. Slot 0 has no mask here.
            if (PlayerProgression.TrackSlots.Any(x => x.Slot == 1 && x.Bought == true))
                LockMaskOne.SetActive(false);
            else
                LockMaskOne.SetActive(true);

            if (PlayerProgression.TrackSlots.Any(x => x.Slot == 2 && x.Bought == true))
                LockMaskTwo.SetActive(false);
            else
                LockMaskTwo.SetActive(true);
        }

        private void OnDisable()
        {
            PlayerProgression.LevelUpEvent -= Refresh;
        }

        public void Initialize(string userId)
        {
            if (IsTrackEditorUnlocked)
            {
                if (LockMask != null)
                    LockMask.SetActive(false);
            }
            else
            {
                if (LockMask != null)
                    LockMask.SetActive(true);
            }

            CurrentUserId = userId;
            SlotContainer.Initialize(userId);
        }

        /// <summary>
        /// The signature matches LevelUpEvent. The rewards and transaction are not read; only the
        /// resulting level matters.
        /// </summary>
        void Refresh(List<LevelReward> rewards, StatsTransaction transaction)
        {
            if (IsTrackEditorUnlocked)
            {
                if (LockMask != null)
                    LockMask.SetActive(false);

                SetLockMasks();
            }
            else
            {
                if (LockMask != null)
                    LockMask.SetActive(true);
            }
        }

        public void btnLockMaskOneBuyClick(Text priceText)
        {
            try
            {
                // A non-numeric label throws FormatException before anything is charged, and the
                // catch below only logs it.
                int price = int.Parse(priceText.text);

                // The price may equal the balance: a price of 50 with 50 tickets succeeds.
                if (price <= PlayerProgression.Tickets)
                {
                    // Charges the price as a negative second transaction value.
                    PlayerProgression.UpdateStats(
                        new StatsTransaction(0, -price, 0, 0),
                        RaceCentral.Azure.Models.StatsChangeType.UsedCurrency,
                        RaceCentral.Azure.Models.Item.Default
                    );

                    var trackSlot = PlayerProgression.TrackSlots.Where(x => x.Slot == 1).FirstOrDefault();
                    // If slot 1 has no entry yet, a new one is appended, player data is saved and
                    // track achievements are re-checked. Existing entries skip this step.
                    if(trackSlot == null)
                    {
                        trackSlot = new TrackSlotData();

                        PlayerProgression.TrackSlots.Add(trackSlot);
                        DataUtils.SavePlayerData();

                        Achievements.TryUpdateTrackAchievements();
                    }
                    
                    // Runs for both new and existing entries, so a found entry that was not bought
                    // becomes bought.
                    trackSlot.Bought = true;
                    trackSlot.Slot = 1;

                    SetLockMasks();
                }
                else
                {
                    // When the balance is too low, the shop opens instead.
                    UIManager.instance.GetMenu<MainMenu>().ToggleShopTab();
                }
            }
            catch(Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        public void btnLockMaskTwoBuyClick(Text priceText)
        {
            try
            {
                // Same flow as the first buy handler, applied to slot 2.
                int price = int.Parse(priceText.text);

                if (price <= PlayerProgression.Tickets)
                {
                    PlayerProgression.UpdateStats(
                        new StatsTransaction(0, -price, 0, 0),
                        RaceCentral.Azure.Models.StatsChangeType.UsedCurrency,
                        RaceCentral.Azure.Models.Item.Default
                    );

                    var trackSlot = PlayerProgression.TrackSlots.Where(x => x.Slot == 2).FirstOrDefault();
                    if (trackSlot == null)
                    {
                        trackSlot = new TrackSlotData();

                        PlayerProgression.TrackSlots.Add(trackSlot);
                        DataUtils.SavePlayerData();

                        Achievements.TryUpdateTrackAchievements();
                    }

                    trackSlot.Bought = true;
                    trackSlot.Slot = 2;

                    SetLockMasks();
                }
                else
                {
                    UIManager.instance.GetMenu<MainMenu>().ToggleShopTab();
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
    }
}

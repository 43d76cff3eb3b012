/*
 * Gathers tour competitors and shows each tier slot's opponent and coin reward before the race.
 * OnEnable replaces the shared competitor list. If a PlayerPrefs flag reads 0, it loads offline
 * competitors; otherwise it requests online competitors, using the selected car's upgrades and the
 * player's win count as the tier. Each path ends by setting findReady, and a 30-second timeout
 * covers the case where neither does. FindingPlayers then hides the loading icon, fills the slots,
 * records ghost totals into OnlineTrackHandler.TourTierScores and, two seconds later, plays the
 * race start animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Bellaria.Facebook;
using Bellaria.Azure;

using RaceCentral.Azure.Models;
using Bellaria.GhostSystem;

namespace RaceCentral.UI
{
    public class TourStartPanel : MonoBehaviour
    {
        /// <summary>
        /// GetComponent is called again on every access; the property caches nothing.
        /// </summary>
        private OfflineTourData OfflineData
        {
            get
            {
                return GetComponent<OfflineTourData>();
            }
        }

        /// <summary>
        /// This list is static, so it is shared by all instances and outlives the panel. OnEnable
        /// replaces it rather than clearing it, so a reference fetched earlier through
        /// GetTourCompetitors keeps the old list.
        /// </summary>
        private static List<TourCompetitor> _playersInRace = new List<TourCompetitor>();
        public List<TourCompetitor> GetTourCompetitors
        {
            get
            {
                return _playersInRace;
            }
        }

        public PlayerItem[] TierPlayerItems;
        public Text[] RewardCoinItems;
        public GameObject TierRewardsPanel;
        public GameObject LoadingIcon;

        private bool findingPlayers;
        private bool findReady;

        private void OnEnable()
        {
            findingPlayers = true;
            StartCoroutine(FindingPlayers());

            //Clear this junk every new session
            _playersInRace = new List<TourCompetitor>();
            for (int i = 0; i < TierPlayerItems.Length; i++)
            {
                TierPlayerItems[i].AvatarImage.gameObject.SetActive(true);
                TierPlayerItems[i].NameText.gameObject.SetActive(true);
            }

            // GetInt returns 0 when the key is absent, so a device that never set it takes the
            // offline path.
            if (PlayerPrefs.GetInt("KEY_C_TUTORIAL_TOUR_DONE") == 0)
                StartCoroutine(GetOfflineGhosts());
            else
                GetTourGhosts();

        }

        private static float basePrice = 0;


        private void OnDisable()
        {
            StopAllCoroutines();
            findingPlayers = false;
            findReady = false;
        }

        public IEnumerator GetOfflineGhosts()
        {
            // The list is taken before OfflineData.Ready is awaited, and that same list reference
            // is checked once Ready becomes true.
            List<TourCompetitor> competitorDatas = OfflineData.LoadGhostsForMap(GameManager.CurrentTrackId);

            yield return new WaitUntil(() =>
            {
                bool b = true;
                return OfflineData.Ready == b;
            });

            // At least two offline competitors are needed. With one or none, the panel falls back
            // to the online request.
            if (competitorDatas != null && competitorDatas.Count > 1)
            {
                AddOfflineGhostData(competitorDatas);
            }
            else
                GetTourGhosts();
        }

        public void GetTourGhosts()
        {
            // Only Tour mode makes the request. The timeout starts in every mode, so in other
            // modes the slots are filled with default rewards after 30 seconds.
            if (GameManager.CurrentGameMode == Enums.GameModes.Tour)
            {
                ShowScoreLoadingIcon();

                VehicleData vehicleData = new VehicleData
                {
                    Code = GameManager.selectedCar.Code,
                    TopSpeedUpgrades = GameManager.selectedCar.TopSpeedUpgrade,
                    GripUpgrades = GameManager.selectedCar.GripUpgrade,
                    TurnSpeedUpgrades = GameManager.selectedCar.TurnSpeedUpgrade,
                };

                // The player's win count is sent as the tier.
                int tier = PlayerProgression.Wins;

                RaceCentralClient.TourApi.GetCompetitors(GameManager.CurrentTrackId, tier, vehicleData, TourGhostCallback);
            }
            StartCoroutine(WaitForTimeout(30f));
        }

        private void TestCallback()
        {
            ShowScoreLoadingIcon();
            for (int i = 0; i < TierPlayerItems.Length; i++)
            {
                int RND = Random.Range(0, AvatarManager.instance.Avatars.Length);
                TierPlayerItems[i].AvatarImage.sprite = AvatarManager.instance.Avatars[RND];
            }
        }

        private void GhostCallback(Result<GhostCarData> ghost)
        {
            if (ghost.Success)
            {
                GhostManager.Instance.AddGhost(ghost.Data);
            }
            else
            {
                ErrorManager.SendError(ghost.Error.Exception);
                Debug.Log(ghost.Error.Message);
            }
        }

        /// <summary>
        /// On success, it clears the previous tier scores, appends the competitors and registers
        /// their ghosts. On failure, it still sets findReady, so the slots are filled from config
        /// defaults.
        /// </summary>
        private void TourGhostCallback(Result<List<TourCompetitor>> ghost)
        {
            if (ghost.Success)
            {
                //Clear this junk every new session
                OnlineTrackHandler.TourTierScores.Clear();

                for (int i = 0; i < ghost.Data.Count; i++)
                {
                    _playersInRace.Add(ghost.Data[i]);
                }

                AddGhosts();
            }
            else
            {
                ErrorManager.SendError(ghost.Error.Exception);
                Debug.Log(ghost.Error.Message);
            }
            findReady = true;
        }

        /// <summary>
        /// Adds offline ghost data before calling findReady
        /// </summary>
        /// <param name="competitors"></param>
        private void AddOfflineGhostData(List<TourCompetitor> competitors)
        {
            if (competitors != null)
            {
                //Clear this junk every new session
                OnlineTrackHandler.TourTierScores.Clear();

                for (int i = 0; i < competitors.Count; i++)
                {
                    // The prize is changed in place, using the combined multiplier truncated to an
                    // int: a prize of 100 with multiplier 1.5 stays 100, because (int)1.5 is 1.
                    competitors[i].CoinPrize = competitors[i].CoinPrize * (int)PlayerProgression.MultiplierData.CoinMultipliersCombined;
                    _playersInRace.Add(competitors[i]);
                    if (competitors[i].GhostCar != null)
                        GhostManager.Instance.AddGhost(competitors[i].GhostCar);
                }
            }

            findReady = true;
        }

        private void SetPlayerItemInfo()
        {
            for (int i = 0; i < TierPlayerItems.Length; i++)
            {
                // Slot i uses competitor i's prize when there is one, otherwise TourRewardCoins[i]
                // times the truncated multiplier. For example, two competitors and three slots
                // give the third slot the config value. RewardCoinItems and TourRewardCoins must
                // be at least as long as TierPlayerItems.
                if (_playersInRace.Count > i && _playersInRace[i] != null)
                {
                    TierPlayerItems[i].RewardCoins = _playersInRace[i].CoinPrize;
                    RewardCoinItems[i].text = _playersInRace[i].CoinPrize.ToString();
                }
                else
                {
                    TierPlayerItems[i].RewardCoins = RaceCentralClient.Config.TourRewardCoins[i] * (int)PlayerProgression.MultiplierData.CoinMultipliersCombined;
                    RewardCoinItems[i].text = TierPlayerItems[i].RewardCoins.ToString();
                }

                if (_playersInRace.Count > i && _playersInRace[i] != null && _playersInRace[i].GhostCar != null)
                {
                    TierPlayerItems[i].AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(
                     _playersInRace[i].GhostCar.Highscore.Player.AvatarCode,
                    _playersInRace[i].GhostCar.Highscore.Player.FacebookId,
                  80,
                    TierPlayerItems[i].PictureCallback);
                    TierPlayerItems[i].NameText.text = _playersInRace[i].GhostCar.Highscore.Player.Nickname;
                    TierPlayerItems[i].LeagueImage.sprite = AvatarManager.instance.GetLeagueIcon(_playersInRace[i].GhostCar.Highscore.Player.LeaguePoints);

                    // If no avatar sprite is available when this runs, the empty avatar is shown
                    // instead of a blank image.
                    if (TierPlayerItems[i].AvatarImage.sprite == null)
                    {
                        TierPlayerItems[i].AvatarImage.sprite = AvatarManager.instance.EmptyPlayerAvatar;
                    }
                }
                else
                {
                    TierPlayerItems[i].AvatarImage.sprite = AvatarManager.instance.EmptyPlayerAvatar;
                    TierPlayerItems[i].NameText.text = "-";
                    TierPlayerItems[i].LeagueImage.enabled = false;
                }
            }

            // Totals are added in competitor order for every competitor that has a ghost car,
            // including any beyond the number of slots.
            for (int i = 0; i < _playersInRace.Count; i++)
            {
                if (_playersInRace[i].GhostCar != null)
                    OnlineTrackHandler.TourTierScores.Add(_playersInRace[i].GhostCar.Highscore.Total);
            }
        }

        public void ShowEmptyPlayerItems()
        {
            for (int i = 0; i < TierPlayerItems.Length; i++)
            {
                TierPlayerItems[i].gameObject.SetActive(true);
            }
        }

        private void FillPlayerItems()
        {
            TierRewardsPanel.SetActive(true);

            for (int i = 0; i < TierPlayerItems.Length; i++)
            {
                TierPlayerItems[i].gameObject.SetActive(true);
            }
            Invoke("ContinueToRace", 2f);
        }

        private IEnumerator FindingPlayers()
        {
            while (findingPlayers)
            {
                // The loop body runs once: the flags are cleared, the slots filled, and
                // ContinueToRace is scheduled by FillPlayerItems.
                yield return new WaitUntil(() => findReady == true);
                HideScoreLoadingIcon();
                findReady = false;
                findingPlayers = false;
                SetPlayerItemInfo();
                FillPlayerItems();
            }
            yield return null;
        }


        private void AddGhosts()
        {
            for (int i = 0; i < _playersInRace.Count; i++)
            {
                if (_playersInRace[i].GhostCar != null)
                    GhostManager.Instance.AddGhost(_playersInRace[i].GhostCar);
            }
        }

        private IEnumerator WaitForTimeout(float time)
        {
            yield return new WaitForSeconds(time);
            if (!findReady)
            {
                findReady = true;
            }
        }

        public void ShowScoreLoadingIcon()
        {
            LoadingIcon.SetActive(true);
            LoadingIcon.GetComponent<LoadingIcon>().StartLoadingAnimation();
        }
        public void HideScoreLoadingIcon()
        {
            LoadingIcon.SetActive(false);
        }

        /// <summary>
        /// Random.Range with ints excludes the upper bound, so the name is followed by a four-digit
        /// number from 1000 to 9999.
        /// </summary>
        public static string GenerateRandomNameWithNumber()
        {
            string randomName = RaceCentralClient.Config.RandomNames[Random.Range(0, RaceCentralClient.Config.RandomNames.Length)];
            string result = randomName + Random.Range(1000, 10000);
            return result;
        }

        private void ContinueToRace()
        {
            InGameUIManager.instance.AnimationHandler.AnimateRaceStartEnd();
        }
    }
}

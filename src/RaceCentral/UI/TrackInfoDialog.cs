/*
 * Shows statistics for one track: league icon, player count and votes, plus coins per hour for the
 * track's creator. Initialize stores the map id and creator flag and requests MyTrackStatistics.
 * GetMyTrackCallback fills the fields and removes the loading mask. Awake, OnEnable and OnDisable
 * all raise the mask, so it covers the panel until a successful response arrives. Resuming the app
 * requests the statistics again for the stored map id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Bellaria.Azure;
using Bellaria.Facebook;
using Bellaria.Localization;
using RaceCentral.Azure.Models;

namespace RaceCentral.UI
{
    public class TrackInfoDialog : BaseDialog
    {
        public GameObject LoadingMask;
        public GameObject TopPanel;
        public GameObject BottomPanel;
        public Image LeagueIcon;
        public Text PlayerCount;
        public Text CoinAmount;
        public Text VoteAmount;
        public Text CPHAmount;
        public Button ClaimCoinsButton;
        public BaseProgressBar BlueProgressBar;
        public BaseProgressBar TicketProgressBar;
        public BaseProgressBar VoteProgressBar;

        private string _mapId;
        private int _coinAmount;
        private int _coinsPerHour;
        private int _maxCoins;
        private bool _isCreator;
        private DateTime _refreshTime;
        private float timer;

        /// <summary>
        /// Called with false when the app resumes; before Initialize, _mapId is still null.
        /// </summary>
        void OnApplicationPause(bool value)
        {
            if (!value) RaceCentralClient.PlayerApi.GetMyTrackStatistics(_mapId, GetMyTrackCallback);
        }

        #region OPEN-CLOSE LOGIC

        private void Awake()
        {
            LoadingMask.SetActive(true);
        }

        private void OnEnable()
        {
            LoadingMask.SetActive(true);
        }

        private void OnDisable()
        {
            LoadingMask.SetActive(true);
        }
        #endregion

        public void Initialize(string mapId, bool isCreator)
        {
            _isCreator = isCreator;
            _mapId = mapId;

            // The panel is hidden for non-creators here and again in the callback.
            if (!isCreator)
                BottomPanel.SetActive(false);
            else
                BottomPanel.SetActive(true);

            RaceCentralClient.PlayerApi.GetMyTrackStatistics(mapId, GetMyTrackCallback);
        }

        /// <summary>
        /// On failure nothing changes, so the loading mask stays visible.
        /// </summary>
        private void GetMyTrackCallback(Result<MyTrackStatistics> result)
        {
            if (result.Success)
            {

                LeagueIcon.sprite = AvatarManager.instance.GetLeagueRankIcon(PlayerProgression.GetLeagueIndex(result.Data.TargetTimeLeaguePoints));

                LoadingMask.SetActive(false);
                PlayerCount.text = result.Data.TotalPlayers.ToString();             


                // Held as floats only for the text; whole numbers still print plainly, for example
                // 3 and 10 show as "3/10".
                float upVotes = result.Data.TotalVotes;
                float upVotesMax = result.Data.MaxVotes;

                VoteAmount.text = upVotes + "/" + upVotesMax;

                if (_isCreator)
                {
                    CPHAmount.text = "+" + result.Data.CoinsPerHour.ToString();
                }
                else
                {
                    BottomPanel.SetActive(false);
                }
            }
        }
    }
}

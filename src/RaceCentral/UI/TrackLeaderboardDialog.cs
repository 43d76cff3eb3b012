/*
 * Shows the top 10 tour scores for one track, sorted by total and filtered by league. It also
 * shows a separate row for the player when they rank lower. Initialize stores the track id and
 * requests the scores; GetScoresCallback then rebuilds the list. The callback applies a response
 * only if its first score belongs to GameManager.CurrentTrackId, and it copies the player's best
 * total into GameManager.CurrentPlayerBestTotal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using Bellaria.Facebook;
using System.Collections.Generic;
using System.Linq;
using Bellaria;
namespace RaceCentral.UI
{
    public class TrackLeaderboardDialog : BaseDialog
    {
        #region VARIABLES
        public List ScoreList;
        public GameObject PlayerScoreItem;
        public GameObject LeaderboardItemPrefab;
        public GameObject ScoreLoadingIcon;

        private string _trackId;
        /// <summary>
        /// Background tint for the current user's own row in the list.
        /// </summary>
        private UnityEngine.Color playerColor = new UnityEngine.Color(0.66f, 0.26f, 0.26f);
        #endregion

        public void Initialize(string paramTrackId)
        {
            _trackId = paramTrackId;
            GetScores(_trackId);
        }

        /// <summary>
        /// A null or empty id makes no request and shows no loading icon.
        /// </summary>
        public void GetScores(string trackId = null)
        {

            if (!string.IsNullOrEmpty(trackId))
            {
                ShowScoreLoadingIcon();
                RaceCentralClient.HighscoreApi.GetTourScore(trackId, 10, SortBy.Total, FilterBy.League, GetScoresCallback);
            }
        }

        /// <summary>
        /// Positions 1 to 10 are already in the list, so the bottom row is only filled and shown
        /// for a position above 10. For example, position 14 shows "14" with the player's best lap.
        /// Otherwise, and when no score is found, it is hidden.
        /// </summary>
        private void SetPlayerScore(bool scoreFound, int playerPosition, BaseHighscore score)
        {
            if (scoreFound)
            {
                if (playerPosition > 10) // player is outside the listed scores, so show the item in the bottom
                {
                    var it = PlayerScoreItem.GetComponent<LeaderboardItem>();
                    it.AvatarCode = score.Player.AvatarCode;
                    it.BestLap = score.BestLap;
                    it.NickName = score.Player.Nickname;
                    it.LeaguePoints = score.Player.LeaguePoints;
                    it.AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(it.AvatarCode, score.Player.FacebookId, 80, it.PictureCallback);
                    it.PositionText.text = playerPosition.ToString();
                    it.NameText.text = it.NickName;
                    it.Player = score.Player;
                    it.TimeText.text = GameManager.FloatToTime(it.BestLap);

                    if (!PlayerScoreItem.activeSelf)
                        PlayerScoreItem.SetActive(true);
                }
                else
                    PlayerScoreItem.SetActive(false);
            }
            else
            {
                PlayerScoreItem.SetActive(false);
            }
        }

        /// <summary>
        /// Old items are destroyed before the new ones are built. Position is incremented before
        /// the stripe check, so the first row (position now 2) has its background off and the
        /// second has it on, alternating from there. The current user's row always gets its
        /// background back on, tinted with playerColor.
        /// </summary>
        public void SetScores(List<BaseHighscore> highscores)
        {
            ScoreList.ClearAndDestroyListItems();
            var position = 1;
            foreach (var score in highscores)
            {
                var newItem = Instantiate(LeaderboardItemPrefab);
                var item = newItem.GetComponent<LeaderboardItem>();
                item.Player = score.Player;
                item.BestLap = score.BestLap;
                item.Total = score.Total;
                item.NickName = score.Player.Nickname;
                item.AvatarCode = score.Player.AvatarCode;
                item.Position = position;
                position++;
                item.NameText.text = item.NickName;
                item.TimeText.text = GameManager.FloatToTime(item.BestLap);
                item.PositionText.text = item.Position.ToString();
                item.AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(item.AvatarCode, score.Player.FacebookId, 80, item.PictureCallback);

                if (position % 2 == 0)
                {
                    item.GetComponent<Image>().enabled = false;
                }

                else
                {
                    item.GetComponent<Image>().enabled = true;
                }

                if (score.Player.Id == GameManager.UserId)
                {
                    item.GetComponent<Image>().enabled = true;
                    item.GetComponent<Image>().color = playerColor;
                }

                ScoreList.AddItem(item);
            }
        }

        /// <summary>
        /// On failure the loading icon keeps spinning. An empty score list shows the failed-load
        /// icon. A response whose first score is for another map hides the icon but leaves the old
        /// list in place.
        /// </summary>
        private void GetScoresCallback(Result<TourScoreResult> response)
        {
            if (response.Success)
            {
                HideScoreLoadingIcon();
                if (response.Data.Scores.Count > 0)
                {
                    if (response.Data.Scores[0].Highscore.MapId.Equals(GameManager.CurrentTrackId))
                    {
                        if (response.Data.PlayerScore != null)
                        {
                            GameManager.CurrentPlayerBestTotal = response.Data.PlayerScore.Highscore.Total;
                        }
                        // Rows are numbered in the order the server returns them.
                        SetScores(response.Data.Scores.Select(x => x.Highscore).ToList());

                        if (response.Data.PlayerScore != null)
                            SetPlayerScore(true, response.Data.PlayerScore.Position, response.Data.PlayerScore.Highscore);
                        else
                            SetPlayerScore(false, 0, null);
                    }
                }

                else
                {
                    FailLoadScoresIcon();
                }
            }
        }



        public void ShowScoreLoadingIcon()
        {
            ScoreLoadingIcon.SetActive(true);
            ScoreLoadingIcon.GetComponent<LoadingIcon>().StartLoadingAnimation();
        }
        public void HideScoreLoadingIcon()
        {
            ScoreLoadingIcon.SetActive(false);
        }

        public void FailLoadScoresIcon()
        {
            ScoreLoadingIcon.SetActive(true);
            ScoreLoadingIcon.GetComponent<LoadingIcon>().FailLoad();
        }

    }
}

/*
 * Pause-screen leaderboard for the active event: each time it is enabled, it requests the top 10
 * event scores sorted by best lap and shows a loading icon until the reply arrives. On success the
 * reply is stored, the player's own position and best lap are copied into EventManager, and the
 * list rows are refilled. On failure the icon switches to its failed state. Rows are reused when
 * their count matches the reply and rebuilt from the prefab otherwise. Each row is striped by its
 * 1-based place, and the player's row is highlighted.
 */
using System;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;
using Bellaria.Facebook;

namespace RaceCentral.UI
{
    public class EventPausePanel : MonoBehaviour
    {
        [Header("Score List")] public List SessionScoreList;


        [Header("UI Item Prefabs")] public GameObject HighscoreItemPrefab;

        [Header("Buttons")] public GameObject ResumeButton;

        public GameObject MenuButton;

        [Header("Loading Icon")] public GameObject LoadingIcon;


        private ScoreResult _sessionScoreResults;
        private bool active;
        private Color playerColor = new Color(0.66f, 0.26f, 0.26f);

        private void OnEnable()
        {
            // The reply arrives later through SessionScoreCallback; EventManager.ActiveEvent must
            // be set before the panel is enabled.
            RaceCentralClient.HighscoreApi.GetEventScore(EventManager.ActiveEvent.EventId,
                EventManager.ActiveEvent.EventPoolId, 10,
                SortBy.BestLap, SessionScoreCallback);
            ShowScoreLoadingIcon();
        }

        /// <summary>
        /// Relies on _sessionScoreResults having been set by SessionScoreCallback; before the first
        /// reply it is null.
        /// </summary>
        public void CreateScoreItems()
        {
            // With equal counts the existing rows are kept and only their data is overwritten,
            // with no destroy and re-create.
            if (_sessionScoreResults.Scores.Count == SessionScoreList.Items.Count)
            {
                int tempCounter = 1;
                for (int i = 0; i < SessionScoreList.Items.Count; i++)
                {
                    HighscoreItem highscoreItem = SessionScoreList.Items[i].GetComponent<HighscoreItem>();

                    SetScoreItemData(highscoreItem, _sessionScoreResults.Scores[i], tempCounter);
                    tempCounter++;
                }
            }
            else
            {
                SessionScoreList.ClearAndDestroyListItems();
                int tempCounter = 1;
                foreach (ScoreboardItem scoreItem in _sessionScoreResults.Scores)
                {
                    GameObject scoreItemGameObject = Instantiate(HighscoreItemPrefab);
                    HighscoreItem highscoreItem = scoreItemGameObject.GetComponent<HighscoreItem>();

                    SetScoreItemData(highscoreItem, scoreItem, tempCounter);

                    tempCounter++;
                    SessionScoreList.AddItem(highscoreItem);
                }
            }
        }

        public void SetScoreItemData(HighscoreItem paramHighscoreItem, ScoreboardItem scoreItem, int paramIndex)
        {
            paramHighscoreItem.Player = scoreItem.Highscore.Player;
            paramHighscoreItem.BestLap = scoreItem.Highscore.BestLap;
            paramHighscoreItem.Total = scoreItem.Highscore.Total;
            paramHighscoreItem.Position = scoreItem.Position;
            paramHighscoreItem.NickName = scoreItem.Highscore.Player.Nickname;
            paramHighscoreItem.AvatarCode = scoreItem.Highscore.Player.AvatarCode;
            paramHighscoreItem.NameText.text = paramHighscoreItem.NickName;
            paramHighscoreItem.PositionText.text = paramHighscoreItem.Position.ToString();
            paramHighscoreItem.AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(paramHighscoreItem.AvatarCode,
                paramHighscoreItem.Player.FacebookId, 80, paramHighscoreItem.PictureCallback);

            // Cup mode shows the total time; every other mode shows the best lap.
            if (GameManager.CurrentGameMode == Enums.GameModes.Cup)
            {
                paramHighscoreItem.TimeText.text = GameManager.FloatToTime(paramHighscoreItem.Total, "#0:00:00");
            }
            else
            {
                paramHighscoreItem.TimeText.text = GameManager.FloatToTime(paramHighscoreItem.BestLap, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND);
            }

            // paramIndex is 1-based, so rows 1, 3 and 5 keep their background and rows 2, 4 and 6
            // hide it.
            if (paramIndex % 2 == 0)
            {
                paramHighscoreItem.GetComponent<Image>().enabled = false;
            }
            else
            {
                paramHighscoreItem.GetComponent<Image>().enabled = true;
            }


            // Applied after the striping, so the player's row always shows its background in
            // playerColor, whatever its place.
            if (paramHighscoreItem.Player.Id == GameManager.UserId)
            {
                paramHighscoreItem.GetComponent<Image>().enabled = true;
                paramHighscoreItem.GetComponent<Image>().color = playerColor;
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

        public void FailLoadScoresIcon()
        {
            LoadingIcon.SetActive(true);
            LoadingIcon.GetComponent<LoadingIcon>().FailLoad();
        }

        private void SessionScoreCallback(Bellaria.Azure.Result<ScoreResult> result)
        {
            if (result.Success)
            {
                HideScoreLoadingIcon();
                _sessionScoreResults = result.Data;
                // When PlayerScore is null, the EventManager position and best lap keep their
                // earlier values.
                if (result.Data.PlayerScore != null)
                {
                    EventManager.CurrentPlayerEventSessionPosition = result.Data.PlayerScore.Position;
                    EventManager.CurrentPlayerEventSessionBestLap = result.Data.PlayerScore.Highscore.BestLap;
                }

                CreateScoreItems();
            }
            else
            {
                FailLoadScoresIcon();
            }
        }
    }
}

/*
 * Loads and shows two top-ten score lists for a track, one global and one for the player's
 * friends, using the highscore call that fits the current game mode. Initialize starts a request
 * only for a list whose flag is not yet set, and a flag is set only when its request succeeded, so
 * a failed list is asked for again next time. ClearScoreFlags makes the next Initialize reload
 * both lists. The global and friend requests share one loading icon.
 */
using System;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// The leaderboards of the race info dialog: the top scores of the track in the current game
    /// mode, of everyone and of the player's friends. Each is loaded once until ClearScoreFlags.
    /// </summary>
    public class RaceInfoLeaderboards : MonoBehaviour
    {
        /// <summary>
        /// Top ten: passed as the limit of every score request.
        /// </summary>
        private const int SCORE_LIMIT = 10;

        public List GlobalScoreList;
        public List FriendScoreList;
        public GameObject LeaderboardItemPrefab;
        public GameObject LoadingIcon;

        /// <summary>
        /// True once the global list has been filled successfully.
        /// </summary>
        private bool _globalScoresSet;
        private bool _friendScoresSet;

        public void ClearScoreFlags()
        {
            _globalScoresSet = false;
            _friendScoresSet = false;
        }

        public void Initialize(string mapId)
        {
            if (!_globalScoresSet)
            {
                LoadingIcon.SetActive(true);
                LoadingIcon.GetComponent<LoadingIcon>().StartLoadingAnimation();
                // The lambda stores SetScores' result, so the flag is only true after a successful
                // answer.
                GetScores(mapId, null, (ok, data) => { _globalScoresSet = SetScores(ok, data, GlobalScoreList); });
            }
            if (!_friendScoresSet)
                GetScores(mapId, RaceCentralClient.GetFriendsList(true), (ok, data) => { _friendScoresSet = SetScores(ok, data, FriendScoreList); });
        }

        private void GetScores(string mapId, string[] friendIds, Action<bool, ScoreResult> callback)
        {
            // Cup scores come from the selected cup and are sorted by total time; event scores
            // come from the active event, ignore the track id and are sorted by best lap; every
            // other mode uses the track's tour scores sorted by total time.
            switch (GameManager.CurrentGameMode)
            {
                case Enums.GameModes.Cup:
                    RaceCentralClient.HighscoreApi.GetCupScore(mapId, SCORE_LIMIT, SortBy.Total, CupManager.SelectedCup.CupId, CupManager.SelectedCup.CupPoolId,
                        r => callback(r.Success, r.Data), null, friendIds);
                    break;
                case Enums.GameModes.Event:
                    RaceCentralClient.HighscoreApi.GetEventScore(EventManager.ActiveEvent.EventId, EventManager.ActiveEvent.EventPoolId, SCORE_LIMIT, SortBy.BestLap, r => callback(r.Success, r.Data), null, friendIds);
                    break;
                default:
                    RaceCentralClient.HighscoreApi.GetTourScore(mapId, SCORE_LIMIT, SortBy.Total, FilterBy.Global,
                        r => callback(r.Success, r.Data), null, friendIds);
                    break;
            }
        }

        private bool SetScores(bool success, ScoreResult result, List list)
        {
            // The icon is hidden when either answer arrives, failed or not, so the first answer to
            // arrive hides it.
            LoadingIcon.SetActive(false);
            if (!success)
                return false;

            // Old rows are destroyed only after a successful answer, so a failure leaves the last
            // shown list in place.
            list.ClearAndDestroyListItems();
            foreach (ScoreboardItem score in result.Scores)
            {
                LeaderboardItem item = Instantiate(LeaderboardItemPrefab).GetComponent<LeaderboardItem>();
                item.Player = score.Highscore.Player;
                item.NickName = score.Highscore.Player.Nickname;
                item.AvatarCode = score.Highscore.Player.AvatarCode;
                item.Position = score.Position;
                item.BestLap = score.Highscore.BestLap;
                item.Total = score.Highscore.Total;
                item.NameText.text = item.NickName;
                item.PositionText.text = item.Position.ToString();
                // The shown time matches the sort: best lap in event mode, total time otherwise.
                item.TimeText.text = GameManager.FloatToTime(GameManager.CurrentGameMode == Enums.GameModes.Event ? item.BestLap : item.Total);
                // The avatar sprite returned now is shown first; PictureCallback replaces it when
                // the picture has been downloaded.
                item.AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(item.AvatarCode, item.Player.FacebookId, 80, item.PictureCallback);
                list.AddItem(item);
            }
            return true;
        }
    }
}

/*
 * Builds the post-race result screens. ShowResultPanel switches panels by finished race type, the
 * Set methods fill the race, friend and cup standing lists from instantiated prefabs, and the
 * Check methods judge the player's result and pass it to the cup, event, boss or time attack
 * panels. Init must run first, because it caches the time attack panel and the progression
 * snapshots that the experience animations later rely on. For tour races, CheckPlayerTourResults
 * stores resultType, which SetTimeAttackScore, UpdateTourScores and WaitBeforeResults read
 * afterwards. Cup standings read the positions already placed in HighscoreList, so SetScores has
 * to run before SetCupStandings.
 */
using UnityEngine;
using System.Collections;
using RaceCentral.Azure.Models;
using Bellaria.Facebook;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    //<summary>
    //The score board displayed after completing a tour mode track
    //</summary>
    public class HighscoreDialog : BaseDialog
    {
        [Header("Panels")]
        public GameObject ResultPanel;
        public GameObject CupStandingsPanel;
        public GameObject TourProgressPanel;
        public GameObject TimeAttackRewardPanel;
        public GameObject GenericFinishPanel;
        public GameObject TrackTestResultPanel;
        public GameObject MyTracksResultPanel;
        public GameObject BossResultPanel;
        public GameObject ButtonsPanel;

        [Header("UI Item Prefabs")]
        public GameObject HighscoreItemPrefab;
        public GameObject CupStandingPrefab;

        [Header("Score Lists")]
        public List HighscoreList;
        public List StandingsList;
        public List FriendScoreList;


        [Header("Buttons")]
        public GameObject ContinueButton;
        public GameObject RetryButton;
        public GameObject NextRaceButton;

        /// <summary>
        /// Set by CheckPlayerTourResults before SetTimeAttackScore and the methods it calls read
        /// it.
        /// </summary>
        Enums.TimeAttackResults resultType;
        /// <summary>
        /// Row tint that marks the local player's entry in every list.
        /// </summary>
        Color playerColor = new Color(0.66f, 0.26f, 0.26f);

        OfflineResultUI offLineResultElements;
        TimeAttackResultUI taResultElements;

        public RewardTier CurrentRewardTier { get; set; }
        int oldTier = 0;
        /// <summary>
        /// Reset at the start of each CheckPlayerCupResults call.
        /// </summary>
        bool playerResultsFound = false;
        [HideInInspector]
        public bool UpdateScore = false;

        /// <summary>
        /// Caches the time attack panel component used by SetTimeAttackScore, WaitBeforeResults and
        /// CheckProgression, and snapshots progression on both result panels before experience
        /// changes.
        /// </summary>
        public void Init()
        {
            taResultElements = TimeAttackRewardPanel.GetComponent<TimeAttackResultUI>();
            taResultElements.CacheCurrentProgression();
            GenericFinishPanel.GetComponent<GenericFinishPanel>().CacheCurrentProgression();
        }

        /// <summary>
        /// Replaces the race highscore rows; a null list leaves the list empty. Positions follow
        /// list order starting at 1, so the incoming order is the displayed ranking.
        /// </summary>
        public void SetScores(List<BaseHighscore> highscores)
        {
            HighscoreList.ClearAndDestroyListItems();

            if (highscores != null)
            {
                int i = 1;
                foreach (var entry in highscores)
                {
                    GameObject scoreTextField = Instantiate(HighscoreItemPrefab);
                    var scoreItem = scoreTextField.GetComponent<HighscoreItem>();
                    scoreItem.Player = entry.Player;
                    scoreItem.BestLap = entry.BestLap;
                    scoreItem.Total = entry.Total;
                    scoreItem.NickName = entry.Player.Nickname;
                    scoreItem.AvatarCode = entry.Player.AvatarCode;

                    scoreItem.Position = i;
                    i++;

                    scoreItem.NameText.text = scoreItem.NickName;
                    scoreItem.PositionText.text = scoreItem.Position.ToString();
                    scoreItem.AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(scoreItem.AvatarCode, entry.Player.FacebookId, 80, scoreItem.PictureCallback);

                    scoreItem.TimeText.text = GameManager.FloatToTime(scoreItem.Total, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND);

                    // i has already been advanced here, so the first row (i = 2) has its
                    // background disabled and the second enabled, alternating from there. The
                    // player's row is then always enabled and tinted.
                    if (i % 2 == 0)
                    {
                        scoreItem.GetComponent<Image>().enabled = false;
                    }
                    else
                    {
                        scoreItem.GetComponent<Image>().enabled = true;
                    }
                    if (entry.Player.Id == GameManager.UserId)
                    {
                        scoreItem.GetComponent<Image>().enabled = true;
                        scoreItem.GetComponent<Image>().color = playerColor;
                    }

                    HighscoreList.AddItem(scoreItem);
                }
            }
        }

        /// <summary>
        /// Rebuilds the cup standings. Each row's race points come from the same player's row in
        /// HighscoreList, so SetScores must already have filled that list for this race. A player
        /// with no row there keeps the prefab's RacePoints.
        /// </summary>
        public void SetCupStandings(List<CupStandingItem> cupHighscores)
        {
            StandingsList.ClearAndDestroyListItems();

            int i = 0;
            foreach (var entry in cupHighscores)
            {
                GameObject scoreTextField = Instantiate(CupStandingPrefab);
                var scoreItem = scoreTextField.GetComponent<CupscoreItem>();
                scoreItem.AvatarCode = entry.Player.AvatarCode;
                scoreItem.Position = i + 1;
                scoreItem.Player = entry.Player;
                scoreItem.NickName = entry.Player.Nickname;
                scoreItem.Points = entry.Score;

                int raceTotal = 0;
                for (int j = 0; j < HighscoreList.Items.Count; j++)
                {
                    // Skips list entries whose object has been destroyed, which Unity's null
                    // comparison reports as null.
                    if (HighscoreList.Items[j].gameObject != null)
                    {
                        if (HighscoreList.Items[j].GetComponent<HighscoreItem>().Player.Id == scoreItem.Player.Id)
                        {
                            raceTotal = HighscoreList.Items[j].GetComponent<HighscoreItem>().Position;
                            raceTotal = GetRacePoints(raceTotal);
                            scoreItem.RacePoints = raceTotal;
                        }
                    }
                }
                // i is advanced after the position is set, so unlike SetScores the first standings
                // row (i = 1) keeps its background.
                i++;

                scoreItem.Avatar.sprite = AvatarManager.instance.GetPlayerAvatar(scoreItem.AvatarCode, scoreItem.Player.FacebookId, 80, scoreItem.PictureCallback);
                scoreItem.NameText.text = scoreItem.NickName;
                scoreItem.PositionText.text = scoreItem.Position.ToString();
                scoreItem.RacePointsText.text = "+ " + scoreItem.RacePoints.ToString();
                scoreItem.PointsText.text = scoreItem.Points.ToString();

                if (i % 2 == 0)
                {
                    scoreItem.GetComponent<Image>().enabled = false;
                }
                else
                {
                    scoreItem.GetComponent<Image>().enabled = true;
                }
                if (scoreItem.Player.Id == GameManager.UserId)
                {
                    scoreItem.GetComponent<Image>().enabled = true;
                    scoreItem.GetComponent<Image>().color = playerColor;
                }

                StandingsList.AddItem(scoreItem);
            }
        }

        /// <summary>
        /// Builds rows the same way as SetScores, but for the friends list. There is no null check,
        /// so friendScores must be a list.
        /// </summary>
        public void SetFriendScores(List<BaseHighscore> friendScores)
        {
            FriendScoreList.ClearAndDestroyListItems();

            int i = 1;
            foreach (var entry in friendScores)
            {
                GameObject scoreTextField = Instantiate(HighscoreItemPrefab);
                var scoreItem = scoreTextField.GetComponent<HighscoreItem>();
                scoreItem.Player = entry.Player;
                scoreItem.BestLap = entry.BestLap;
                scoreItem.Total = entry.Total;
                scoreItem.NickName = entry.Player.Nickname;
                scoreItem.AvatarCode = entry.Player.AvatarCode;

                scoreItem.Position = i;
                i++;

                scoreItem.NameText.text = scoreItem.NickName;
                scoreItem.PositionText.text = scoreItem.Position.ToString();
                scoreItem.AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(scoreItem.AvatarCode, entry.Player.FacebookId, 80, scoreItem.PictureCallback);

                scoreItem.TimeText.text = GameManager.FloatToTime(scoreItem.Total, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND);

                if (i % 2 == 0)
                {
                    scoreItem.GetComponent<Image>().enabled = false;
                }
                else
                {
                    scoreItem.GetComponent<Image>().enabled = true;
                }
                if (entry.Player.Id == GameManager.UserId)
                {
                    scoreItem.GetComponent<Image>().enabled = true;
                    scoreItem.GetComponent<Image>().color = playerColor;
                }

                FriendScoreList.AddItem(scoreItem);
            }
        }

        /// <summary>
        /// Maps the session best to a reward tier, records it through SetWins and the quest check,
        /// and updates the stored score. It then fills the reward panel according to resultType and
        /// starts the reward presentation.
        /// </summary>
        public void SetTimeAttackScore(List<BaseHighscore> highscore, float sessionTotalBest, float currentPlayerBestTotal, int currentPlayerPosition)
        {
            int tier = 0;
            tier = GetCurrentRewardTier(sessionTotalBest);

            PlayerProgression.SetWins(tier);

            CurrentRewardTier = (RewardTier)tier;

            QuestManager.instance.Checker.QuestCheck(Enums.QuestType.TourRace, tier);

            var oldTier = OnlineTrackHandler.OnlineTracks[OnlineTrackHandler.instance.GetTrackIndexWithID(GameManager.CurrentTrackId)].PlayerTier;

            UpdateTourScores(tier);

            switch (resultType)
            {
                case Enums.TimeAttackResults.GlobalRecord:
                    taResultElements.SetRewardTierValues((RewardTier)tier);
                    taResultElements.SetTierPlayerItemInfo(tier);
                    StartCoroutine(WaitBeforeResults(2.3f, false));

                    break;
                case Enums.TimeAttackResults.PersonalRecord:
                    taResultElements.SetRewardTierValues((RewardTier)tier);
                    taResultElements.SetTierPlayerItemInfo(tier);
                    StartCoroutine(WaitBeforeResults(2.3f, false));

                    break;
                // NoImprovement still shows the tier values but adds the no-reward finish values;
                // NoScoresError shows only the no-reward values.
                case Enums.TimeAttackResults.NoImprovement:
                    taResultElements.SetRewardTierValues((RewardTier)tier);
                    taResultElements.SetNoRewardsFinishValues();
                    taResultElements.SetTierPlayerItemInfo(tier);
                    StartCoroutine(WaitBeforeResults(2.3f, true));
                    break;
                case Enums.TimeAttackResults.NoScoresError:
                    taResultElements.SetNoRewardsFinishValues();
                    taResultElements.SetTierPlayerItemInfo(tier);
                    StartCoroutine(WaitBeforeResults(2.3f, false));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Counts as improved when the player has no entry, or when the session time is strictly
        /// below a stored total. If the player has several entries, beating any one of them is
        /// enough.
        /// </summary>
        public void CheckPlayerCupResults(List<BaseHighscore> cupHighscores, float sessionTime)
        {
            bool improved = false;
            playerResultsFound = false;
            var playerId = GameManager.UserId;
            for (int i = 0; i < cupHighscores.Count; i++)
            {
                if (cupHighscores[i].Player.Id == playerId)
                {
                    playerResultsFound = true;
                    if (sessionTime < cupHighscores[i].Total)
                    {
                        improved = true;
                    }
                }
            }
            if (!playerResultsFound)
            {
                improved = true;
            }
            GenericFinishPanel.GetComponent<GenericFinishPanel>().SetCupPosition(cupHighscores, sessionTime, improved);
        }

        /// <summary>
        /// A stored best of 0 never counts as beaten; otherwise the race improves it only with a
        /// strictly lower lap.
        /// </summary>
        public void CheckPlayerEventResults(int currentSessionPosition, float raceBestLap)
        {
            if (EventManager.CurrentPlayerEventSessionBestLap != 0 && EventManager.CurrentPlayerEventSessionBestLap > raceBestLap)
            {
                GenericFinishPanel.GetComponent<GenericFinishPanel>().SetEventFinish(currentSessionPosition, raceBestLap, true);
            }
            else
            {
                GenericFinishPanel.GetComponent<GenericFinishPanel>().SetEventFinish(currentSessionPosition, raceBestLap, false);
            }
        }

        /// <summary>
        /// The boss is beaten only with a strictly lower total, so a tie counts as a loss.
        /// </summary>
        public void CheckPlayerBossResults(float sessionTotalBest, float bossTotal)
        {
            BossResultPanel.GetComponent<BossResultPanel>().SetBossResultData(sessionTotalBest < bossTotal);
        }

        /// <summary>
        /// Classifies the run before scoring. A global record needs a non-null list that is empty
        /// or whose first entry has a higher total; for example, a first entry of 70.0 and a
        /// session of 69.5 is global. Failing that, a stored best of 0 or a strictly faster session
        /// is a personal record. A null list goes straight to this second check.
        /// </summary>
        public void CheckPlayerTourResults(List<BaseHighscore> highscore, float sessionTotalBest, float currentPlayerBestTotal, int currentPlayerPosition)
        {
            if (highscore != null && (highscore.Count == 0 || sessionTotalBest < highscore[0].Total))
            {
                resultType = Enums.TimeAttackResults.GlobalRecord;
            }
            else if (currentPlayerBestTotal == 0 || sessionTotalBest < currentPlayerBestTotal)
            {
                resultType = Enums.TimeAttackResults.PersonalRecord;
            }
            else
            {
                resultType = Enums.TimeAttackResults.NoImprovement;
            }
            SetTimeAttackScore(highscore, sessionTotalBest, currentPlayerBestTotal, currentPlayerPosition);
        }

        /// <summary>
        /// Shows or hides every race highscore row without rebuilding the list.
        /// </summary>
        public void ToggleScoreTextFields(bool toggle)
        {
            if (toggle)
            {
                for (int i = 0; i < HighscoreList.Items.Count; i++)
                {
                    HighscoreList.Items[i].gameObject.SetActive(true);
                }
            }
            else if (!toggle)
            {
                for (int i = 0; i < HighscoreList.Items.Count; i++)
                {
                    HighscoreList.Items[i].gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Points are 11 minus the position, with position 1 set to 10 directly. For example, third
        /// place earns 8, and positions past 11 give negative values.
        /// </summary>
        int GetRacePoints(int position)
        {
            int racePoints = 0;
            if (position == 1)
            {
                racePoints = 10;
            }
            else
            {
                racePoints = 10 - position + 1;
            }
            return racePoints;
        }

        /// <summary>
        /// Position by best lap is 1 plus the number of entries with a strictly lower BestLap; for
        /// example, laps 30, 31 and 33 with a session lap of 32 give 3.
        /// </summary>
        int CalculateNewPosition(List<BaseHighscore> highscores, float sessionBest)
        {
            var newPos = 1;
            for (int i = 0; i < highscores.Count; i++)
            {
                if (highscores[i].BestLap < sessionBest)
                {
                    newPos++;
                }
            }
            return newPos;
        }

        /// <summary>
        /// Appends one line to the object named TimeDifferenceField, comparing entry iteration with
        /// entry 0 of GameManager.RaceHighScore. The difference is the entry's time minus the
        /// leader's, and its sign is flipped if it exceeds the entry's own time. Zero adds an empty
        /// line, a negative value adds a green minus and a positive value adds a red plus. The
        /// short format is used below 60 seconds and the minute format from 60 upward.
        /// </summary>
        static void ShowTimeDifferences(int iteration)
        {
            var timeDifferenceTextfield = GameObject.Find("TimeDifferenceField").GetComponent<Text>();

            var difference = ((GameManager.RaceHighScore[0].TotalRaceTime - GameManager.RaceHighScore[iteration].TotalRaceTime) * -1);

            if (difference > GameManager.RaceHighScore[iteration].TotalRaceTime)
            {
                difference = ((GameManager.RaceHighScore[0].TotalRaceTime - GameManager.RaceHighScore[iteration].TotalRaceTime) * 1);
            }

            if (difference == 0)
            {
                timeDifferenceTextfield.text += "\n";
            }
            else if (difference < 0)
            {
                if (Mathf.Abs(difference) < 60)
                {
                    timeDifferenceTextfield.text += " -" + GameManager.FloatToTime(Mathf.Abs(difference), "00.00") + "\n";
                    timeDifferenceTextfield.color = Color.green;
                }
                else
                {
                    timeDifferenceTextfield.text += " -" + GameManager.FloatToTime(Mathf.Abs(difference), Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND) + "\n";
                    timeDifferenceTextfield.color = Color.green;
                }
            }
            else if (difference > 0)
            {
                if (Mathf.Abs(difference) < 60)
                {
                    timeDifferenceTextfield.text += " +" + GameManager.FloatToTime(difference, "00.00") + "\n";
                    timeDifferenceTextfield.color = Color.red;
                }
                else
                {
                    timeDifferenceTextfield.text += " +" + GameManager.FloatToTime(difference, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND) + "\n";
                    timeDifferenceTextfield.color = Color.red;
                }
            }
        }

        /// <summary>
        /// Sets the record notice for the current resultType and starts the reward screen animation
        /// and effects. It then waits time plus two more seconds before the coroutine ends.
        /// </summary>
        IEnumerator WaitBeforeResults(float time, bool showSplit)
        {
            taResultElements.SetNewRecordNotifier(resultType);

            InGameUIManager.instance.AnimationHandler.AnimateRewardScreen();
            FXHandler.instance.PlayRewardFX();
            yield return new WaitForSeconds(time);

            yield return new WaitForSeconds(2f);
        }

        /// <summary>
        /// Switches the visible panels for the stage of the finish flow named by raceType; unlisted
        /// types change nothing.
        /// </summary>
        public void ShowResultPanel(Enums.FinishedRaceType raceType)
        {
            switch (raceType)
            {
                case Enums.FinishedRaceType.TimeAttackRewards:
                    ResultPanel.SetActive(false);
                    TimeAttackRewardPanel.SetActive(true);
                    break;
                case Enums.FinishedRaceType.TimeAttackScoreboards:
                    TimeAttackRewardPanel.SetActive(false);
                    // When FindHighScores is false, the player's score is updated before the list
                    // is drawn; the list is drawn in both cases.
                    if (!GameManagerBackendHandler.FindHighScores)
                    {
                        GameManager.instance.UpdateAndSetPlayerScore();
                    }
                    SetScores(GameManager.HighScores);
                    ResultPanel.GetComponent<ResultPanelUI>().Init(false);
                    ResultPanel.SetActive(true);
                    TourProgressPanel.SetActive(true);
                    CheckPlayListProgression();
                    ButtonsPanel.SetActive(true);
                    break;
                case Enums.FinishedRaceType.CupFinish:
                    GenericFinishPanel.SetActive(true);
                    break;
                case Enums.FinishedRaceType.CupScoreboards:
                    GenericFinishPanel.SetActive(false);
                    // The lists are built only while FindHighScores is false, and the flag is then
                    // set, so repeated calls keep the lists already drawn. SetScores runs first
                    // because SetCupStandings reads its positions.
                    if (!GameManagerBackendHandler.FindHighScores)
                    {
                        SetScores(GameManager.HighScores);
                        SetCupStandings(GameManager.CupStandingScores);
                        GameManagerBackendHandler.FindHighScores = true;
                    }
                    ResultPanel.GetComponent<ResultPanelUI>().Init(true);
                    ResultPanel.SetActive(true);
                    CupStandingsPanel.SetActive(true);
                    CheckPlayListProgression();
                    ButtonsPanel.SetActive(true);

                    break;
                case Enums.FinishedRaceType.EventFinish:
                    GenericFinishPanel.SetActive(true);
                    break;
                case Enums.FinishedRaceType.TrackSend:
                    TrackTestResultPanel.SetActive(true);
                    break;
                case Enums.FinishedRaceType.MyTracks:
                    ResultPanel.GetComponent<ResultPanelUI>().Init(false);
                    ResultPanel.SetActive(true);
                    ButtonsPanel.SetActive(true);
                    break;
                // Hides the reward panel and hands the level-up display to UIDialogManager.
                case Enums.FinishedRaceType.LevelUp:
                    TimeAttackRewardPanel.SetActive(false);
                    UIDialogManager.instance.ToggleLevelUp();
                    break;
                // Tutorial races reuse the boss result panel.
                case Enums.FinishedRaceType.TutorialRace:
                    BossResultPanel.SetActive(true);
                    break;
                case Enums.FinishedRaceType.Boss:
                    BossResultPanel.SetActive(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every classified record type updates the stored score; NoScoresError and any other value
        /// leave it unchanged.
        /// </summary>
        void UpdateTourScores(int rewardTier)
        {
            switch (resultType)
            {
                case Enums.TimeAttackResults.GlobalRecord:
                    GameManager.instance.UpdateAndSetPlayerScore();
                    break;
                case Enums.TimeAttackResults.PersonalRecord:
                    GameManager.instance.UpdateAndSetPlayerScore();
                    break;
                case Enums.TimeAttackResults.NoImprovement:
                    GameManager.instance.UpdateAndSetPlayerScore();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Ends the time attack reward stage: stops the effects, hides the continue button and the
        /// record blink, then shows the time attack scoreboards.
        /// </summary>
        public void CheckProgression()
        {
            FXHandler.instance.StopAllSystems();

            ContinueButton.SetActive(false);
            taResultElements.SetRecordBlinkActive(false);
            ContinueToScoreBoards(Enums.FinishedRaceType.TimeAttackScoreboards);
        }

        /// <summary>
        /// Reached from GenericFinishPanel's continue handler through InGameUIManager; it only
        /// forwards to ShowResultPanel.
        /// </summary>
        public void ContinueToScoreBoards(Enums.FinishedRaceType raceType)
        {
            ShowResultPanel(raceType);
        }

        /// <summary>
        /// Computes the index after the current cup race or tour track and compares it with the
        /// number of cup maps or tracks.
        /// </summary>
        public void CheckPlayListProgression()
        {
            if (GameManager.CurrentGameMode == Enums.GameModes.Cup) //check if this is a cup
            {
                var nextRace = CupManager.instance.GetCurrentRace() + 1;

                if (nextRace >= CupManager.instance.GetCupMapCount())
                {
                }
            }
            if (GameManager.CurrentGameMode != Enums.GameModes.Cup)
            {
                var nextTrackIndex = OnlineTrackHandler.instance.GetTrackIndexWithID(GameManager.CurrentTrackId) + 1;

                if (nextTrackIndex >= OnlineTrackHandler.NumOfTracks)
                {
                }
            }
        }

        /// <summary>
        /// Walks the tier scores in list order and skips zero entries. Stopping at the first score
        /// the session best beats gives that score's list index, which counts earlier zero entries
        /// too; if none is beaten, the result is the number of nonzero scores. A session best of 0
        /// gives 0. For example, scores 60, 50, 40 with 45 give 0, and with 70 give 3.
        /// </summary>
        int GetCurrentRewardTier(float sessionBest)
        {
            int index = 0;

            if (sessionBest != 0)
            {
                for (int i = 0; i < OnlineTrackHandler.TourTierScores.Count; i++)
                {
                    if (OnlineTrackHandler.TourTierScores[i] != 0)
                    {
                        if (sessionBest < OnlineTrackHandler.TourTierScores[i])
                        {
                            index = i;
                            break;
                        }
                        else index++;
                    }
                }
            }

            return index;
        }
    }
}

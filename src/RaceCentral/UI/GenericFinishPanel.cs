/*
 * Drives the generic finish screen for cup, event, boss and tutorial races. Each Set method writes
 * either a position or a "No improvement" label and then reveals the finish graphics, and the
 * continue button routes by game mode. The same panel animates an experience bar from a snapshot
 * taken by CacheCurrentProgression. That snapshot must be taken before the race's experience is
 * applied, because AnimateXpBar compares it with live PlayerProgression. The bar width is tweened
 * with DOTween over two seconds while Update counts the label over the same span. A level-up fills
 * the bar and plays level-up animations, and ToggleLevelUp later redraws the bar for the new level
 * and shows the continue control.
 */
using UnityEngine;
using RaceCentral.Azure.Models;
using System.Collections.Generic;
using DG.Tweening;
using Bellaria.Facebook;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    public class GenericFinishPanel : MonoBehaviour
    {
        public GameObject FinishGraphicObjects;

        public Text FinishPositionText;
        public Text CupFinishNoImprovementText;

        public GameObject TapToContinueButton;

        public GameObject ResultsUpdatingPanel;

        [Header("Xp Bar")]
        public GameObject XpBarContainer;
        public RectTransform Barfill;
        public float BarWidth;
        public Text ExpText;
        public Text NextLvlText, CurrentLvlText;
        public GameObject LevelUpIndicator;
        /// <summary>
        /// Snapshot of the level numbers and experience taken by CacheCurrentProgression;
        /// AnimateXpBar starts both the bar and the counting label from these values.
        /// </summary>
        int _oldLevel, _oldNextLevel;
        float _oldExp, _oldNextLevelExp;

        /// <summary>
        /// updateXpBar gates the per-frame label count in Update, expTimer is its 0 to 1
        /// interpolation parameter, targetExp is the value the label counts toward and nextLevelExp
        /// is the number shown after the slash.
        /// </summary>
        bool updateXpBar = false;
        float nextLevelExp = 0;
        float expTimer = 0;
        int updatedExp = 0, targetExp = 0;

        /// <summary>
        /// Subscribes only in Event mode, where the event result callback supplies the position
        /// that SetEventFinish may defer. OnDisable removes the handler under the same check, and
        /// each method reads the mode at the time it is called.
        /// </summary>
        void OnEnable()
        {
            if (GameManager.CurrentGameMode == Enums.GameModes.Event)
            {
                InGameHUD.OnEventResultCallback += OnEventResultsUpdated;
            }
        }

        void OnDisable()
        {
            if (GameManager.CurrentGameMode == Enums.GameModes.Event)
            {
                InGameHUD.OnEventResultCallback -= OnEventResultsUpdated;
            }
        }

        /// <summary>
        /// Completes a deferred event finish by hiding the updating panel that SetEventFinish
        /// showed and displaying the reported position.
        /// </summary>
        void OnEventResultsUpdated(int position)
        {
            ResultsUpdatingPanel.SetActive(false);
            SetEventPosition(position, true);
        }

        /// <summary>
        /// Must run before the race's experience is added, because the bar's start point and the
        /// gain check in AnimateXpBar both come from these values. _oldNextLevelExp is the
        /// experience threshold of the next level.
        /// </summary>
        public void CacheCurrentProgression()
        {
            _oldLevel = PlayerProgression.CurrentUserLevel;
            _oldNextLevel = PlayerProgression.CurrentUserNextLevel;
            _oldExp = PlayerProgression.Experience;
            _oldNextLevelExp = PlayerProgression.Levels[_oldNextLevel].ExperienceNeeded;
        }

        /// <summary>
        /// When improved, the shown position is 1 plus the number of highscores with a strictly
        /// lower total. For example, totals 60, 62 and 65 with a session time of 63 give position
        /// 3, and a tie does not push the player down.
        /// </summary>
        public void SetCupPosition(List<BaseHighscore> highscores, float sessionTime, bool improved)
        {
            if (improved)
            {
                var newPos = CalculateNewPosition(highscores, sessionTime);
                FinishPositionText.text = newPos.ToString();
            }
            else
            {
                CupFinishNoImprovementText.text = "No improvement";
            }
            FinishGraphicObjects.SetActive(true);
        }

        /// <summary>
        /// finalLapImprovement is decided by HighscoreDialog.CheckPlayerEventResults. While the
        /// stored session best lap still differs from this race's lap, the position is held back:
        /// the updating panel appears and OnEventResultsUpdated finishes the screen later.
        /// </summary>
        public void SetEventFinish(int sessionPosition, float raceBestLap, bool finalLapImprovement)
        {
            if (finalLapImprovement)
            {
                if (EventManager.CurrentPlayerEventSessionBestLap != raceBestLap)
                {
                    ResultsUpdatingPanel.SetActive(true);
                }
                else
                {
                    SetEventPosition(sessionPosition, true);
                }
            }
            else if (raceBestLap == EventManager.CurrentPlayerEventSessionBestLap)
            {
                SetEventPosition(sessionPosition, true);
            }
            else
            {
                SetEventPosition(sessionPosition, false);
            }
        }

        void SetEventPosition(int pos, bool showPos)
        {
            if (showPos)
            {
                FinishPositionText.text = pos.ToString();
            }
            else
            {
                CupFinishNoImprovementText.text = "No improvement";
            }
            FinishGraphicObjects.SetActive(true);
        }

        /// <summary>
        /// A win shows position 1 and reports the beaten boss to BossManager; a loss shows 2 and
        /// makes no BossManager call.
        /// </summary>
        public void SetBossPosition(bool paramWin)
        {
            if (paramWin)
            {
                FinishPositionText.text = "1";
                BossManager.Instance.BeatBoss(paramWin);
            }
            else
            {
                FinishPositionText.text = "2";
            }
            FinishGraphicObjects.SetActive(true);
        }

        /// <summary>
        /// Applies a fixed StatsTransaction as a GainedReward before showing first place; every
        /// call applies it again.
        /// </summary>
        public void SetTutorialFinish()
        {
            PlayerProgression.UpdateStats(
                new StatsTransaction(0, 0, 200, 0),
                StatsChangeType.GainedReward, RaceCentral.Azure.Models.Item.Default);

            FinishPositionText.text = "1";
            FinishGraphicObjects.SetActive(true);
        }

        /// <summary>
        /// Cup races continue to the cup scoreboards through HighscoreDialog, event and boss races
        /// return to the menu, and in any other mode the click does nothing.
        /// </summary>
        public void btnTapToContinueClick()
        {
            if (GameManager.CurrentGameMode == Enums.GameModes.Cup)
            {
                InGameUIManager.instance.HighscoreDialog.ContinueToScoreBoards(Enums.FinishedRaceType.CupScoreboards);
            }
            else if (GameManager.CurrentGameMode == Enums.GameModes.Event)
            {
                InGameUIManager.instance.BackToMenuButton();
            }
            else if (GameManager.CurrentGameMode == Enums.GameModes.Boss)
            {
                InGameUIManager.instance.BackToMenuButton();
            }
        }

        int CalculateNewPosition(List<BaseHighscore> highscores, float sessionTotal)
        {
            var newPos = 1;
            for (int i = 0; i < highscores.Count; i++)
            {
                if (highscores[i].Total < sessionTotal)
                {
                    newPos++;
                }
            }
            return newPos;
        }

        /// <summary>
        /// Draws the bar at the cached progress, then animates the gain. Progress is (exp minus
        /// current level threshold) divided by (next threshold minus current threshold). For
        /// example, thresholds 100 and 200 with 150 cached experience give 0.5, which is half of
        /// BarWidth. Mathf.Lerp clamps the factor to 0..1.
        /// </summary>
        public void AnimateXpBar()
        {
            NextLvlText.text = _oldNextLevel.ToString();
            CurrentLvlText.text = _oldLevel.ToString();

            Barfill.sizeDelta = new Vector2(0, Barfill.rect.height);

            var diff = _oldNextLevelExp - PlayerProgression.Levels[_oldLevel].ExperienceNeeded;
            var factor = (_oldExp - PlayerProgression.Levels[_oldLevel].ExperienceNeeded) / diff;

            var width = Mathf.Lerp(0, BarWidth, factor);
            Barfill.sizeDelta = new Vector2(width, Barfill.rect.height);

            // Only a gain is animated. With no gain the label counts to the cached value itself
            // and the continue control appears at once.
            if (PlayerProgression.Experience > _oldExp)
            {
                // On a queued level-up, the bar tweens to full width and the label counts to the
                // old next level's threshold, and OnXpBarLvlUp then plays the level-up effects.
                // This path does not call ActivateButtons; ToggleLevelUp does.
                if (UIDialogManager.instance.LevelUpDialoguesQueued && ProgressionHandler.LeveledUp)
                {
                    targetExp = (int)_oldNextLevelExp;
                    nextLevelExp = _oldNextLevelExp;
                    Barfill.DOSizeDelta(new Vector2(BarWidth, Barfill.rect.height), 2f).OnComplete(OnXpBarLvlUp);
                    updateXpBar = true;
                }
                else
                {
                    targetExp = PlayerProgression.Experience;
                    nextLevelExp = _oldNextLevelExp;

                    float w = 0;
                    // Without a level-up, the bar grows to the new experience's share of the same
                    // old level span, and ActivateButtons runs when the two-second tween
                    // completes.
                    factor = (targetExp - PlayerProgression.Levels[_oldLevel].ExperienceNeeded) / diff;
                    w = Mathf.Lerp(0, BarWidth, factor);
                    Barfill.DOSizeDelta(new Vector2(w, Barfill.rect.height), 2f).OnComplete(ActivateButtons);
                    updateXpBar = true;
                }
            }
            else
            {
                targetExp = (int)_oldExp;
                nextLevelExp = _oldNextLevelExp;
                updateXpBar = true;
                ActivateButtons();
            }
        }

        void Update()
        {
            if (updateXpBar)
            {
                UpdateXpBarTexts();
            }
        }

        /// <summary>
        /// Restarts the DOTween visual animations on the container and both level labels, then
        /// switches the labels to the player's new current and next levels.
        /// </summary>
        void OnXpBarLvlUp()
        {
            XpBarContainer.GetComponent<DOTweenVisualManager>().DORestart(true);
            NextLvlText.GetComponent<DOTweenVisualManager>().DORestart(true);
            CurrentLvlText.GetComponent<DOTweenVisualManager>().DORestart(true);
            NextLvlText.text = PlayerProgression.CurrentUserNextLevel.ToString();
            CurrentLvlText.text = PlayerProgression.CurrentUserLevel.ToString();
            LaunchLevelUpEffects();
        }

        void LaunchLevelUpEffects()
        {
            LevelUpIndicator.SetActive(true);
        }

        /// <summary>
        /// expTimer grows by half the frame time, so counting from _oldExp to targetExp spans two
        /// seconds, matching the bar tween; the int cast truncates. Reaching targetExp sets the
        /// count to 0, which stops counting and resets the timer and target. An interpolated value
        /// of 0 stops it the same way.
        /// </summary>
        void UpdateXpBarTexts()
        {
            expTimer += Time.deltaTime * 0.5f;
            updatedExp = (int)Mathf.Lerp(_oldExp, targetExp, expTimer);

            ExpText.text = updatedExp.ToString() + " / " + nextLevelExp.ToString();

            if (updatedExp >= targetExp)
            {
                updatedExp = 0;
            }

            if (updatedExp == 0)
            {
                updateXpBar = false;
                expTimer = 0;
                targetExp = 0;
            }
        }

        /// <summary>
        /// In the tutorial's forced GameStart stage, the tutorial is advanced instead of showing
        /// the continue button.
        /// </summary>
        public void ActivateButtons()
        {
            if (TutorialManager.instance != null && TutorialManager.CurrentForcedStage == TutorialManager.ForcedTutorialStages.GameStart)
            {
                TutorialManager.instance.ProgressForcedTutorial();
            }
            else
            {
                TapToContinueButton.SetActive(true);
            }
        }

        /// <summary>
        /// Refresh Xp bar with new updated dialog
        /// </summary>
        public void ToggleLevelUp()
        {
            // Processes queued level-up dialogs, then finishes any running bar tween so that its
            // end size cannot overwrite the redraw below.
            UIDialogManager.instance.CheckLevelUpQueue();

            Barfill.DOComplete();

            Barfill.sizeDelta = new Vector2(0, Barfill.rect.height);

            // Redraws from live progression for the new level, with the label set directly instead
            // of counted. For example, a current threshold of 200, a next threshold of 350 and 275
            // experience give a factor of 0.5.
            targetExp = PlayerProgression.Experience;
            nextLevelExp = PlayerProgression.Levels[PlayerProgression.CurrentUserNextLevel].ExperienceNeeded;
            ExpText.text = targetExp.ToString() + " / " + nextLevelExp.ToString();

            var w = 0f;
            var diff = (float)PlayerProgression.Levels[PlayerProgression.CurrentUserNextLevel].ExperienceNeeded -
                       PlayerProgression.Levels[PlayerProgression.CurrentUserLevel].ExperienceNeeded;
            var fact = ((float)targetExp - PlayerProgression.Levels[PlayerProgression.CurrentUserLevel].ExperienceNeeded) / diff;

            w = Mathf.Lerp(0, BarWidth, fact);
            Barfill.sizeDelta = new Vector2(w, Barfill.rect.height);

            ActivateButtons();
        }
    }
}

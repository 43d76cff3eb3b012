/*
 * Shows the player's progress through the current league as a bar up to 155 units wide. While
 * enabled, it listens for player updates from RaceCentralClient. A change in LeaguePoints animates
 * the bar at once, or after dialogs close if any are open or level-up dialogs are queued.
 * previousAmount is static, so all instances share the last shown point total. Disabling stops
 * coroutines, resets the drawn size to zero and unsubscribes.
 */
using System.Collections;
using UnityEngine;
using RaceCentral;

namespace RaceCentral.UI
{
    public class LeagueProgressBar : BaseProgressBar
    {
        public GameObject BarEffect;
        public ParticleSystem BarGrowParticleEffect;
        protected static int previousAmount;
        private bool waitForBarUpdate = false;
        public ProgressBarMedal MedalScript;

        private void OnEnable()
        {
            // Delegates are compared by target and method, so the new delegate built in OnDisable
            // removes this subscription.
            RaceCentralClient.OnPlayerUpdateEvent += new RaceCentralClient.PlayerUpdateEventHandler(PlayerUpdatedEventHandler);
            StartCoroutine(SetBarDefaultLook());
        }

        protected override void OnDisable()
        {
            StopAllCoroutines();
            base.OnDisable();
            previousSize = 0f;
            RaceCentralClient.OnPlayerUpdateEvent -= new RaceCentralClient.PlayerUpdateEventHandler(PlayerUpdatedEventHandler);
        }

        private IEnumerator SetBarDefaultLook()
        {
            BarEffect.SetActive(false);
            // The Default trigger is only set once the Animator reports that it is initialized.
            yield return new WaitUntil(() => BarEffect.GetComponent<Animator>().isInitialized);
            BarEffect.GetComponent<Animator>().SetTrigger("Default");
        }

        public void PunchAnimationMedal()
        {
            MedalScript.PunchAnimation();
        }


        // added animate bool for when the game is started, because it looks cool :D
        public void SetLeagueProgressBar(int paramLp, bool animate)
        {

            int currentIndex = PlayerProgression.GetLeagueIndex(paramLp);
            float currentLeaguePoints = PlayerProgression.CurrentLeagueTypePointsNeeded(paramLp);
            int nextIndex = currentIndex + 1;

            if (nextIndex >= PlayerProgression.LeagueRanks.Count)
            {
                nextIndex = PlayerProgression.LeagueRanks.Count - 1;
            }

            // Retrieve next league value

            float nextLeaguePoints = PlayerProgression.NextLeagueTypePointsNeeded(paramLp);

            // The fill is cleared to zero width on each call. The drawn width then comes from
            // BarAnimation, starting from previousSize.
            BarFill.sizeDelta = new Vector2(0, BarFill.rect.height);

            // Target minus start;

            float minStart = nextLeaguePoints - currentLeaguePoints;
            float ratio;

            // When the next threshold is not above the current one, the ratio is set to 155. Lerp
            // clamps that to 1, so the bar is full.
            if(minStart <= 0)
            {
                ratio = 155;
            }
            else
            {
                // For example, with the current threshold at 100, the next at 300 and 200 points,
                // the ratio is 0.5 and the width is 77.5.
                ratio = (paramLp - currentLeaguePoints) / minStart;
            }

            float barWidth = Mathf.Lerp(0, 155, ratio);

            // Stopping everything ensures only one BarAnimation drives BarFill at a time. It also
            // cancels a pending particle run or WaitForBarUpdate.
            StopAllCoroutines();

            if (animate)
            {
                StartCoroutine(BarAnimation(barWidth, Orientation.Horizontal, 1.5f));
                PlayBarEffect();
            }
            else
            {
                // SmoothDamp treats a speed of 0 as a tiny smoothing time, so the bar reaches its
                // width almost in one frame.
                StartCoroutine(BarAnimation(barWidth, Orientation.Horizontal, 0f));
            }
            MedalScript.UpdateMedalSprite(PlayerProgression.GetCurrentLeagueRank);
            // The total is stored so that later updates with the same points are ignored.
            previousAmount = paramLp;
        }

        private void PlayerUpdatedEventHandler(Azure.Models.Player player)
        {
            // A null player, or points equal to the last total shown, leave the bar as it is.
            if (player != null && player.LeaguePoints != previousAmount)
            {
                if (UIDialogManager.instance.DialoguesOpen || UIDialogManager.instance.LevelUpDialoguesQueued)
                {
                    waitForBarUpdate = true;
                    StartCoroutine(WaitForBarUpdate(player.LeaguePoints));
                }
                else
                {
                    SetLeagueProgressBar(player.LeaguePoints, true); //animate the LP xp bar here
                }
            }
        }

        /// <summary>
        /// Waits until no dialogs are open and no level-up dialogs are queued, then draws the bar
        /// with animation. The flag is cleared inside the loop, so the loop body runs once.
        /// </summary>
        public IEnumerator WaitForBarUpdate(int lp)
        {
            while (waitForBarUpdate)
            {
                yield return new WaitUntil(() => !UIDialogManager.instance.DialoguesOpen && !UIDialogManager.LevelUpDialogsQueued);
                waitForBarUpdate = false;
                SetLeagueProgressBar(lp, true); //animate the LP xp bar here
            }
            yield return null;

        }

        IEnumerator BarParticleEffect(float time)
        {
            BarGrowParticleEffect.Play();
            yield return new WaitForSeconds(time);
            BarGrowParticleEffect.Stop();
            // The finish flash follows the particles once they stop after the given number of
            // seconds.
            TriggerBarEffectFinish();
        }

        private void PlayBarEffect()
        {
            // BarEffect is switched back on here because SetBarDefaultLook hides it each time the
            // bar is enabled.
            BarEffect.SetActive(true);
            BarEffect.GetComponent<Animator>().SetTrigger("BarMoveFlash");

            if (BarGrowParticleEffect != null)
            {
                StartCoroutine(BarParticleEffect(1f));
            }
        }

        private void TriggerBarEffectFinish()
        {
            BarEffect.GetComponent<Animator>().SetTrigger("BarFinishFlash");
        }
    }
}

using System.Collections;
using RaceCentral;
using UnityEngine;
using UnityEngine.UI;
using static Bellaria.Utilities;

/// <summary>
/// Vertical tour progress bar; its fill height runs between marker positions, one per tier.
/// </summary>
public class TourProgressBar : BaseProgressBar
{

    public GameObject BarEffect;
    public ParticleSystem BarGrowParticleEffect;
    /// <summary>
    /// 0 = tier 1 position, 1 = tier 2, etc... ProgressTierLevels array.length doesn't matter, it will just do logic to see what percentage of progress the bar will take
    /// </summary>
    public RectTransform[] OverallProgressTierLevels;

    IEnumerator BarParticleEffect(float time)
    {
        BarGrowParticleEffect.Play();
        yield return new WaitForSeconds(time);
        BarGrowParticleEffect.Stop();
        TriggerBarEffectFinish();
    }

    protected override void OnDisable()
    {
        previousSize = 0f;
    }

    public void SetBar(float progressPoints, Orientation orientation = Orientation.Horizontal, bool animate = false)
    {

        // Tier point thresholds come from the online track count; index 0 is the first tier.
        int[] onlineTrackTierPoints = TierPointCalculator(OnlineTrackHandler.OnlineTracks.Count);

        // cycle through array, skipping first;

        int currentIndex = 0;

        // Finds the highest tier whose threshold the points have reached; the scan stops at the
        // first one not yet reached.
        for (int i = 0; i < onlineTrackTierPoints.Length; i++)
        {
            int index = i + 1;

            if (index < onlineTrackTierPoints.Length)        // if this is not the last element of the array
            {
                if (progressPoints >= onlineTrackTierPoints[index])      // if the player earned more than the next element, this is the new current index
                {
                    currentIndex = index;
                }
                else
                {
                    break;
                }
            }
        }

        // Retrieve next index

        int nextIndex = currentIndex + 1;

        // At the last tier next equals current, so the span below is zero.
        if (nextIndex >= onlineTrackTierPoints.Length)
        {
            nextIndex = onlineTrackTierPoints.Length - 1;
        }

        // Get ratio

        float minStart = onlineTrackTierPoints[nextIndex] - onlineTrackTierPoints[currentIndex];
        float ratio;

        // A zero span, as on the last tier, leaves the bar at the current tier marker.
        if (minStart == 0)
        {
            ratio = 0;
        }
        else
        {
            ratio = (progressPoints - onlineTrackTierPoints[currentIndex]) / minStart;
        }

        // Fill height is the y position between the two tier markers. Example: markers at 100 and
        // 300 with ratio 0.25 give 150.
        float currentPos = Mathf.Lerp(OverallProgressTierLevels[currentIndex].anchoredPosition.y, OverallProgressTierLevels[nextIndex].anchoredPosition.y, ratio);

        // The orientation parameter is not used; this bar is always driven vertically.
        UpdateBar(currentPos, Orientation.Vertical, 1f, animate);

        if (animate)
        {
            PlayBarEffect();
        }
    }

    private void PlayBarEffect()
    {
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

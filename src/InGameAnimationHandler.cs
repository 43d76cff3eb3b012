/*
 * Gives in-race UI code one place to start result, reward, trophy, record, transition and
 * race-start animations on an assigned Animator, using the names in Animations. It also plays
 * matching sounds through GameSoundManager.instance. Each method forwards a single name or call.
 */
using UnityEngine;

public class InGameAnimationHandler : MonoBehaviour {
    public Animator animator;

    private void Awake()
    {
    }

    /// <summary>
    /// Tiers 0 to 3 play gold, silver, bronze and consolation; any other tier plays nothing.
    /// </summary>
    public void AnimateTrophies(int rewardTier)
    {
        switch (rewardTier)
        {
            case 0: animator.Play(Animations.TROPHY_GOLD); break;
            case 1: animator.Play(Animations.TROPHY_SILVER); break;
            case 2: animator.Play(Animations.TROPHY_BRONZE); break;
            case 3: animator.Play(Animations.TROPHY_CONSOLATION); break;
        }
    }

    public void AnimateResultsScreen()
    {
        // Uses a trigger, so the controller's transitions decide when the results screen starts,
        // unlike the direct Play calls.
        animator.SetTrigger(Animations.TRIGGER_SHOW_RESULT_SCREEN);
    }

    public void AnimateRewardScreen()
    {
        animator.Play(Animations.TIMEATTACK_REWARDS);
    }

    public void AnimateRecordTextBlink()
    {
        animator.Play(Animations.TEXT_NEW_RECORD_BLINK, 1);
    }

    public void AnimateScreenTransitionFull()
    {
        animator.Play(Animations.MENU_TRANSITION_FULL);
    }

    public void AnimateScreenTransitionClose()
    {
        animator.Play(Animations.SCREEN_TRANSITION_CLOSE);
    }

    public void AnimateScreenTransitionOpen()
    {
        animator.Play(Animations.SCREEN_TRANSITION_OPEN);
    }

    public void StopAllAnimations()
    {
        // Rebind resets the animator's bindings and state to their defaults, which stops whatever
        // was playing.
        animator.Rebind();
    }

    public void AnimateRaceStartScreen()
    {
        animator.Play(Animations.RACE_START);
    }

    public void AnimateRaceStartEnd()
    {
        animator.Play(Animations.RACE_START_ENDING);
    }

    public void PlayTrophyDropSound()
    {
        GameSoundManager.instance.PlayCurtainFX();
    }

    public void PlayPanelHitSound()
    {
        GameSoundManager.instance.PlayHitSound();
    }

    public void PlayWhooshSound()
    {
        GameSoundManager.instance.PlayWhooshSound();
    }
}

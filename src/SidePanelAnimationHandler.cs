/*
 * Opens and closes the side panel on this object's Animator and announces each ToggleSidePanel
 * call through the static OnSidePanelToggle event. On the main menu window it uses the with-logo
 * animations, and on other windows the plain ones. Both toggle methods first let UIDialogManager
 * process queued level-up dialogs. sidePanelOpen resets when the object is disabled, so a
 * re-enabled panel counts as closed.
 */
using UnityEngine;

public class SidePanelAnimationHandler : MonoBehaviour
{
    public delegate void SidePanelToggleHandler(bool value);
    public static event SidePanelToggleHandler OnSidePanelToggle;

    private Animator animator;
    private bool sidePanelOpen;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void OnDisable()
    {
        sidePanelOpen = false;
    }

    public void ToggleSidePanel()
    {
        if (UIDialogManager.LevelUpDialogsQueued) {
            UIDialogManager.instance.CheckLevelUpQueue();
        }

        if (GameManager.CurrentWindow == RaceCentral.Enums.Window.MainMenu)
        {
            if (!sidePanelOpen)
            {
                sidePanelOpen = true;
                animator.Play(Animations.SIDEPANEL_WITH_LOGO_ON);
            }
            else
            {
                sidePanelOpen = false;
                animator.Play(Animations.SIDEPANEL_WITH_LOGO_OFF);
            }
        }
        else
        {
            if (!sidePanelOpen)
            {
                sidePanelOpen = true;
                animator.Play(Animations.SIDEPANEL_ON);
            }
            else
            {
                sidePanelOpen = false;
                animator.Play(Animations.SIDEPANEL_OFF);
            }
        }

        // The event is invoked without a null check, so at least one handler must be subscribed
        // before any toggle.
        OnSidePanelToggle(sidePanelOpen);
    }

    public void ToggleFromGameStart()
    {
        if (UIDialogManager.LevelUpDialogsQueued)
        {
            UIDialogManager.instance.CheckLevelUpQueue();
        }

        // Does nothing when the stored tutorial stage is 4; a missing key reads as 0, which still
        // toggles. Unlike ToggleSidePanel, it acts only on the main menu window and raises no
        // event.
        if (PlayerPrefs.GetInt("TUTORIAL_STAGE") != 4)
        {
            if (GameManager.CurrentWindow == RaceCentral.Enums.Window.MainMenu)
            {
                if (!sidePanelOpen)
                {
                    sidePanelOpen = true;
                    animator.Play(Animations.SIDEPANEL_WITH_LOGO_ON);
                }
                else
                {
                    sidePanelOpen = false;
                    animator.Play(Animations.SIDEPANEL_WITH_LOGO_OFF);
                }
            }
        }
       

    }

    public void HideSidePanel() {
        if (sidePanelOpen)
        {
            sidePanelOpen = false;
            // Plays the off-position state, a different state from the SIDEPANEL_OFF used when
            // toggling.
            animator.Play(Animations.SIDEPANEL_OFF_POSITION);
        }
    }

    public void StartOnlineTrackLoading()
    {
    }
}

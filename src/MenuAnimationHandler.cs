/*
 * Plays top bar, cash shop, player card and side panel animations on this object's Animator. It
 * keeps a sidePanelOpen flag that HideSidePanel checks before playing the side panel's off state.
 * Opening the cash shop or player card clears the flag, as does SetAllTogglesOff, so a later
 * HideSidePanel plays nothing.
 */
using UnityEngine;

public class MenuAnimationHandler : MonoBehaviour
{
    private Animator animator;
    private bool sidePanelOpen;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }
	
    public void HideSidePanel()
    {
        if (sidePanelOpen)
        {
            sidePanelOpen = false;
            animator.Play(Animations.SIDEPANEL_OFF);
        }
    }

    public void AnimateTopBar() {
        animator.Play(Animations.TOPBAR_DOWN);
    }

    public void AnimateCashShop(bool open) {
        if (open)
        {
            animator.Play(Animations.CASH_SHOP_ON);
            sidePanelOpen = false;
        }
        else {
            animator.Play(Animations.CASH_SHOP_OFF);
        }
    }

    public void AnimatePlayerCard(bool open)
    {
        if (open)
        {
            animator.Play(Animations.PLAYER_CARD_ON);
            sidePanelOpen = false;
        }
        else
        {
            animator.Play(Animations.PLAYER_CARD_OFF);
        }
    }

    public void StartOnlineTrackLoading() {
    }

    public void SetAllTogglesOff()
    {
        sidePanelOpen = false;
    }
}

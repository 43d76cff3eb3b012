/*
 * Keeps a public toggle and an invite-only toggle in step with a static TeamVisibility, which
 * TeamEditTab reads when creating a team. OnEnable resets the choice to Public. ChangeState
 * detaches the listeners while it sets isOn, then reattaches them. Setting isOn fires
 * onValueChanged and would otherwise call ChangeState again from inside itself.
 */
using UnityEngine;
using UnityEngine.UI;

using RaceCentral.Azure.Models;
using static RaceCentral.Enums;

public class TeamTypeSelector : MonoBehaviour
{
    public Toggle PublicToggle, InviteToggle;

    /// <summary>
    /// Static, so all instances share one value and the last change wins.
    /// </summary>
    public static TeamVisibility TeamVisibility { get; private set; }

    void OnEnable()
    {
        PublicToggle.onValueChanged.AddListener(PublicToggleChanged);
        InviteToggle.onValueChanged.AddListener(InviteToggleChanged);

        ChangeState(TeamVisibility.Public);
    }

    void OnDisable()
    {
        PublicToggle.onValueChanged.RemoveListener(PublicToggleChanged);
        InviteToggle.onValueChanged.RemoveListener(InviteToggleChanged);
    }

    public void ChangeState(TeamVisibility visibility)
    {
        PublicToggle.onValueChanged.RemoveListener(PublicToggleChanged);
        InviteToggle.onValueChanged.RemoveListener(InviteToggleChanged);

        TeamVisibility = visibility;

        switch (visibility)
        {
            case TeamVisibility.Public:
                if (!PublicToggle.isOn)
                {
                    PublicToggle.isOn = true;
                }
                InviteToggle.isOn = false;

                break;
            case TeamVisibility.InviteOnly:
                PublicToggle.isOn = false;
                if (!InviteToggle.isOn)
                {
                    InviteToggle.isOn = true;
                }

                break;
            // Hidden turns both toggles off.
            case TeamVisibility.Hidden:
                PublicToggle.isOn = false;
                InviteToggle.isOn = false;
                break;
        }

        PublicToggle.onValueChanged.AddListener(PublicToggleChanged);
        InviteToggle.onValueChanged.AddListener(InviteToggleChanged);
    }

    /// <summary>
    /// Any change to the public toggle, even switching it off, selects Public. Clicking Public off
    /// therefore gives value false, then ChangeState(Public), which sets isOn back to true, so the
    /// public toggle cannot be switched off directly.
    /// </summary>
    private void PublicToggleChanged(bool value)
    {
        ChangeState(TeamVisibility.Public);
    }

    private void InviteToggleChanged(bool value)
    {
        ChangeState(TeamVisibility.InviteOnly);
    }

    private void HiddenToggleChanged(bool value)
    {
        ChangeState(TeamVisibility.Hidden);
    }
}

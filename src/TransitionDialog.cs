/*
 * Loading overlay that stays open until callers report a set number of phases ready and,
 * optionally, until a minimum time has passed. Init sets the header sprite and the status texts,
 * resets the phase count and starts the LoadingTimer coroutine. Callers advance with PhaseReady or
 * EndLoading. The coroutine checks each frame, shows the text for the current phase and closes
 * itself through UIDialogManager when done.
 */
using UnityEngine;
using UnityEngine.UI;
using Bellaria.Localization;
using RaceCentral.UI;
using System.Collections;
using RaceCentral;

public class TransitionDialog : BaseDialog
{
    public Sprite SpriteTourHeader;
    public Sprite SpriteCupHeader;
    public Sprite SpriteEventHeader;
    public Sprite SpriteTrackPublishHeader;
    public Sprite SpriteTrackEditorHeader;
    public Sprite SpriteBossHeader;

    public Image ImageHeader;

    public Text TextInfo;

    const float TIME_OUT = 8;

    float timer;

    int _phases;
    int _currentPhase;
    /// <summary>
    /// Minimum time in seconds the overlay stays up; null means no minimum.
    /// </summary>
    float? _hardLockTime;

    string[] activeTexts;

    /// <summary>
    /// Ready once the phase count reaches _phases; with phases set to 0 it is ready at once.
    /// </summary>
    bool IsReady
    {
        get
        {
            var ready = false;

            if (_currentPhase < _phases) ready = false;
            else
            {
                ready = true;
            }

            return ready;
        }
    }

    public enum HeaderType
    {
        Tour,
        Cup,
        Event,
        TrackPublish,
        TrackEditor,
        Boss,
        Upgrade
    }


    /// <summary>
    /// For example, Init(Tour, 2, 4) closes only after two PhaseReady calls and after more than 4
    /// unscaled seconds, whichever comes later.
    /// </summary>
    public void Init(HeaderType headerType, int phases = 1, float? hardLockTime = null, params string[] texts)
    {
        // Reset our stuff
        _currentPhase = 0;
        _phases = phases;
        _hardLockTime = hardLockTime;

        switch (headerType)
        {
            case HeaderType.Tour:
                ImageHeader.sprite = SpriteTourHeader;
                break;
            case HeaderType.Event:
                ImageHeader.sprite = SpriteEventHeader;
                break;
            case HeaderType.Cup:
                ImageHeader.sprite = SpriteCupHeader;
                break;
            case HeaderType.TrackEditor:
                ImageHeader.sprite = SpriteTrackEditorHeader;
                break;
            case HeaderType.TrackPublish:
                ImageHeader.sprite = SpriteTrackPublishHeader;
                break;
            case HeaderType.Boss:
                ImageHeader.sprite = SpriteBossHeader;
                break;
            case HeaderType.Upgrade:
                ImageHeader.sprite = null;
                break;
            default:
                break;

        }
        ImageHeader.SetNativeSize();

        // With no texts passed, three localized defaults are shown, one per phase.
        if (texts.Length > 0)
        {
            activeTexts = texts;
        }
        else
        {
            activeTexts = new string[] {
            BellariaLanguageManager.GetText("Common.Loading"),
            BellariaLanguageManager.GetText("Common.Preparing"),
            BellariaLanguageManager.GetText("Common.WarmingUp")
            };
        }

        // Start tracking
        StartCoroutine(LoadingTimer());
    }

    IEnumerator LoadingTimer()
    {
        // reset our stuff here
        timer = 0f;
        var previousPhase = 0;

        // Update the smart code right away
        TextInfo.text = activeTexts[0];

        // The loop continues while phases are missing or the time lock is still set, so both
        // conditions must clear before closing.
        while (!IsReady || _hardLockTime.HasValue)
        {
            // Catch the late time event
            if (_hardLockTime.HasValue && timer > _hardLockTime.Value)
            {
                // Clearing the lock once the timer passes it lets the loop end if the phases are
                // already done.
                _hardLockTime = null;
            }

            // Check if the phase changed
            if (_currentPhase != previousPhase)
            {
                // Store the new one
                previousPhase = _currentPhase;

                // Update the smart code
                var codeIndex = Mathf.Clamp(previousPhase, 0, activeTexts.Length - 1);
                TextInfo.text = activeTexts[codeIndex];
            }

            // increment our time
            timer += Time.unscaledDeltaTime;

            yield return null;
        }

        // State is reset before closing, so the next Init starts from phase 0.
        timer = 0f;
        _currentPhase = 0;
        _hardLockTime = null;

        UIDialogManager.instance.CloseTransition();
    }


    public void PhaseReady()
    {
        _currentPhase += 1;
    }

    /// <summary>
    /// Marks all phases ready at once; a pending time lock still delays the close.
    /// </summary>
    public void EndLoading()
    {
        _currentPhase = _phases;
    }


}

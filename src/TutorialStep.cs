using System;
using UnityEngine;

/// <summary>
/// One step of a tutorial stage: its text key and where the tap pointer or the indicator arrow
/// points. A forced step must be done before the player can go on.
/// </summary>
[Serializable]
public class TutorialStep
{
    public bool ForcedStep;
    public int StepNumber;
    public bool HasTapPointer;
    public bool HasIndicatorPointer;
    public Vector3 PointerPos;
    public int PointerIndex;
    public bool OnRightSide;
    /// <summary>
    /// Localisation key of the step's text.
    /// </summary>
    public string Texts;
    public bool PointerOnOverlayCanvas;
    public bool HorizontalIndicator;
    public bool UpsideDownIndicator;
}

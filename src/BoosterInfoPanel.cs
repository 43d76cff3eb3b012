/*
 * Tooltip panel that shows the base tip text and then, on a new line, the reward-multiplier time
 * left minus the seconds since app start, formatted by GetTimeHHMM.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterInfoPanel : ProTipPanel
{
    public override void Show(Vector2 position, string text)
    {
        base.Show(position, text);

        string timeLeft = Bellaria.Utilities.GetTimeHHMM(PlayerProgression.MultiplierData.RewardMultiplierTimeLeft.Value - System.TimeSpan.FromSeconds(Time.realtimeSinceStartup));

        ProTipText.text = text + "\n" + timeLeft;
    }

    public override void Hide()
    {
        base.Hide();
    }
}

/*
 * Runs the countdown as a coroutine started by SetUpRaceStart: each number from
 * Enums.COUNTDOWNTIME down to 1 shows for a second with its sound, then GO starts the lap and the
 * player's start effects, and the text hides a second later.
 */
using System.Collections;
using RaceCentral;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start countdown of a race: 3, 2, 1 and GO, a sound on each; at GO the race starts.
/// </summary>
public class RaceCountdown : MonoBehaviour
{
    private static RaceCountdown _instance;
    public static RaceCountdown instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<RaceCountdown>();
            }
            return _instance;
        }
    }

    public Text CountdownText;

    public void SetUpRaceStart()
    {
        StartCoroutine(Countdown());
    }

    IEnumerator Countdown()
    {
        CountdownText.gameObject.SetActive(true);
        for (int i = Enums.COUNTDOWNTIME; i > 0; i--)
        {
            CountdownText.text = i.ToString();
            // The sound index counts up as the number counts down: with COUNTDOWNTIME 3, the
            // numbers 3, 2, 1 play 0, 1, 2 and GO plays 3.
            GameSoundManager.instance.PlayCountDown(Enums.COUNTDOWNTIME - i);
            yield return new WaitForSeconds(1f);
        }

        CountdownText.text = Enums.GO;
        GameSoundManager.instance.PlayCountDown(Enums.COUNTDOWNTIME);
        GameManager.instance.StartLap();
        PlayerControl.instance.PlayStartRaceEffects();

        yield return new WaitForSeconds(1f);
        CountdownText.gameObject.SetActive(false);
    }
}

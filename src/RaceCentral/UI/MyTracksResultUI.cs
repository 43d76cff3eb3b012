/*
 * Shows the personal best and this session's time after a track test. SetPlayerScores compares the
 * session best with the stored best. A slower session shows the stored best with a yellow plus
 * difference. A faster or equal session, or any session when the stored best is 0, shows the
 * session time in green as the new best.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Represents the results UI opened after exiting the editor
    /// </summary>
    public class MyTracksResultUI : MonoBehaviour
    {
        public Text PBTimeField;
        public Text LastTimeField;

        void OnEnable()
        {
        }

        public void SetPlayerScores(float sessionBest, float playerBest)
        {
            if (playerBest != 0)
            {
                if (sessionBest > playerBest)
                {
                    PBTimeField.text = GameManager.FloatToTime(playerBest, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND);
                    // On this path playerBest minus sessionBest is negative;
                    // SetTimeDifferenceField uses its absolute value.
                    var difference = playerBest - sessionBest;
                    SetTimeDifferenceField(difference);
                }
                else
                {
                    SetRecordTimeField(sessionBest, Color.green);
                    PBTimeField.text = GameManager.FloatToTime(sessionBest, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND);
                }
            }
            else
            {
                SetRecordTimeField(sessionBest, Color.green);
                PBTimeField.text = PBTimeField.text = GameManager.FloatToTime(sessionBest, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND);
            }
        }

        public void SetRecordTimeField(float lapTime, Color paramColor)
        {
            LastTimeField.color = paramColor;
            LastTimeField.text = GameManager.FloatToTime(lapTime, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND);
        }

        public void SetTimeDifferenceField(float difference)
        {
            LastTimeField.color = Color.yellow;
            // Below 60 seconds the split format is used and above 60 the minute format; exactly 60
            // matches neither branch and leaves the text unchanged.
            if (Mathf.Abs(difference) < 60) { LastTimeField.text = "+ " + GameManager.FloatToTime(Mathf.Abs(difference), "split"); }
            else if (Mathf.Abs(difference) > 60) { LastTimeField.text = "+ " + GameManager.FloatToTime(Mathf.Abs(difference), "0:00.00"); }
        }
    }
}

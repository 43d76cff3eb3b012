/*
 * Shows a countdown until a track's lock time ends and raises OnLockTimeOver when it runs out.
 * Initialize fixes the unlock moment while no countdown is pending and otherwise recomputes the
 * remainder from it, so re-initializing keeps counting rather than restarting. A Timer coroutine
 * ticks the text down.
 */
using System;
using System.Collections;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;
using Bellaria;

namespace RaceCentral.UI
{
    public class StatusContainer : MonoBehaviour
    {
        public Text TimeLeftText;

        public delegate void LockTimeOverEventHandler();

        public event LockTimeOverEventHandler OnLockTimeOver;

        private DateTime unlockTime;
        private DateTime refreshTime;
        private MyTrack currentMyTrack;
        /// <summary>
        /// MinValue marks "never initialised"; an Initialize without a pending countdown fixes the
        /// unlock moment and later calls only recompute from it.
        /// </summary>
        private TimeSpan timeLeft = TimeSpan.MinValue;

        /// <summary>
        /// Stopping the coroutine keeps the event from firing while disabled; timeLeft keeps its
        /// value, so the next Initialize continues from unlockTime.
        /// </summary>
        private void OnDisable()
        {
            StopAllCoroutines();
        }

        public void Initialize(MyTrack track)
        {
            if (track.MapData.LockTime.HasValue)
            {
                if (track.MapData.LockTime.Value > TimeSpan.Zero)
                {
                    // True for the initial MinValue and after an earlier countdown finished or was
                    // cleared; each of these starts a fresh countdown from LockTime.
                    if (timeLeft <= TimeSpan.Zero)
                    {
                        timeLeft = track.MapData.LockTime.Value;
                        unlockTime = DateTime.Now + track.MapData.LockTime.Value;
                    }
                    else
                    {
                        timeLeft = unlockTime - DateTime.Now;
                    }


                    var timeString = Utilities.GetTimeFormat(timeLeft, 2);
                    TimeLeftText.text = timeString;

                    // Each call that gets here stops an earlier Timer coroutine before starting
                    // another one.
                    StopAllCoroutines();
                    if (timeLeft > TimeSpan.Zero) StartCoroutine(Timer(timeLeft));
                    return;
                }
            }

            // A missing or non-positive lock time clears the countdown and its text.
            timeLeft = TimeSpan.Zero;
            TimeLeftText.text = string.Empty;
        }

        private IEnumerator Timer(TimeSpan time)
        {
            var newTimeLeft = time;
            // Stops once the whole seconds reach 0, so up to a second may remain; it uses unscaled
            // time, so a timeScale of 0 doesn't stop it.
            while ((int)newTimeLeft.TotalSeconds > 0)
            {
                double subtraction = Time.unscaledDeltaTime;
                newTimeLeft = newTimeLeft.Subtract(TimeSpan.FromSeconds(subtraction));
                // The text refreshes only when the seconds component changes, which is about once
                // a second.
                if (newTimeLeft.Seconds != timeLeft.Seconds)
                {
                    timeLeft = newTimeLeft;
                    string timeString = Utilities.GetTimeFormat(timeLeft, 2);
                    TimeLeftText.text = timeString;
                }

                yield return null;
            }

            if (OnLockTimeOver != null) OnLockTimeOver();
            timeLeft = TimeSpan.Zero;
            TimeLeftText.text = string.Empty;
            yield return null;
        }
    }
}

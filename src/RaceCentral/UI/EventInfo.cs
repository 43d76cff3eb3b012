/*
 * Fills up to three podium slots for the active event from a list of highscores, showing each
 * player's name, best lap time and avatar. Nothing changes when no event is active or the list is
 * empty, so the slots keep what an earlier update showed. ResetEventInfo hides every slot.
 */
using System.Collections.Generic;
using Bellaria.Facebook;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    public class EventInfo : MonoBehaviour
    {
        [Header("Podium Items")] public LeaderboardItem[] PodiumLeaderboardItems;

        public void ResetEventInfo()
        {
            for (int i = 0; i < PodiumLeaderboardItems.Length; i++)
            {
                PodiumLeaderboardItems[i].gameObject.SetActive(false);
            }
        }

        public void UpdateEventInfo(List<BaseHighscore> eventScores)
        {
            if (EventManager.ActiveEvent == null) return;

            // if there are scores
            if (eventScores.Count > 0)
            {
                // discard if there are more than 3 entries
                if (eventScores.Count > 3)
                {
                    // Trims the caller's list in place; PodiumLeaderboardItems needs at least as
                    // many slots as the entries left.
                    eventScores.RemoveRange(3, eventScores.Count - 3);
                }

                for (int i = 0; i < eventScores.Count; i++)
                {
                    // if highscore is not "empty"
                    if (eventScores[i].Total != 0)
                    {
                        PodiumLeaderboardItems[i].AvatarCode = eventScores[i].Player.AvatarCode;
                        PodiumLeaderboardItems[i].BestLap = eventScores[i].BestLap;
                        PodiumLeaderboardItems[i].Player = eventScores[i].Player;
                        PodiumLeaderboardItems[i].NameText.text = PodiumLeaderboardItems[i].Player.Nickname;
                        PodiumLeaderboardItems[i].TimeText.text =
                            GameManager.FloatToTime(PodiumLeaderboardItems[i].BestLap, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND);
                        PodiumLeaderboardItems[i].AvatarImage.sprite =
                            AvatarManager.instance.GetPlayerAvatar(PodiumLeaderboardItems[i].AvatarCode,
                                PodiumLeaderboardItems[i].Player.FacebookId,
                                80, PodiumLeaderboardItems[i].PictureCallback);
                    }
                    else
                    {
                        PodiumLeaderboardItems[i].NameText.text = "-";
                        PodiumLeaderboardItems[i].TimeText.text = "-";
                    }

                    // Only slots up to the list's length are activated; later slots keep whatever
                    // state they had before.
                    PodiumLeaderboardItems[i].gameObject.SetActive(true);
                }
            }
            // if there were no scores got from API, show previously got ones (do nothing)
        }
    }
}

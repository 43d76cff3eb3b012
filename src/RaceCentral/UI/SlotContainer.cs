/*
 * Starts loading one user's three track slots, giving slots 0, 1 and 2 the same user id in order.
 */
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using RaceCentral.UI;
using UnityEngine;

#pragma warning disable 649

namespace RaceCentral.UI
{
    public class SlotContainer : MonoBehaviour
    {
        public PublicTrackSlot FirstSlot;
        public PublicTrackSlot SecondSlot;
        public PublicTrackSlot ThirdSlot;

        public void Initialize(string userId)
        {
            gameObject.SetActive(true);

            // Slots that are unassigned or inactive themselves are skipped, so hidden slots are
            // not loaded.
            if (FirstSlot != null && FirstSlot.gameObject.activeSelf)
            {
                FirstSlot.SetMyTrackData(userId, 0);
            }

            if (SecondSlot != null && SecondSlot.gameObject.activeSelf)
            {
                SecondSlot.SetMyTrackData(userId, 1);
            }

            if (ThirdSlot != null && ThirdSlot.gameObject.activeSelf)
            {
                ThirdSlot.SetMyTrackData(userId, 2);
            }
        }
    }
}

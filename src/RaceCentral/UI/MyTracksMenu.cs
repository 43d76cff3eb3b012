/*
 * Menu that hides its slot container on enable and, through Initialize, records the user id and
 * passes it on to the container.
 */
using RaceCentral.Azure.Models;
using UnityEngine;

namespace RaceCentral.UI
{
    public class MyTracksMenu : BaseMenu
    {
        public SlotContainer SlotContainer;
        public string CurrentUserId { get; private set; }

        private void OnEnable()
        {
            if (SlotContainer != null)
            {
                SlotContainer.gameObject.SetActive(false);
            }
        }

        public void Initialize(string userId)
        {
            CurrentUserId = userId;
            SlotContainer.Initialize(userId);
        }
    }
}

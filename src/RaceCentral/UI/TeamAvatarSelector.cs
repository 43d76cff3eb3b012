/*
 * Lets the player step through the team avatar sprites from AvatarManager with previous and next
 * buttons, and shows the current choice in a preview image. On first activation Unity runs
 * OnEnable before Start. OnEnable sets the preview to the sprite whose name matches the current
 * team's avatar code. Start then finds that sprite's position in the list, so the buttons step on
 * from it.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using RaceCentral.Azure.Models;

namespace RaceCentral.UI
{
    public class TeamAvatarSelector : MonoBehaviour
    {
        public Button PreviousButton, NextButton;
        /// <summary>
        /// Returns the name of the sprite now in the preview, so it always reflects whatever the
        /// image holds.
        /// </summary>
        public string AvatarCode
        {
            get
            {
                return CurrentAvatar.name;
            }
        }
        public Sprite CurrentAvatar
        {
            get
            {
                return AvatarPreviewImage.sprite;
            }
        }

        private int index = 0;
        private Sprite[] avatars;
        public Image AvatarPreviewImage;

        void Start()
        {
            avatars = AvatarManager.instance.TeamAvatars;
            // Counts up until the shown sprite is found. If nothing matches, index ends equal to
            // the length. For example, with 5 avatars and no match it reaches 5, and the check
            // below resets it to 0.
            foreach (var a in AvatarManager.instance.TeamAvatars)
            {
                if (a == CurrentAvatar)
                {
                    break;
                }
                else
                {
                    index++;
                }
            }

            if (index >= avatars.Length)
                index = 0;
        }

        void OnEnable()
        {
            if (RaceCentralClient.CurrentPlayer.TeamData != null)
            {
                // FirstOrDefault yields null when no sprite name equals the team's code, which
                // leaves the preview without a sprite.
                AvatarPreviewImage.sprite = AvatarManager.instance.TeamAvatars.Where(x => x.name == RaceCentralClient.CurrentPlayer.TeamData.AvatarCode).FirstOrDefault();
            }

            PreviousButton.onClick.AddListener(OnPreviousButtonClick);
            NextButton.onClick.AddListener(OnNextButtonClick);
        }

        void OnDisable()
        {
            NextButton.onClick.RemoveListener(OnNextButtonClick);
            PreviousButton.onClick.RemoveListener(OnPreviousButtonClick);
        }

        /// <summary>
        /// Wraps backwards: from index 0 it jumps to the last avatar, Length - 1.
        /// </summary>
        private void OnPreviousButtonClick()
        {
            index--;
            if (index < 0)
                index = avatars.Length - 1;

            ChangeAvatar(index);
        }

        private void OnNextButtonClick()
        {
            index++;
            if (index >= avatars.Length)
                index = 0;

            ChangeAvatar(index);
        }

        private void ChangeAvatar(int value)
        {
            AvatarPreviewImage.sprite = avatars[value];
        }

        /// <summary>
        /// Only shows or hides the two buttons; the preview image stays visible either way.
        /// </summary>
        public void SetEnabled(bool value)
        {
            NextButton.gameObject.SetActive(value);
            PreviousButton.gameObject.SetActive(value);
        }
    }
}

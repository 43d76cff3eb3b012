/*
 * Drives the pause menu's buttons. One method greys out and disables the menu and retry buttons.
 * The two toggles flip SoundManager's SFX or music flag, and then both route through one refresh.
 * That refresh sets each icon and saves both settings to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    public class PauseMenu : MonoBehaviour
    {
        public GameObject RetryButton;
        public GameObject MenuButton;
        public GameObject ResumeButton;

        public Image MusicButton;
        public Image SoundButton;

        public Sprite SoundON;
        public Sprite SoundOFF;
        public Sprite MusicON;
        public Sprite MusicOFF;

        /// <summary>
        /// Disables the menu and retry buttons and tints them a translucent dark grey. Nothing in
        /// this class enables them again, so the change lasts for the life of these buttons.
        /// </summary>
        public void ToggleTutorialMode()
        {
            MenuButton.GetComponent<Button>().interactable = false;
            RetryButton.GetComponent<Button>().interactable = false;
            MenuButton.GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f, 0.75f);
            RetryButton.GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f, 0.75f);
        }

        /// <summary>
        /// Inverts SoundManager.SFXEnabled, then refreshes, which updates both icons and saves both
        /// settings.
        /// </summary>
        public void ToggleSound()
        {
            if (SoundManager.SFXEnabled)
            {
                SoundManager.SFXEnabled = false;
                UpdateSoundButtons();
            }
            else
            {
                SoundManager.SFXEnabled = true;
                UpdateSoundButtons();
            }
        }

        /// <summary>
        /// Same pattern as ToggleSound, for SoundManager.MusicEnabled.
        /// </summary>
        public void ToggleMusic()
        {
            if (SoundManager.MusicEnabled)
            {
                SoundManager.MusicEnabled = false;
                UpdateSoundButtons();
            }
            else
            {
                SoundManager.MusicEnabled = true;
                UpdateSoundButtons();
            }
        }

        /// <summary>
        /// Syncs each icon with its SoundManager flag and stores that flag in PlayerPrefs as the
        /// string TRUE or FALSE, so any single toggle rewrites both saved settings.
        /// </summary>
        void UpdateSoundButtons()
        {
            if (SoundManager.SFXEnabled)
            {
                SoundButton.sprite = SoundON;
                PlayerPrefs.SetString(Constants.SFX_ENABLED, "TRUE");
            }
            else
            {
                SoundButton.sprite = SoundOFF;
                PlayerPrefs.SetString(Constants.SFX_ENABLED, "FALSE");
            }

            if (SoundManager.MusicEnabled)
            {
                MusicButton.sprite = MusicON;
                PlayerPrefs.SetString(Constants.MUSIC_ENABLED, "TRUE");
            }
            else
            {
                MusicButton.sprite = MusicOFF;
                PlayerPrefs.SetString(Constants.MUSIC_ENABLED, "FALSE");
            }
        }
    }
}

using Bellaria.Localization;

namespace RaceCentral.UI
{
    /// <summary>
    /// Advanced settings: backup and restore of the player's data, the language and the display
    /// settings (dashboard, arrows, event ghosts), which UIManager saves.
    /// </summary>
    public class AdvancedSettingsDialog : BaseDialog
    {
        public void OnBackupButtonClicked()
        {
            BackupManager.Backup();
        }

        public void OnRestoreButtonClicked()
        {
            BackupManager.Restore();
        }

        public void OnLanguageSelected(string language)
        {
            BellariaLanguageManager.ChangeLanguage(language);
        }

        public void OnDashboardToggled(bool enabled)
        {
            UIManager.DashboardEnabled = enabled;
        }

        public void OnArrowsToggled(bool enabled)
        {
            UIManager.ArrowsEnabled = enabled;
        }

        public void OnEventGhostsToggled(bool enabled)
        {
            UIManager.EventGhostsEnabled = enabled;
        }
    }
}

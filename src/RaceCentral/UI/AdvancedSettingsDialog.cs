using Bellaria.Localization;

namespace RaceCentral.UI
{
    /// <summary>
    /// Advanced settings: backup and restore of the player's data and the language.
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
    }
}

using Bellaria.Localization;

namespace RaceCentral.UI
{
    /// <summary>
    /// Advanced settings: the language and the display settings (dashboard, arrows, event ghosts),
    /// which UIManager saves.
    /// </summary>
    public class AdvancedSettingsDialog : BaseDialog
    {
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

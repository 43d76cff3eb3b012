namespace RaceCentral.UI
{
    /// <summary>
    /// Shows the credits; its texts are in the scene.
    /// </summary>
    public class CreditsDialog : BaseDialog
    {
    }
}

namespace RaceCentral.UI
{
    /// <summary>
    /// The cup standings panel on the career map, opened and closed by the cup tab's button.
    /// </summary>
    public class CupStandingsDialog : BaseMenuDialog
    {
    }
}

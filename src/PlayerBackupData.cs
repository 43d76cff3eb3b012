/// <summary>
/// Holds no data yet; only a parameterless constructor exists.
/// </summary>
public class PlayerBackupData
{
    #region Constructors (1) 

    public PlayerBackupData()
    {
    }

    #endregion Constructors 
}

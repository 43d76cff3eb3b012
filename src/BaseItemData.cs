/// <summary>
/// Through this base class we can track the item information which we can list on the game.
/// </summary>
public class BaseItemData
{
    public string Name;
    public string StaffName;
    public float Cost;
    public float CoinRate;
    public float CostIncrement;
    public float CoinRateIncrement;
    public int CoinsPerSecondUpgrade;
    public bool IsItem;
    public bool FirstUpgrade;
    public bool IsBought;

    /// <summary>
    /// The field initializer and the constructor both set 6.
    /// </summary>
    public int MaxUpgrades = 6;

    public BaseItemData()
    {
        Name = string.Empty;
        StaffName = string.Empty;
        Cost = 0.0f;
        CoinRate = 0.0f;
        CostIncrement = 0.0f;
        CoinRateIncrement = 0.0f;
        CoinsPerSecondUpgrade = 0;
        MaxUpgrades = 6;
        IsItem = false;
        // A new item starts with FirstUpgrade set; IsBought keeps the default false.
        FirstUpgrade = true;
    }
}

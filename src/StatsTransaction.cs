using System;

/// <summary>
/// A change of the player's currencies, applied locally and sent to the backend. Negative values
/// spend, positive ones grant. Id tells the transactions in PlayerProgression.DeliveryCache apart.
/// </summary>
[Serializable]
public class StatsTransaction
{
    public string Id;
    public int Coins;
    public int Tickets;
    public int Experience;
    public int LeaguePoints;

    public StatsTransaction() { Id = Guid.NewGuid().ToString(); }

    public StatsTransaction(int coins, int tickets, int experience = 0, int leaguePoints = 0) : this()
    {
        Coins = coins;
        Tickets = tickets;
        Experience = experience;
        LeaguePoints = leaguePoints;
    }
}

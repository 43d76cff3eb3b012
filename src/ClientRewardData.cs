using System.Collections.Generic;

/// <summary>
/// A reward bundle as the reward screens show it: currencies plus the cards drawn.
/// </summary>
public class ClientRewardData
{
    public int Coins;
    public int Tickets;
    public List<ClientCardData> Cards = new List<ClientCardData>();
}

/// <summary>
/// One reward card. TrackBlockType/TrackBlockNum name a track piece card, RewardCarCode a car card.
/// </summary>
public class ClientCardData
{
    public LevelRewardType Type;
    public int Amount;
    public int TrackBlockType;
    public int TrackBlockNum;
    public string RewardCarCode;
}

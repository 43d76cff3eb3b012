using System;

/// <summary>
/// One of the player's track slots: bought slots hold a track; premium slots are bought with tickets.
/// </summary>
[Serializable]
public class TrackSlotData
{
    public int Slot;
    public bool Bought;
    public bool Premium;
}

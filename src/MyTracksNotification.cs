using System;

/// <summary>
/// When the my-tracks income can next be claimed: Seconds after SetTime.
/// </summary>
public class MyTracksNotification
{
    public int Seconds;
    public DateTime SetTime;
}

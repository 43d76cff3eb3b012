using System;
using Bellaria.Azure;

/// <summary>
/// Asks the server for the current time (the SignalR clock) and passes the answer on to
/// OnTimeQueryDone. Without a server connection there is no answer.
/// </summary>
public class TimeManager
{
    public delegate void TimeQueryHandler(DateTime now);
    public static event TimeQueryHandler OnTimeQueryDone;

    private static TimeManager _instance;

    public static TimeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TimeManager();
                SignalR.OnClockUpdated += ClockUpdated;
            }
            return _instance;
        }
    }

    public void InvokeQueryTimeFromNet()
    {
        if (SignalR.IsConnected)
            SignalR.Instance.GetClock();
    }

    static void ClockUpdated(DateTime now)
    {
        if (OnTimeQueryDone != null)
            OnTimeQueryDone(now);
    }
}

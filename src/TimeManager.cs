using System;
using Bellaria.Azure;

/// <summary>
/// Asks the server for the current time (the SignalR clock) and passes the answer on to
/// OnTimeQueryDone. The clock is asked again whenever the hub joins, so a query made before is answered then.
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
                SignalR.OnConnectionStateChanged += state => { if (state == BestHTTP.SignalR.ConnectionStates.Connected) _instance.InvokeQueryTimeFromNet(); };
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

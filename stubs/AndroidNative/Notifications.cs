// Stand-in for Stan's Assets Android Native local notifications: there is no device to show them, so the
// manager records the scheduled ones (Scheduled, by id) and forgets cancelled ones.
using System.Collections.Generic;
using SA.Common.Pattern;

public class AndroidNotificationBuilder
{
    public AndroidNotificationBuilder(int id, string title, string message, int time)
    {
        Id = id; Title = title; Message = message; Time = time;
    }

    public int Id { get; private set; }
    public string Title { get; private set; }
    public string Message { get; private set; }
    public int Time { get; private set; }
}

public class AndroidNotificationManager : Singleton<AndroidNotificationManager>
{
    public readonly Dictionary<int, AndroidNotificationBuilder> Scheduled = new Dictionary<int, AndroidNotificationBuilder>();

    public int ScheduleLocalNotification(AndroidNotificationBuilder builder)
    {
        Scheduled[builder.Id] = builder;
        return builder.Id;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs) { Scheduled.Remove(id); }

    public void CancelAllLocalNotifications() { Scheduled.Clear(); }
}

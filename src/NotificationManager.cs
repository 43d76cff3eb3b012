/*
 * A lazily created singleton plain class forwards local notification scheduling and cancellation
 * to the AndroidNotificationManager singleton. The id given when scheduling is the one a later
 * cancel call must pass.
 */
using SA.Common.Pattern;

public class NotificationManager {
    private static NotificationManager instance = null;

    public static NotificationManager Instance {
        get {
            if (instance == null) {
                instance = new NotificationManager();
            }
            return instance;
        }
    }

    public void CancelScheculedLocalNotification(int id) {
        Singleton<AndroidNotificationManager>.Instance.CancelLocalNotification(id, true);
    }

    /// <summary>
    /// The notification is built from the id, title, message and delay in seconds, then handed to
    /// the Android manager.
    /// </summary>
    public void ScheculeLocalNotification(int id, string title, string message, int timeInSeconds) {
        Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(new AndroidNotificationBuilder(id, title, message, timeInSeconds));
    }

    public void CancelAllScheculedLocalNotifications() {
        Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
    }

    public enum NotificationType {
        DailyCupEnded,
        EventEnded,
        TrackIncome
    }
}

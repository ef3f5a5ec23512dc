// Stands in for Area730 Android notifications: scheduled notifications are kept in a static list and logged, nothing is shown.
using System;
using System.Collections.Generic;

namespace Area730.Notifications
{
    public class Notification
    {
        public int Id { get; internal set; }
        public string Title { get; internal set; }
        public string Body { get; internal set; }
        public TimeSpan Delay { get; internal set; }
    }

    // Icons and auto-cancel only change how Android draws a notification.
    public class NotificationBuilder
    {
        private readonly Notification n;
        public NotificationBuilder(int id, string title, string body) { n = new Notification { Id = id, Title = title, Body = body }; }
        public NotificationBuilder setDelay(TimeSpan delay) { n.Delay = delay; return this; }
        public NotificationBuilder setSmallIcon(string icon) => this;
        public NotificationBuilder setLargeIcon(string icon) => this;
        public NotificationBuilder setAutoCancel(bool autoCancel) => this;
        public Notification build() => n;
    }

    public static class AndroidNotifications
    {
        private static readonly List<Notification> scheduled = new List<Notification>();
        public static IReadOnlyList<Notification> Scheduled => scheduled;

        // A notification with the id of a scheduled one replaces it, as on Android.
        public static void scheduleNotification(Notification notification)
        {
            scheduled.RemoveAll(x => x.Id == notification.Id);
            scheduled.Add(notification);
            Console.WriteLine($"notification {notification.Id} in {notification.Delay}: {notification.Title}: {notification.Body}");
        }

        public static void cancelAll() => scheduled.Clear();
    }
}

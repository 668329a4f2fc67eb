/*
 * Contract for a notification module that installs receive and click handlers, posts or schedules
 * local notifications, toggles local and push notifications, and cancels or hides them.
 */
using System;
using System.Collections.Generic;

namespace Norvelia.Core.Client.Modules.Events
{
    public interface IEvents : IModule
    {
        Norvelia.Events.EventTypes Type { get; }

        void SetReceiver(Action<Norvelia.Events.NotificationData> onReceived);

        void SetClickHandler(Action<Norvelia.Events.NotificationData> onClicked);

        /// <summary>
        /// Returns an int, matching the id type that CancelNotification and HideNotification take.
        /// Data defaults to null, profile to an empty string and badgeId to 0.
        /// </summary>
        int PostLocalNotification(string title, string text, Dictionary<string, string> data = null, string profile = "", int badgeId = 0);

        int ScheduleLocalNotification(DateTime when, string title, string text, Dictionary<string, string> data = null, string profile = "", int badgeId = 0);

        /// <summary>
        /// The repeat interval is given in seconds, counted from the first firing time.
        /// </summary>
        int ScheduleLocalNotificationRepeating(DateTime when, int intervalInSeconds, string title, string text, Dictionary<string, string> data = null, string profile = "", int badgeId = 0);

        bool LocalNotificationsEnabled();
        void SetLocalNotificationsEnabled(bool enabled);

        bool PushNotificationsEnabled();
        void SetPushNotificationsEnabled(bool enabled);

        void CancelNotification(int id);
        void HideNotification(int id);

        void CancelAllNotifications();
        void HideAllNotifications();
    }
}

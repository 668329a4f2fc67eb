using System;
using System.Collections.Generic;
using static Norvelia.Events;

namespace Norvelia.Core.Client.Modules.Events
{
    /// <summary>
    /// Bridges UTNotifications to the app's notification events and keeps its own counter for
    /// notification ids.
    /// </summary>
    public class Notifications : IEvents, IModule
    {
        EventTypes IEvents.Type { get { return EventTypes.Notification; } }

        private EventsSettings cachedSettings;

        #region Events

        /// <summary>
        /// Sets an action that gets called when a notification is received while the app is running and idle.
        /// </summary>
        public void SetReceiver(Action<NotificationData> onReceived)
        {
            // A new receiver replaces the one set before.
            UTNotifications.Manager.Instance.OnNotificationsReceived -= receiver;
            receiver = delegate (IList<UTNotifications.ReceivedNotification> all)
            {
                foreach (var received in all)
                {
                    onReceived(new NotificationData()
                    {
                        Title = received.title,
                        Text = received.text,
                        Data = received.userData,
                        Id = received.id,
                        Profile = received.notificationProfile,
                        BadgeNumber = received.badgeNumber
                    });
                }
            };
            UTNotifications.Manager.Instance.OnNotificationsReceived += receiver;
        }

        /// <summary>
        /// What the last SetReceiver handed to UTNotifications; dropped again on unload, as the
        /// plugin's manager outlives the modules that each Init makes.
        /// </summary>
        private Action<IList<UTNotifications.ReceivedNotification>> receiver;

        /// <summary>
        /// Sets an action that gets called when a notification is clicked while the app is in the background.
        /// </summary>
        public void SetClickHandler(Action<NotificationData> onClicked)
        {
            // A new click handler replaces the one set before.
            UTNotifications.Manager.Instance.OnNotificationClicked -= clickHandler;
            clickHandler = delegate (UTNotifications.ReceivedNotification n)
            {
                onClicked(new NotificationData
                {
                    Title = n.title,
                    Text = n.text,
                    Data = n.userData,
                    Id = n.id,
                    Profile = n.notificationProfile,
                    BadgeNumber = n.badgeNumber
                });
            };
            UTNotifications.Manager.Instance.OnNotificationClicked += clickHandler;
        }

        /// <summary>
        /// What the last SetClickHandler handed to UTNotifications; dropped on unload, as the receiver is.
        /// </summary>
        private Action<UTNotifications.ReceivedNotification> clickHandler;

        #endregion

        #region Local

        /// <summary>
        /// Ids count up and are shared by posted and scheduled notifications. The last id is kept
        /// in the prefs, so a new run does not reuse ids still pending from an earlier one.
        /// </summary>
        private static int counter;
        private const string LastIdKey = "Norvelia.Notifications.LastId";

        /// <summary>
        /// Alerts the user immediately to a local notification.
        /// </summary>
        /// <returns>The notification id.</returns>
        /// <param name="title">Title.</param>
        /// <param name="text">Text.</param>
        /// <param name="data">Dictionary with any user data.</param>
        /// <param name="profile">Slot name to display the notification in.</param>
        /// <param name="badgeId">Badge ID to increase by 1. Not available for all platforms.</param>
        public int PostLocalNotification(string title, string text, Dictionary<string, string> data, string profile, int badgeId)
        {
            counter++;
            UnityEngine.PlayerPrefs.SetInt(LastIdKey, counter);
            UTNotifications.Manager.Instance.PostLocalNotification(title, text, counter, data, profile, badgeId);
            return counter;
        }

        /// <summary>
        /// Schedules a local notification for a specified date.
        /// </summary>
        /// <returns>The notification id.</returns>
        /// <param name="when">Date when you want the notification triggered.</param>
        /// <param name="title">Title.</param>
        /// <param name="text">Text.</param>
        /// <param name="data">Dictionary with any user data.</param>
        /// <param name="profile">Slot name to display the notification in.</param>
        /// <param name="badgeId">Badge ID to increase by 1. Not available for all platforms.</param>
        public int ScheduleLocalNotification(DateTime when, string title, string text, Dictionary<string, string> data = null, string profile = "", int badgeId = 0)
        {
            counter++;
            UnityEngine.PlayerPrefs.SetInt(LastIdKey, counter);
            UTNotifications.Manager.Instance.ScheduleNotification(when, title, text, counter, data, profile, badgeId);
            return counter;
        }

        public int ScheduleLocalNotificationRepeating(DateTime when, int intervalInSeconds, string title, string text,
            Dictionary<string, string> data, string profile, int badgeId)
        {
            // Always returns 0 without scheduling anything.
            return 0;
        }

        public bool LocalNotificationsEnabled()
        {
            // These toggles are fixed: the getters always return true and the setters ignore their
            // argument.
            return true;
        }

        public void SetLocalNotificationsEnabled(bool enabled) { }

        public bool PushNotificationsEnabled()
        {
            return true;
        }

        public void SetPushNotificationsEnabled(bool enabled) { }

        #region not Fully implemented

        public void CancelNotification(int id)
        { }

        public void HideNotification(int id)
        { }

        public void CancelAllNotifications()
        { }

        public void HideAllNotifications()
        { }

        #endregion

        #endregion

        #region Helpers

        public void OnLoad()
        {
            // Loads the asset at Resources "Settings/Events". If it is missing, cachedSettings is
            // null and the next line throws.
            cachedSettings = UnityEngine.Resources.Load(string.Format("{0}{1}", Manager.ResourcePath, nameof(Events)), typeof(EventsSettings)) as EventsSettings;

            counter = UnityEngine.PlayerPrefs.GetInt(LastIdKey, 0);
            // Initialize must be called before CancelAllNotifications.
            UTNotifications.Manager.Instance.Initialize(cachedSettings.CacheAllNotifications, 1, true);

            if (cachedSettings.CancelPendingNotificationsOnStartup)
            {
                UTNotifications.Manager.Instance.CancelAllNotifications();
            }
        }

        public void OnUnload()
        {
            UTNotifications.Manager.Instance.OnNotificationsReceived -= receiver;
            UTNotifications.Manager.Instance.OnNotificationClicked -= clickHandler;
        }

        #endregion
    }
}

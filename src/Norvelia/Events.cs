using System;
using System.Collections.Generic;
using UnityEngine;
using Norvelia.Core.Client.Modules;

namespace Norvelia
{
    /// <summary>
    /// Generic event delegation must occur within a session, OpenApp to CloseApp
    /// </summary>
    public static class Events
    {
        /// <summary>
        /// Events triggered by modules, OpenApp/CloseApp
        /// </summary>
        [Flags]
        public enum EventTypes
        {
            /// <summary>
            /// Platform notifications
            /// </summary>
            Notification = 0
        }

        /// <summary>
        /// Generic notification data structure
        /// </summary>
        [Serializable]
        public class NotificationData
        {
            /// <summary>
            /// Constructs the class with empty data
            /// </summary>
            public NotificationData()
            {
                // Data starts as an empty dictionary so receivers can read it without a null
                // check.
                Data = new Dictionary<string, string>();
            }

            /// <summary>
            /// Title of the notification
            /// </summary>
            public string Title { get; set; }

            /// <summary>
            /// Body/contents of the notification
            /// </summary>
            public string Text { get; set; }

            /// <summary>
            /// Unique identifier for the category of the notification
            /// </summary>
            public int Id { get; set; }

            /// <summary>
            /// User defined key/value data for the category/subcategories
            /// </summary>
            public IDictionary<string, string> Data { get; set; }

            /// <summary>
            /// Useful for multiple notification accounts/projects in separate categories...or anything at all
            /// </summary>
            public string Profile { get; set; }

            /// <summary>
            /// Optional badge number (iOS)
            /// </summary>
            public int BadgeNumber { get; set; }
        }

        /// <summary>
        /// Sets notification handler for received messages
        /// </summary>
        /// <param name="onReceived"></param>
        public static void SetReceiver(Action<NotificationData> onReceived)
        {
            // When no Events modules are registered, the handler is silently never attached.
            List<Core.Client.Modules.Events.IEvents> modules = Utils.GetModules();
            foreach (Core.Client.Modules.Events.IEvents module in modules)
            {
                // Every Events module gets the same receiver, so one notification delivered by
                // several modules calls it several times.
                module.SetReceiver(onReceived);
            }
        }

        /// <summary>
        /// Sets notification handler for clicked messages
        /// </summary>
        /// <param name="onClicked"></param>
        public static void SetClickHandler(Action<NotificationData> onClicked)
        {
            List<Core.Client.Modules.Events.IEvents> modules = Utils.GetModules();
            foreach (Core.Client.Modules.Events.IEvents module in modules)
            {
                module.SetClickHandler(onClicked);
            }
        }

        /// <summary>
        /// Posts a local notification which is active between openapp/closeapp
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="data"></param>
        /// <param name="profile"></param>
        /// <param name="badge"></param>
        public static void PostLocalNotification(string title, string message, Dictionary<string, string> data = null, string profile = "", int badge = 0)
        {
            List<Core.Client.Modules.Events.IEvents> modules = Utils.GetModules();
            foreach (Core.Client.Modules.Events.IEvents module in modules)
            {
                // The data argument defaults to null and is passed on unchanged, and how a null is
                // treated is left to each module.
                module.PostLocalNotification(title, message, data, profile, badge);
            }
        }

        /// <summary>
        /// Schedules a local notification on the device
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="whenToDisplay"></param>
        /// <param name="data"></param>
        /// <param name="profile"></param>
        /// <param name="badge"></param>
        public static void ScheduleLocalNotification(string title, string message, DateTime whenToDisplay, Dictionary<string, string> data = null, string profile = "", int badge = 0)
        {
            List<Core.Client.Modules.Events.IEvents> modules = Utils.GetModules();
            foreach (Core.Client.Modules.Events.IEvents module in modules)
            {
                // The modules take the display time first, so the argument order here is different
                // from this method's own signature.
                module.ScheduleLocalNotification(whenToDisplay, title, message, data, profile, badge);
            }
        }

        /// <summary>
        /// Describes generic utility methods for the module
        /// </summary>
        public static class Utils
        {
            /// <summary>
            /// Gets a list of type IEvents for registered modules
            /// </summary>
            /// <returns></returns>
            public static List<Core.Client.Modules.Events.IEvents> GetModules()
            {
                List<Core.Client.Modules.Events.IEvents> modules = new List<Core.Client.Modules.Events.IEvents>();
                List<IModule> modulesBase = Core.Client.Modules.Manager.GetModules(Core.Client.Modules.Modules.Events);
                if (modulesBase == null)
                {
                    return modules;
                }

                foreach (IModule module in modulesBase)
                {
                    // A registered module that is not IEvents throws InvalidCastException here.
                    modules.Add((Core.Client.Modules.Events.IEvents) module);
                }

                return modules;
            }

            /// <summary>
            /// Builds event modules from the flag enumeration
            /// </summary>
            /// <returns></returns>
            public static List<IModule> LoadModules()
            {
                List<IModule> modules = new List<IModule>();
                // Notification is 0, the only value, so this loop makes exactly one Notifications
                // module.
                foreach (EventTypes type in Enum.GetValues(typeof(EventTypes)))
                {
                    switch (type)
                    {
                        case EventTypes.Notification:
                            modules.Add(new Core.Client.Modules.Events.Notifications());
                            break;
                    }
                }

                return modules;
            }
        }
    }
}

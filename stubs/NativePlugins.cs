// Stand-in for the device notifications plug-in (VoxelBusters.NativePlugins). There is no device
// here: the service keeps the registered types and the scheduled notifications so they can be shown.
using System;
using System.Collections;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4
    }

    public enum eNotificationRepeatInterval
    {
        NONE
    }

    public class CrossPlatformNotification
    {
        public string AlertBody;
        public DateTime FireDate;
        public eNotificationRepeatInterval RepeatInterval;
        public IDictionary UserInfo;
        public string SoundName;
        public iOSSpecificProperties iOSProperties;
        public AndroidSpecificProperties AndroidProperties;

        public class iOSSpecificProperties
        {
            public bool HasAction;
            public string AlertAction;
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle;
            public string TickerText;
            public string LargeIcon;
        }
    }

    public class NotificationService
    {
        public NotificationType RegisteredTypes;
        public readonly List<CrossPlatformNotification> Scheduled = new List<CrossPlatformNotification>();

        public void RegisterNotificationTypes(NotificationType types) => RegisteredTypes = types;

        /// <summary>
        /// Scheduling only appends to this list and nothing fires at FireDate, unlike the plug-in,
        /// which hands the notification to the device to show at that time.
        /// </summary>
        public void ScheduleLocalNotification(CrossPlatformNotification notification) => Scheduled.Add(notification);

        public void CancelAllLocalNotification() => Scheduled.Clear();
    }

    public static class NPBinding
    {
        public static NotificationService NotificationService { get; } = new NotificationService();
    }
}

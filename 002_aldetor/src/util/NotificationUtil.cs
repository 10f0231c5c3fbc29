using UnityEngine;

namespace aldetor.util
{
    public class NotificationUtil
    {
        /// <summary>
        /// Must be called before important user decision.
        /// </summary>
        public static void RegisterForNoticiations()
        {

        }

        /// <summary>
        /// Could consider not supported on IOS and simulator.
        /// </summary>
        /// <param name="_channel">com.altavo.nameOfApp</param>
        /// <param name="_smallIcon">android icon</param>
        public static void ScheduleNotification(int _seconds, int _id, string _channel, string _smallIcon, string _largeIcon,
            string _title, string _text)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                ScheduleNotification_Android(_seconds, _id, _channel, _smallIcon, _largeIcon, _title, _text);
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                ScheduleNotification_Ios(_seconds, _title, _text);
            }
        }

        private static void ScheduleNotification_Android(int _seconds, int _id, string _channel, string _smallIcon, string _largeIcon, string _title, string _text)
        {
            using (AndroidJavaClass notificationHelper = new AndroidJavaClass("com.altavo.notifications.NotificationHelper"))
            {
                notificationHelper.CallStatic("ScheduleNotification", _seconds, _id, _channel, _smallIcon, _largeIcon, _title, _text);
            }
        }

        private static void ScheduleNotification_Ios(int _seconds, string _title, string _text)
        {
            //Do nothing. Also should not be compiled into iOS.
        }

        /// <summary>
        /// Use this to check permission BEFORE making an important decision, to make sure if the user has turned off all notifications.
        /// Should always return TRUE. Could consider to enforce privacy settings in game as well.
        /// </summary>
        public static bool NotificationAllowed
        {
            get { return true; }
        }

        /// <summary>
        /// Cancels all Notifications, e.g. too be used on start of the app.
        /// </summary>
        public static void CancelAllNotifications()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                CancelAllNotifications_Android();
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                CancelAllNotifications_Ios();
            }
        }

        private static void CancelAllNotifications_Android()
        {
            using (AndroidJavaClass notificationHelper = new AndroidJavaClass("com.altavo.notifications.NotificationHelper"))
            {
                notificationHelper.CallStatic("CancelAllNotifications");
            }
        }

        private static void CancelAllNotifications_Ios()
        {
            //Do nothing. Also should not be compiled into iOS.
        }
    }
}

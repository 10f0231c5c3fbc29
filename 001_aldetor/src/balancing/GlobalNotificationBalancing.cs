/*
 * Holds the conditions that gate notifications and the notification entries. IsUnlocked evaluates
 * the condition list each time it is read, and Notificatons returns a new List holding the same
 * entries on each call, so callers can change that list without touching the serialized one.
 */
using System;
using aldetor.conditions;
using aldetor.sanitycheck;
using UnityEngine;
using System.Collections.Generic;


namespace aldetor.balancing
{
	[Serializable]
	public class GlobalNotificationBalancing
    {
        #region Editor Variables

        [SerializeField()]
        private ConditionList condition = new ConditionList();

        [SerializeField()]
        private NotificationEntryList notifications = new NotificationEntryList();

        #endregion
        #region Properties

        public bool IsUnlocked { get { return condition.Evaluate(); } }

        public List<NotificationEntry> Notificatons
        {
            get 
            {
                List<NotificationEntry> result = new List<NotificationEntry>();
                for (int i = 0; i < notifications.Count; i++)
                {
                    result.Add(notifications[i]);
                }

                return result;
            }
        }

        #endregion
    }
}

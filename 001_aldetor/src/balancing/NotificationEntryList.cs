/*
 * Serializable list of notification entries, copied out by
 * GlobalNotificationBalancing.Notificatons.
 */
using System;
using aldetor.datatypes;


namespace aldetor.balancing
{
	[Serializable]
	public class NotificationEntryList : GenericList<NotificationEntry>
	{
	}
}

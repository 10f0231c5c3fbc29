/*
 * Groups the global offline-earnings and notification settings in one asset. Its sanity check
 * covers the offline-earnings phases only and passes this asset as the context for logged
 * messages.
 */
using aldetor.conditions;
using aldetor.datatypes;
using aldetor.game.ui;
using aldetor.sanitycheck;
using UnityEngine;


namespace aldetor.balancing
{
	[CreateAssetMenu(menuName = "AldeTor/Balancing/Global")]
	public class GlobalBalancing : ScriptableObject, ISanityCheck
	{
		#region Editor Variables

		[SerializeField()]
		private GlobalOfflineEarningsBalancing offlineEarnings = new GlobalOfflineEarningsBalancing();
		[SerializeField()]
		private GlobalNotificationBalancing notifications = new GlobalNotificationBalancing();
		
		#endregion
		#region Properties

		public GlobalOfflineEarningsBalancing OfflineEarnings { get { return offlineEarnings; } }
		public GlobalNotificationBalancing Notifications { get { return notifications; } }

		#endregion

		#region Public API

		public bool DoSanityCheck(ISanityCheckLogger _log)
		{
			bool result = true;

            result &= offlineEarnings.DoSanityCheck(this, _log);

			return result;
		}

		#endregion
	}
}

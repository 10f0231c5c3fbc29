/*
 * Asset holding a localizable title and body for a notification; each property returns its
 * localized text at the moment it is read.
 */
using aldetor.config;
using UnityEngine;


namespace aldetor.balancing
{
	[CreateAssetMenu(menuName = "AldeTor/Balancing/Notification Text")]
	public class NotificationTextBalancing : ScriptableObject
	{
		#region Editor Variables

		[SerializeField]
		private LocalizableTextProperty title;

		[SerializeField]
		private LocalizableTextProperty text;

		#endregion

		#region Properties
		public string Title { get { return title.LocalizedText; } }
		public string Text { get { return text.LocalizedText; } }
		#endregion
	}
}

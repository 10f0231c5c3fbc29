/*
 * Asset holding one localizable tutorial text and exposing its localized string.
 */
using UnityEngine;
using aldetor.config;

namespace aldetor.tutorial {

[CreateAssetMenu (menuName = "AldeTor/Tutorial/Text")]
public class TutorialTextConfig : ScriptableObject {
	[SerializeField]
	private LocalizableTextProperty text = null;
	public string LocalizedText { get { return text.LocalizedText; }}
}
}

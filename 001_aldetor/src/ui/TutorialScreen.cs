/*
 * Displays tutorial text from the config and, when a click catcher is assigned, reports clicks on
 * it to UIManager under this screen's interfaceId. Setup happens on the first OnShow and listener
 * removal on the last OnHide, while Update drives the fade.
 */
using UnityEngine;
using UnityEngine.UI;
using aldetor.sanitycheck;
using aldetor.datatypes;
using aldetor.tutorial;

namespace aldetor.ui {
	public class TutorialScreen : IAnimatedScreen {

		public class Config : ScreenConfig {
			public string Text;
		}

		[Header("UI")]
		[SerializeField]
		[NotNull]
		private Text text = null;

		[SerializeField]
		private Button clickCatcher = null;

		[SerializeField]
		private string interfaceId = null;

		private Config config;

		public override void Init(object _data) {
			config = _data as Config;
		}

		public override void OnShow(bool _firstTime) {
			if (_firstTime) {
				// Without a config the text is left unchanged and no click listener is added.
				if (config != null) {
					text.text = config.Text;
					if (clickCatcher != null) {
						clickCatcher.onClick.AddListener(onclickCatcher);
					}
				}
			}
		}

		public override void OnHide(bool _lastTime) {
			if (_lastTime) {
				if (clickCatcher != null) {
					clickCatcher.onClick.RemoveAllListeners();
				}
			}
		}

		private void onclickCatcher() {
			UIManager.Instance.NotifyButtonClicked(interfaceId);
		}

		private void Update() {
			checkFading();
		}
	}
}

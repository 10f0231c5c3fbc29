/*
 * Shows a one-button screen whose header text is set from the floor id passed in its Config. Init
 * stores the config; the first OnShow registers the back-button callback and the click listener
 * and fills the header, and the last OnHide removes both. The button and the back button both end
 * in the config's closed callback, and Update drives the fade each frame.
 */
using UnityEngine;
using aldetor.sanitycheck;
using aldetor.ui;
using aldetor.datatypes;

namespace aldetor.ui {

	public class IncreasedProductionUnlockedScreen : IAnimatedScreen, ISanityCheck {

		public class Config : ScreenConfig {
			public int floorId;
		}

		[Header("UI")]
		[SerializeField]
		[NotNull]
		private LocalizableText header = null;

		[SerializeField]
		[NotNull]
		private StatefulButton button = null;

		private Config config;

		public override void Init(object _data) {
			// A null or differently typed argument leaves config null, which turns header setup
			// and the close callback into no-ops.
			config = _data as Config;
		}

		public override void OnShow(bool _firstTime) {
			if (_firstTime) {
				aldetor.util.BackButtonStack.Instance.AddCallback(onBackButton);
				button.onClick.AddListener(onButton);

				if (config != null) {
					header.SetText(config.floorId);
				}
			}
		}

		public override void OnHide(bool _lastTime) {
			if (_lastTime) {
				aldetor.util.BackButtonStack.Instance.RemoveCallback(onBackButton);
				button.onClick.RemoveAllListeners();
			}
		}

		private void onBackButton() {
			onButton();
		}

		private void onButton() {
			if (config != null) {
				config.CallClosedCallback();
			}
		}


		private void Update() {
			checkFading();
		}

		public bool DoSanityCheck(ISanityCheckLogger _log) {
			return SanityCheckUtil.checkAttributes(this, _log);
		}
	}
}

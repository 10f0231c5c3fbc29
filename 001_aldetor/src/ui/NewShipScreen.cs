/*
 * Shows the small image of the ship from the given floor balancing, plus a button that closes the
 * screen. The first OnShow registers the back-button callback and the click listener and sets the
 * sprite. The last OnHide removes them and, if shipUI is set, releases it to the pooled object
 * manager. Both the button and the back button invoke the config's closed callback.
 */
using UnityEngine;
using aldetor.sanitycheck;
using aldetor.game.ui;
using aldetor.balancing;
using aldetor.ui;
using aldetor.datatypes;

namespace aldetor.ui {

	public class NewShipScreen : IAnimatedScreen, ISanityCheck {

		public class Config : ScreenConfig {
			public FloorBalancing floorBalancing;
		}

		[Header("UI")]
		[SerializeField]
		[NotNull]
		private StatefulButton button = null;

		[SerializeField]
		[NotNull]
		private UnityEngine.UI.Image image = null;

		private Config config;

		private FlyingShipUI shipUI;

		public override void Init(object _data) {
			config = _data as Config;
		}

		public override void OnShow(bool _firstTime) {
			if (_firstTime) {
				aldetor.util.BackButtonStack.Instance.AddCallback(onBackButton);
				button.onClick.AddListener(onButton);

				if (config != null) {
					image.sprite = config.floorBalancing.ShipConfig.SmallImage;
					// Resizes the image to the sprite's own pixel size so ship images of different
					// sizes are not stretched.
					image.SetNativeSize();
				}
			}
		}

		public override void OnHide(bool _lastTime) {
			if (_lastTime) {
				aldetor.util.BackButtonStack.Instance.RemoveCallback(onBackButton);
				button.onClick.RemoveAllListeners();

				if (shipUI != null) {
					aldetor.objectpool.PooledObjectManager.Instance.ReleaseObject(shipUI);
					shipUI = null;
				}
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

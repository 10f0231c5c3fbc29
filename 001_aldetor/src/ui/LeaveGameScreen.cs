/*
 * Asks whether to leave the game and reports the answer as a boolean through the config's typed
 * closed callback. Leave gives true, while the stay button, the click catcher and the back button
 * give false. Listeners and the back-button callback are added on the first OnShow and removed on
 * the last OnHide. FadeIn and FadeOut call their callbacks at once, so the screen appears and
 * disappears without animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using aldetor.sanitycheck;
using aldetor.datatypes;

namespace aldetor.ui {
	public class LeaveGameScreen : IScreen, ISanityCheck {

		public class Config : TypedScreenConfig<Boolean> {
		}

		[SerializeField]
		[NotNull]
		private UnityEngine.UI.Button ClickCatcher = null;

		[SerializeField]
		[NotNull]
		private StatefulButton LeaveButton = null;

		[SerializeField]
		[NotNull]
		private StatefulButton StayButton = null;

		private Config config;

		public override void Init(object _data) {
			config = _data as Config;
		}

		public override void OnShow(bool _firstTime) {
			if (_firstTime) {
				aldetor.util.BackButtonStack.Instance.AddCallback(onBackButton);
				ClickCatcher.onClick.AddListener(onClickCatcher);

				LeaveButton.onClick.AddListener(onLeaveButton);
				StayButton.onClick.AddListener(onStayButton);
			}
		}


		public override void OnHide(bool _lastTime) {
			if (_lastTime) {
				aldetor.util.BackButtonStack.Instance.RemoveCallback(onBackButton);
				ClickCatcher.onClick.RemoveAllListeners();
				LeaveButton.onClick.RemoveAllListeners();
				StayButton.onClick.RemoveAllListeners();
			}
		}

		private void onStayButton() {
			if (config != null) {
				config.CallClosedCallback(false);
			}
		}

		private void onLeaveButton() {
			if (config != null) {
				config.ClosedCallback(true);
			}
		}

		/// <summary>
		/// A click outside the two buttons counts as choosing to stay.
		/// </summary>
		private void onClickCatcher() {
			onStayButton();
		}

		private void onBackButton() {
			onClickCatcher();
		}

		public override void FadeIn(Action _callback) {
			_callback();
		}

		public override void FadeOut(Action _callback) {
			_callback();
		}

		public bool DoSanityCheck(ISanityCheckLogger _log) {
			return SanityCheckUtil.checkAttributes(this, _log);
		}

	}
}

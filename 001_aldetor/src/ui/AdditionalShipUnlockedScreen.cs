/*
 * Shows a screen announcing the ship of one tower floor. Init stores the config. The first OnShow
 * fills the header and description from the floor id and places a pooled ship model in the
 * container, and the last OnHide returns that model to the pool. Both the on-screen button and the
 * back button end in the config's closed callback, so the caller decides what happens next.
 * Without a config the texts and the ship are skipped and closing does nothing.
 */
using UnityEngine;
using aldetor.objectpool;
using aldetor.datatypes;
using aldetor.game.ui;
using aldetor.sanitycheck;
using aldetor.balancing;
using aldetor.game;
using UnityEngine.UI;
using aldetor.util;

namespace aldetor.ui {
    public class AdditionalShipUnlockedScreen : IAnimatedScreen, ISanityCheck {
        public class Config : ScreenConfig {
			public TowerBalancing balancing;
            public int floorId;
        }

        [Header("UI")]
        [SerializeField][NotNull] private LocalizableText header;
        [SerializeField][NotNull] private LocalizableText description;
        [SerializeField][NotNull] private RectTransform shipContainer;
        [SerializeField][NotNull] private StatefulButton button;

        #region implemented abstract members of IAnimatedScreen

        private FlyingShipUI shipUI;
        public override void Init (object _data)
        {
            // The as cast leaves config null when the data is not a Config, and every later step
            // checks for that.
            config = _data as Config;
        }

        private Config config;

        public override void OnShow(bool _firstTime) {
            // Listeners and the ship are set up only on the first show, which matches their
            // removal on the last hide, so repeated shows do not register them twice.
            if (_firstTime) {
                BackButtonStack.Instance.AddCallback(onBackButton);
                button.onClick.AddListener(onButton);
                if (config!=null) {
                    header.SetText(config.floorId);
                    description.SetText(config.floorId);

                    FloorBalancing floorBalancing = config.balancing.GetFloor(config.floorId);

                    GameObject prefab = PooledObjectManager.Instance.GetObject(floorBalancing.ShipPrefab);
                    // Passing false keeps the pooled object's local layout instead of carrying
                    // over its previous world position.
                    prefab.transform.SetParent(shipContainer, false);
                    shipUI = prefab.GetComponent<FlyingShipUI>();
                    shipUI.StartStaticAnim();
                }
            }
        }

        public override void OnHide(bool _lastTime) {
            if (_lastTime) {
                BackButtonStack.Instance.RemoveCallback(onBackButton);
                button.onClick.RemoveAllListeners();
                if (shipUI!=null) {
                    PooledObjectManager.Instance.ReleaseObject(shipUI);
                    shipUI = null;
                }
            }
        }

        private void onBackButton() {
            onButton();
        }

        private void onButton() {
            if (config!=null) {
                config.CallClosedCallback();
            }
        }


        private void Update() {
            checkFading();
        }

        #endregion

        #region sanity check 

        public bool DoSanityCheck(ISanityCheckLogger _log) {
            return SanityCheckUtil.checkAttributes(this, _log);
        }

        #endregion


    }
}

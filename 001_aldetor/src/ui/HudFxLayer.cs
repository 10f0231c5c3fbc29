/*
 * Spawns floating credit texts on a shared HUD layer through a static instance. Other code calls
 * StartCreditsFX with a type, a world position and a text, and the layer picks the matching
 * prefab, takes a copy from the object pool and plays its animation. Nothing is spawned while the
 * local text setting is off.
 */
using UnityEngine;
using aldetor.datatypes;
using aldetor.objectpool;
using UnityEngine.UI;
using aldetor.settings;
using aldetor.sanitycheck;
using aldetor.ui.fx;

namespace aldetor.ui {
    public class HudFxLayer : MonoBehaviour, ISanityCheck {
		
        [SerializeField][NotNull] private FlyingTextUI creditsFXPrefab;
        [SerializeField][NotNull] private FlyingTextUI doubleCreditsFXPrefab;
        [SerializeField][NotNull] private FlyingTextUI critCreditsFXPrefab;
        [SerializeField][NotNull] private RectTransform creditsFLayer;
		
        private static HudFxLayer instance = null;
        public static HudFxLayer Instance {get {return instance;}}
        public enum CreditsFXType {Default,Double,Crit}

        private LocalSettingsManager localSettings;

        private void Awake() {
            // The first layer to wake becomes the instance and later ones leave it unchanged;
            // OnDestroy clears it only when it still points at this object.
            if (instance == null || instance.GetInstanceID() == this.GetInstanceID()) {
                instance = this;
            }
            localSettings = LocalSettingsManager.Instance;
        }
	
        private void OnDestroy() {
            if (instance != null && instance.GetInstanceID() == this.GetInstanceID()) {
                instance = null;
            }
        }

        public void StartCreditsFX(CreditsFXType _type, Vector3 _pos, string _text) {
            FlyingTextUI prefab = creditsFXPrefab;
            if (_type == CreditsFXType.Double) {
                prefab = doubleCreditsFXPrefab;
            } else if (_type == CreditsFXType.Crit) {
                prefab = critCreditsFXPrefab;
            }

            if (localSettings.TextsOn) {
                GameObject fxObj = PooledObjectManager.Instance.GetObject(prefab);
                FlyingTextUI textUI = fxObj.GetComponent<FlyingTextUI>();
                // The parent is set before the position so that _pos is applied as a world
                // position inside the layer.
                textUI.transform.SetParent(creditsFLayer, false);
                textUI.transform.position = _pos;
                textUI.PlayAnim(_text);
            }
        }

        #region sanity check

        public bool DoSanityCheck(ISanityCheckLogger _log) {
            return SanityCheckUtil.checkAttributes(this, _log);
        }

        #endregion
    }
}

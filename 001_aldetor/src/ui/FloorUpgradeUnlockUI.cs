/*
 * Shows the player's progress towards the floor's next unlock: the target level, a progress bar
 * and one indicator for the reward type. When the next unlock is a new ship, a pooled ship preview
 * is placed in ShipLayer and kept until it is replaced or until OnHide releases it.
 */
using aldetor.balancing;
using aldetor.datatypes;
using aldetor.game.ui;
using aldetor.objectpool;
using aldetor.sanitycheck;
using UnityEngine;

namespace aldetor.ui {
public class FloorUpgradeUnlockUI : MonoBehaviour, ISanityCheck {
    [SerializeField] [NotNull] private LocalizableText  LevelText;
    [SerializeField] [NotNull] private SimpleProgressBar ProgressBar;

    [SerializeField] [NotNull] private GameObject AutoUnloadUI;
    [SerializeField] [NotNull] private GameObject NewShipUI;

    [SerializeField] [NotNull] private RectTransform ShipLayer;
    [SerializeField] [NotNull] private GameObject    Bonus50UI;
    [SerializeField] [NotNull] private GameObject    Bonus100UI;

    /// <summary>
    /// Preview currently taken from the pool, or null when none is shown; only cleanupShip returns
    /// it.
    /// </summary>
    private FlyingShipUI shipUI;

    public void OnShow() {
    }

    public void OnHide() {
        cleanupShip();
    }

    public void UpdateUI(int _level, FloorBalancing _balancing) {
        var startLevel = 0;
        var endLevel = 0;
        // Returns the next unlock type together with the level range that leads up to it.
        var unlockType = _balancing.GetNextUnlock(_level, out startLevel, out endLevel);
        if (unlockType == FloorUnlockType.None) {
            LevelText.gameObject.SetActive(false);
            ProgressBar.gameObject.SetActive(false);
        } else {
            LevelText.gameObject.SetActive(true);
            LevelText.SetText(endLevel);
            ProgressBar.gameObject.SetActive(true);
            // Cast to float so the division is not integer division: start 10, end 20 and level 15
            // give 0.5 instead of 0.
            ProgressBar.SetProgress((_level - startLevel) / ((float) (endLevel - startLevel)));
        }
        // At most one indicator is active, the one matching the type; None hides all four.
        AutoUnloadUI.SetActive(unlockType == FloorUnlockType.Auto_Unload);
        NewShipUI.SetActive(unlockType == FloorUnlockType.New_Ship);
        Bonus50UI.SetActive(unlockType == FloorUnlockType.Bonus_50);
        Bonus100UI.SetActive(unlockType == FloorUnlockType.Bonus_100);

        // Other unlock types leave any preview already shown in place until OnHide.
        if (unlockType == FloorUnlockType.New_Ship) {
            setShip(_balancing.ShipPrefab);
        }
    }

    private void setShip(FlyingShipUI _prefab) {
        // Releases the previous preview first so that repeated updates for New_Ship keep only one
        // instance.
        cleanupShip();
        var go = PooledObjectManager.Instance.GetObject(_prefab);
        go.transform.SetParent(ShipLayer, false);
        shipUI = go.GetComponent<FlyingShipUI>();
        shipUI.StartStaticAnim();
    }

    private void cleanupShip() {
        if (shipUI != null) {
            PooledObjectManager.Instance.ReleaseObject(shipUI);
            shipUI = null;
        }
    }

    public bool DoSanityCheck(ISanityCheckLogger _log) {
        return SanityCheckUtil.checkAttributes(this, _log);
    }
}
}

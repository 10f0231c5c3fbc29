/*
 * Poolable component with empty pool hooks and no state or behaviour of its own.
 */
using aldetor.objectpool;
using UnityEngine.Events;

namespace aldetor.game.ui {
  public class BasementFloorUI : Poolable {

    public BasementFloorUI() {}

    public override void OnPooledInit () {
    }

    public override void OnPooledRelease () {
    }
  }
}

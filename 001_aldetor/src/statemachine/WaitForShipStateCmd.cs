/*
 * Command that waits until the ship with its stored interface id reaches a given
 * FlyingShipUI.State. On enter it listens for ship state messages on the tower event bus, when a
 * TowerContext exists. It also checks the current state of the UI objects registered under that
 * id, so a ship already in the target state finishes the command at once. The listener is removed
 * on exit. Its data is a version, the id and the state as an int.
 */
using aldetor.datatypes;
using aldetor.game;
using aldetor.game.ui;
using aldetor.sanitycheck;
using aldetor.tutorial;
using aldetor.ui;
using UnityEngine;

namespace aldetor.statemachine {
  [Name ("Wait/Wait For Ship State")]
  public class WaitForShipStateCmd : ICommand {
    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(WaitForShipStateCmd));

    private string interfaceId;
    private FlyingShipUI.State state;
    private bool eventReceived;

    public WaitForShipStateCmd () { }

    public override void Serialize (aldetor.util.DatastreamWithObjects _stream) {
      _stream.Write (1);
      _stream.Write (interfaceId);
      // The state is saved as its enum value, so reordering FlyingShipUI.State changes what saved
      // data means.
      _stream.Write((int)state);
    }

    public override void Deserialize (aldetor.util.DatastreamWithObjects _stream) {
      int version = _stream.ReadInt ();
      if (version == 1) {
        interfaceId = _stream.ReadString ();
        state = (FlyingShipUI.State)_stream.ReadInt();
      } else {
        log.Err ("Unknown data blob version: " + version);
      }
    }

    public override void OnEnter (StateMachineContext _ctx) {
      // Cleared before both checks, so only the present state or a message received from here on
      // can finish the command.
      eventReceived = false;

      if(TowerContext.Instance != null) {
        TowerContext.Instance.EventBus.AddListener<FlyingShipStateChangedMessage>(onStateChanged);
      }

      // read current state
      var uis = UIManager.Instance.GetUIObjects(interfaceId);
      for(int i = 0; i < uis.Count; ++i) {
        var flyingShipUI = uis[i] as FlyingShipUI;
        // Objects under the id that are not FlyingShipUI are skipped. A single matching ship is
        // enough.
        if(flyingShipUI != null) {
          if(flyingShipUI.ShipState == state) {
            eventReceived = true;
          }
        }
      }

    }

    private void onStateChanged(object _obj) {
      var shipChangedMessage = _obj as FlyingShipStateChangedMessage;
      if(shipChangedMessage != null) {
        // A message must match both the ship id and the target state, and transitions to any other
        // state are ignored.
        if(shipChangedMessage.shipId == interfaceId) {
          if(shipChangedMessage.state == state) {
            eventReceived = true;
          }
        }
      }
    }

    public override void Update (StateMachineContext _ctx) { }

    public override void OnExit (StateMachineContext _ctx) {
      // The same null check as in OnEnter keeps this call paired with the listener that was added
      // there.
      if(TowerContext.Instance != null) {
        TowerContext.Instance.EventBus.RemoveListener(onStateChanged);
      }
     }

    public override bool isFinished {
      get {
        return eventReceived;
      }
    }
  }
}

/*
 * Command that holds the state machine until UIManager reports a click on the button with its
 * stored interface id. OnEnter clears the flag and subscribes, and OnExit unsubscribes, so only
 * clicks made while this command is current count.
 */
using aldetor.datatypes;
using aldetor.sanitycheck;
using aldetor.tutorial;
using aldetor.ui;
using UnityEngine;

namespace aldetor.statemachine {
  [Name ("Wait/Wait For Button")]
  public class WaitForButtonCmd : ICommand {
    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(WaitForButtonCmd));

    private string interfaceId;
    private bool buttonPressed;

    public WaitForButtonCmd () { }

    public override void Serialize (aldetor.util.DatastreamWithObjects _stream) {
      _stream.Write (1);
      _stream.Write (interfaceId);
    }

    public override void Deserialize (aldetor.util.DatastreamWithObjects _stream) {
      int version = _stream.ReadInt ();
      if (version == 1) {
        interfaceId = _stream.ReadString ();
      } else {
        log.Err ("Unknown data blob version: " + version);
      }
    }

    public override void OnEnter (StateMachineContext _ctx) {
      // Resetting here means that re-entering after a jump waits for a fresh click.
      buttonPressed = false;
      UIManager.Instance.ButtonClicked += onButtonClicked;
    }

    private void onButtonClicked (string _interfaceId) {
      // Only an exact string match counts, and clicks on other ids are ignored.
      if (interfaceId == _interfaceId) {
        buttonPressed = true;
      }
    }

    public override void Update (StateMachineContext _ctx) { }

    public override void OnExit (StateMachineContext _ctx) {
      UIManager.Instance.ButtonClicked -= onButtonClicked;
    }

    public override bool isFinished {
      get {
        return buttonPressed;
      }
    }
  }
}

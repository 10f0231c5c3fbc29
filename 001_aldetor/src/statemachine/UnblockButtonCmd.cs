/*
 * Command that, on its Update, lifts the tutorial's button block in TutorialUIManager and turns
 * back-button handling on screen on again, then finishes at once. It stores nothing but a version
 * number.
 */
using aldetor.balancing;
using aldetor.datatypes;
using aldetor.tutorial;
using aldetor.ui;
using aldetor.util;
namespace aldetor.statemachine {
  [Name ("UI/Unblock Button")]
  public class UnblockButtonCmd : ICommand {
    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger (typeof (UnblockButtonCmd));

    public UnblockButtonCmd () { }

    public override void Serialize (aldetor.util.DatastreamWithObjects _stream) {
      _stream.Write (1);
    }

    public override void Deserialize (aldetor.util.DatastreamWithObjects _stream) {
      int version = _stream.ReadInt ();
      if (version == 1) {
      } else {
        // Any version other than 1 is logged, and nothing else is read from the stream.
        log.Err ("Unknown data blob version: " + version);
      }
    }

    public override void OnEnter (StateMachineContext _ctx) { }

    public override void Update (StateMachineContext _ctx) {
      TutorialUIManager.Instance.UnblockButtons ();
      BackButtonStack.Instance.SetIgnoreBackButtonOnScreen (false);   // remove button block
    }

    public override void OnExit (StateMachineContext _ctx) { }

    public override bool isFinished {
      get {
        return true;
      }
    }
  }
}

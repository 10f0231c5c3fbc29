/*
 * Command that removes the tutorial highlight from the UI element with its stored interface id,
 * then finishes at once. Its data is a version followed by that id.
 */
using aldetor.balancing;
using aldetor.datatypes;
using aldetor.tutorial;

namespace aldetor.statemachine {
  [Name ("UI/Unhighlight UI")]
  public class UnhighlightUICmd : ICommand {
    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger (typeof (UnhighlightUICmd));

    /// <summary>
    /// Filled only by Deserialize, and written back unchanged by Serialize.
    /// </summary>
    private string interfaceId;

    public UnhighlightUICmd () { }

    public override void Serialize (aldetor.util.DatastreamWithObjects _stream) {
      _stream.Write (1);
      _stream.Write (interfaceId);
    }

    public override void Deserialize (aldetor.util.DatastreamWithObjects _stream) {
      int version = _stream.ReadInt ();
      if (version == 1) {
        interfaceId = _stream.ReadString ();
      } else {
        // On an unknown version the id keeps its earlier value.
        log.Err ("Unknown data blob version: " + version);
      }
    }

    public override void OnEnter (StateMachineContext _ctx) { }

    public override void Update (StateMachineContext _ctx) {
      TutorialUIManager.Instance.UnhighlightUI (interfaceId);
    }

    public override void OnExit (StateMachineContext _ctx) { }

    public override bool isFinished {
      get {
        return true;
      }
    }
  }
}

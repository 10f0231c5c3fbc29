/*
 * Command that holds the state machine until its condition list evaluates true. Update checks the
 * list once per call. After the list has been true once, the command stays finished even if the
 * list turns false later, until the next OnEnter resets it. Its data is a version, an internal id
 * and the serialized conditions.
 */
using System;
using aldetor.balancing;
using aldetor.conditions;
using aldetor.datatypes;
using aldetor.tutorial;
using aldetor.ui;
namespace aldetor.statemachine {
  [Name ("Wait/Wait For Condition")]
  public class WaitForConditionCmd : ICommand {
    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger (typeof (WaitForConditionCmd));

    private string internalId;
    private ConditionList conditions = new ConditionList ();

    private bool conditionReached;

    public WaitForConditionCmd () { }

    public override void Serialize (aldetor.util.DatastreamWithObjects _stream) {
      // The first save creates a GUID, so every saved command has a non-empty id. Later saves keep
      // that id.
      if (string.IsNullOrEmpty (internalId)) {
        internalId = Guid.NewGuid ().ToString ();
      }
      _stream.Write (1);
      _stream.Write (internalId);
      conditions.Serialize (_stream);
    }

    public override void Deserialize (aldetor.util.DatastreamWithObjects _stream) {
      int version = _stream.ReadInt ();
      if (version == 1) {
        internalId = _stream.ReadString ();
        // Clearing before reading keeps conditions from an earlier load from mixing with the new
        // ones.
        conditions.Clear ();
        conditions.Deserialize (_stream);
      } else {
        log.Err ("Unknown data blob version: " + version);
      }
    }

    public override void OnEnter (StateMachineContext _ctx) {
      conditionReached = false;
    }

    public override void Update (StateMachineContext _ctx) {
      // StateMachine calls Update before it checks isFinished, so a condition already true on
      // entry finishes the command in the same call.
      if (conditions.Evaluate ()) {
        conditionReached = true;
      }
    }

    public override void OnExit (StateMachineContext _ctx) { }

    public override bool isFinished {
      get {
        return conditionReached;
      }
    }
  }
}

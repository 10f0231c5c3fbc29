/*
 * State machine command that sends one named event through FBManager. The event is sent in Update,
 * while OnEnter and OnExit do nothing, and isFinished is always true. It serializes as version 1,
 * followed by an internal id and the event name.
 */
using System;
using aldetor.datatypes;
using aldetor.tracking;

namespace aldetor.statemachine {
  [Name ("Tracking/Track Event")]
  public class TrackEventCmd : ICommand {
    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger (typeof (TrackEventCmd));

    private string internalId;
    private string eventName = string.Empty;

    public TrackEventCmd () { }

    public override void Serialize (aldetor.util.DatastreamWithObjects _stream) {
      if (string.IsNullOrEmpty (internalId)) {
        // The id is created on the first save and then reused, so it stays stable across later
        // saves.
        internalId = Guid.NewGuid ().ToString ();
      }
      _stream.Write (1);
      _stream.Write (internalId);
      _stream.Write (eventName);
    }

    public override void Deserialize (aldetor.util.DatastreamWithObjects _stream) {
      int version = _stream.ReadInt ();
      if (version == 1) {
        internalId = _stream.ReadString ();
        eventName = _stream.ReadString ();
      } else {
        // With an unknown version only an error is logged, and the current id and event name are
        // kept.
        log.Err ("Unknown data blob version: " + version);
      }
    }

    public override void OnEnter (StateMachineContext _ctx) { }

    public override void Update (StateMachineContext _ctx) {
      FBManager.Instance.TrackEvent (eventName);
    }

    public override void OnExit (StateMachineContext _ctx) { }

    public override bool isFinished {
      get {
        return true;
      }
    }
  }
}

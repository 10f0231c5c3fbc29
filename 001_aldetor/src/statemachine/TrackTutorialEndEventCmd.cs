/*
 * Command that reports tutorial completion through FBManager on its Update and finishes at once.
 * Its stored data is only a version number.
 */
using aldetor.datatypes;
using aldetor.tracking;
using aldetor.transactions;

namespace aldetor.statemachine {
  [Name ("Tracking/Track Tutorial End Event")]
  public class TrackTutorialEndEventCmd : ICommand {
    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger (typeof (TrackTutorialEndEventCmd));

    public TrackTutorialEndEventCmd () { }

    public override void Serialize (aldetor.util.DatastreamWithObjects _stream) {
      _stream.Write (1);
    }

    public override void Deserialize (aldetor.util.DatastreamWithObjects _stream) {
      int version = _stream.ReadInt ();
      if (version == 1) {
      } else {
        // Any version other than 1 is logged. No further data is read, because version 1 carries
        // none.
        log.Err ("Unknown data blob version: " + version);
      }
    }

    public override void OnEnter (StateMachineContext _ctx) { }

    public override void Update (StateMachineContext _ctx) {
      // Because isFinished is always true, this runs once each time the machine enters the
      // command.
      FBManager.Instance.TrackTutorialCompletion ();

    }

    public override void OnExit (StateMachineContext _ctx) { }

    public override bool isFinished {
      get {
        return true;
      }
    }
  }
}

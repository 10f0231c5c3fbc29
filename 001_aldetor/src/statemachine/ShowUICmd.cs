/*
 * Tutorial state-machine command that shows each UI element in its list of interface ids through
 * TutorialUIManager. It reports finished from the start, so the machine runs its Update once and
 * then moves on in the same call. Its data is a version, a count, then each id.
 */
using System;
using System.Collections.Generic;
using aldetor.balancing;
using aldetor.datatypes;
using aldetor.tutorial;
namespace aldetor.statemachine {
  [Name ("UI/Show UI")]
  public class ShowUICmd : ICommand {
    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger (typeof (ShowUICmd));

    private List<string> interfaceIds = new List<string> ();

    public ShowUICmd () { }

    public override void Serialize (aldetor.util.DatastreamWithObjects _stream) {
      _stream.Write (1);
      _stream.Write (interfaceIds.Count);
      for (int i = 0; i < interfaceIds.Count; i++) {
        _stream.Write (interfaceIds[i]);
      }
    }

    public override void Deserialize (aldetor.util.DatastreamWithObjects _stream) {
      int version = _stream.ReadInt ();
      if (version == 1) {
        // Clearing first means that deserializing into the same object twice does not duplicate
        // ids.
        interfaceIds.Clear ();
        int count = _stream.ReadInt ();
        for (int i = 0; i < count; ++i) {
          interfaceIds.Add (_stream.ReadString ());
        }
      } else {
        // On an unknown version only the version int is read, and the list keeps its earlier
        // contents.
        log.Err ("Unknown data blob version: " + version);
      }
    }
    public override void OnEnter (StateMachineContext _ctx) { }

    public override void Update (StateMachineContext _ctx) {
      foreach (var interfaceId in interfaceIds) {
        TutorialUIManager.Instance.ShowUI (interfaceId);
      }
    }

    public override void OnExit (StateMachineContext _ctx) { }

    public override bool isFinished {
      get {
        return true;
      }
    }
  }
}

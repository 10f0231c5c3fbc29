/*
 * Command that waits for a single screen to be pushed or popped, as reported by
 * ScreenControllerEvents. It subscribes to both events on enter and unsubscribes on exit. An event
 * counts only when it is of the selected type and carries the stored screen's id. Its data is a
 * version, the type as an int, and the screen as a Unity object reference.
 */
using System;
using aldetor.balancing;
using aldetor.datatypes;
using aldetor.tutorial;
using aldetor.ui;
namespace aldetor.statemachine {
  [Name ("Wait/Wait For Screen Event")]
  public class WaitForScreenEventCmd : ICommand {
    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger (typeof (WaitForScreenEventCmd));

    public enum Type {
      Push,
      Pop
    }

    /// <summary>
    /// Push is the default when no data has been loaded.
    /// </summary>
    private Type type = Type.Push;
    private IScreen screen;

    private bool eventReceived;

    public WaitForScreenEventCmd () { }

    public override void Serialize (aldetor.util.DatastreamWithObjects _stream) {
      _stream.Write (1);

      // The enum is stored by its value, with Push as 0 and Pop as 1, so reordering the enum
      // changes what saved data means.
      _stream.Write ((int)type);
      _stream.Write ((UnityEngine.Object)screen);

    }

    public override void Deserialize (aldetor.util.DatastreamWithObjects _stream) {
      int version = _stream.ReadInt ();
      if (version == 1) {
        type = (Type)_stream.ReadInt ();
        // The object read back is cast to IScreen, so the stored reference must implement it.
        screen = (IScreen)_stream.ReadObject ();
      } else {
        log.Err ("Unknown data blob version: " + version);
      }
    }

    public override void OnEnter (StateMachineContext _ctx) {
      eventReceived = false;
      ScreenControllerEvents.Instance.SceenPushed += onScreenPushed;
      ScreenControllerEvents.Instance.ScreenPopped += onScreenPopped;
    }

    public override void Update (StateMachineContext _ctx) { }

    public override void OnExit (StateMachineContext _ctx) {
      ScreenControllerEvents.Instance.SceenPushed -= onScreenPushed;
      ScreenControllerEvents.Instance.ScreenPopped -= onScreenPopped;
    }

    private void onScreenPopped (string _id) {
      // When waiting for a pop of a screen with id shop, a push of shop is ignored and only a pop
      // of shop sets the flag.
      if (type == Type.Pop) {
        if (screen.GetScreenId () == _id) {
          eventReceived = true;
        }
      }
    }

    private void onScreenPushed (string _id) {
      if (type == Type.Push) {
        if (screen.GetScreenId () == _id) {
          eventReceived = true;
        }
      }
    }

    public override bool isFinished {
      get {
        return eventReceived;
      }
    }
  }
}

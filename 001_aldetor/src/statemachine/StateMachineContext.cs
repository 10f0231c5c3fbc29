/*
 * Context shared by all commands of one state machine. RegisterLabel binds a name to the index of
 * the command running at that moment. Jump stores that index as a pending jump, which StateMachine
 * follows in place of the next index when the current command finishes.
 */
using System.Collections.Generic;
namespace aldetor.statemachine {
  public class StateMachineContext {
    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger (typeof (StateMachineContext));

    private StateMachine stateMachine;
    private Dictionary<string, int> jumpIndices = new Dictionary<string, int> ();

    /// <summary>
    /// -1 means that no jump is pending.
    /// </summary>
    private int nextJumpIdx = -1;

    public StateMachineContext (StateMachine _stateMachine) {
      stateMachine = _stateMachine;
    }
    public bool HasNextJumpIndex {
      get {
        return nextJumpIdx >= 0;
      }
    }
    public int NextJumpIdx {
      get {
        return nextJumpIdx;
      }
    }
    public void ClearNextJumpIndex () {
      nextJumpIdx = -1;
    }

    public void RegisterLabel (string _name) {
      int idx = stateMachine.CommandIndex;

      // Registering an existing name again moves the label to the current index.
      if (!jumpIndices.ContainsKey (_name)) {
        jumpIndices.Add (_name, idx);
      } else {
        jumpIndices[_name] = idx;
      }
    }

    public void Jump (string _name) {
      if (!jumpIndices.ContainsKey (_name)) {
        // An unknown label only logs an error and leaves any pending jump as it was.
        log.Err ("Unknown jump label: " + _name);
        return;
      }
      nextJumpIdx = jumpIndices[_name];

    }

  }
}

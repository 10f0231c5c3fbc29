/*
 * Runs a list of commands in order, one at a time. The constructor enters the first command. Each
 * Update runs the current command and, if it reports finished, exits it and enters either the next
 * command or the index a command requested through the shared context. It then handles the new
 * command in the same call. A run of commands that finish at once therefore all execute within one
 * Update, stopping at the first unfinished command or at the end of the list.
 */
using System;
using System.Collections.Generic;
using aldetor.datatypes;
namespace aldetor.statemachine {
  public class StateMachine {
    private List<ICommand> commands;

    private ICommand currentCommand = null;

    private StateMachineContext ctx;

    /// <summary>
    /// The index is -1 before the constructor's first fetch and equals the command count once the
    /// list is done.
    /// </summary>
    private int idx = -1;
    public int CommandIndex {
      get {
        return idx;
      }
    }
    private Dictionary<string, int> jumpLabels = new Dictionary<string, int> ();

    public StateMachine (List<ICommand> _cmdList) {
      commands = _cmdList;

      ctx = new StateMachineContext (this);

      fetchNextCommand ();
    }
    public bool IsFinished {
      get {
        return idx >= commands.Count;
      }
    }

    /// <summary>
    /// The current command is exited even when the jump targets its own index, so that command gets
    /// a fresh OnEnter.
    /// </summary>
    private void fetchNextCommandWithIdx (int _idx) {
      if (currentCommand != null) {
        currentCommand.OnExit (ctx);
      }
      idx = _idx;
      if (idx < commands.Count) {
        currentCommand = commands[idx];
        currentCommand.OnEnter (ctx);
      } else {
        currentCommand = null;
      }
    }

    private void fetchNextCommand () {
      if (currentCommand != null) {
        currentCommand.OnExit (ctx);
      }
      ++idx;
      if (idx < commands.Count) {
        currentCommand = commands[idx];
        currentCommand.OnEnter (ctx);
      } else {
        currentCommand = null;
      }
    }
    private void processCurrentCommand () {
      if (currentCommand != null) {
        currentCommand.Update (ctx);

        if (currentCommand.isFinished) {

          // A pending jump is cleared before it is followed, so it applies only once.
          if (ctx.HasNextJumpIndex) {
            int nextJumpIdx = ctx.NextJumpIdx;
            ctx.ClearNextJumpIndex ();
            fetchNextCommandWithIdx (nextJumpIdx);
          } else {
            fetchNextCommand ();
          }

          // For example, with [ShowUI, WaitForButton], one Update shows the UI, enters the wait,
          // runs its Update and stops because no button was pressed.
          processCurrentCommand ();
        }
      }
    }

    public void Update () {
      processCurrentCommand ();
    }

  }

}

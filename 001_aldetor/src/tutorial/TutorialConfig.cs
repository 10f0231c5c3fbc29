/*
 * Asset describing one tutorial: an id, a condition list that decides when it may start, and the
 * commands its state machine runs. TutorialContext calls Evaluate to choose a tutorial, then reads
 * Commands to build the state machine.
 */
using UnityEngine;
using System.Collections.Generic;
using aldetor.conditions;
using aldetor.statemachine;
using aldetor.sanitycheck;

namespace aldetor.tutorial {
[CreateAssetMenu (menuName = "AldeTor/Tutorial/Config")]
public class TutorialConfig : ScriptableObject, ISanityCheck {
	[SerializeField]
	[datatypes.UUID]
	private string id = null;
	[SerializeField]
	private ConditionList conditions = new ConditionList ();
	[SerializeField]
	private CommandList commands = new CommandList ();

	public string Id { get { return id; } }
	public List <ICommand> Commands { get { return commands.GetCommandList (); } }

	public bool Evaluate ()
	{
		return conditions.Evaluate ();
	}

	public bool DoSanityCheck (ISanityCheckLogger _log)
	{
		// Only the command list is checked; the conditions are not part of this sanity check.
		bool ok = true;
		ok &= commands.SanityCheck (this, _log);
		return ok;
	}
}

[System.Serializable]
public class TutorialConfigList : datatypes.GenericList <TutorialConfig> {}
}

/*
 * Runs at most one tutorial at a time. While none is active, it starts the first configured
 * tutorial whose conditions hold, steps that state machine every frame, and looks for the next
 * tutorial as soon as it finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using aldetor.statemachine;

namespace aldetor.tutorial {
public class TutorialContext : MonoBehaviour {
	[SerializeField]
	private TutorialConfigList tutorials = new TutorialConfigList();
	private StateMachine currentStateMachine = null;

	private void Start ()
	{
		checkAndActivateTutorial ();	
	}

	private void checkAndActivateTutorial ()
	{
		if (currentStateMachine != null)
		{
			return;
		}
		// List order is priority: the first config whose Evaluate returns true wins and the loop
		// stops.
		for (int i = 0; i < tutorials.Count; i++)
		{
			if (tutorials[i].Evaluate ())
			{
				List <ICommand> commands = tutorials[i].Commands;
				Debug.Log ("Activating tutorial: " + tutorials[i].name);
				currentStateMachine = new StateMachine (commands);
				break;
			}
		}
	}

	private void Update ()
	{
		if (currentStateMachine != null)
		{
			currentStateMachine.Update ();
			if (currentStateMachine.IsFinished)
			{
				// Clearing here lets the check below start the next tutorial in this same frame.
				currentStateMachine = null;
			}
		}
		if (currentStateMachine == null)
		{
			checkAndActivateTutorial ();
		}
	}
}
}

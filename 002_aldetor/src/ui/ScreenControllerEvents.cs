/*
 * A lazily created singleton relays screen push and pop notifications, each carrying the screen's
 * id, to subscribers of SceenPushed and ScreenPopped; with no subscribers a notification does
 * nothing.
 */
using UnityEngine.Events;
using System;

namespace aldetor.ui
{
/** Screen change events:
 * Notifies listeners when a screen is pushed or popped.
 */
public class ScreenControllerEvents {
	static ScreenControllerEvents instance;
	public static ScreenControllerEvents Instance {
		get {
			if (instance == null) {
				instance = new ScreenControllerEvents();
			}
			return instance;
		}
	}

	public event Action<string> ScreenPopped;	
	public event Action<string> SceenPushed;

	public void NotifyPush(string _id) {
		if (SceenPushed != null) {
			SceenPushed(_id);
		}
	}

	public void NotifyPop(string _id) {
		if (ScreenPopped != null) {
			ScreenPopped(_id);
		}
	}
}
}

/*
 * Lets code find a canvas by its role. Each CanvasReference registers under its Type in a static
 * lookup in Awake, caches its RectTransform, and removes its entry in OnDestroy. ScreenAllignedUI
 * reads the main canvas through GetReference.
 */
using UnityEngine;
using System.Collections.Generic;
using aldetor.logging;

namespace aldetor.ui {
public class CanvasReference : MonoBehaviour {
	public enum Type {
		MainCanvas,
		DebugCanvas,
	}

	private static logging.Logger log = LogManager.Instance.GetLogger (typeof (CanvasReference), false);
	[SerializeField]
	private Type type = Type.MainCanvas;
	/// <summary>
	/// Static, so entries outlive scene changes until their owner is destroyed; one entry per Type.
	/// </summary>
	private static Dictionary <Type, CanvasReference> canvasLookup = new Dictionary<Type, CanvasReference> ();
	private RectTransform rectTransform = null;

	public RectTransform RectTransform { get { return rectTransform; } }

	public static CanvasReference GetReference (Type _type)
	{
		// Returns null when nothing is registered for the type.
		if (canvasLookup.ContainsKey (_type))
		{
			return canvasLookup[_type];
		}
		return null;
	}

	private void Awake ()
	{
		// Registration is only attempted when the type is free or already held by this object; a
		// second instance of the same type only logs an error.
		if (canvasLookup.ContainsKey (type) == false || canvasLookup[type].GetInstanceID () == GetInstanceID())
		{
			if (canvasLookup.ContainsKey (type))
			{
				canvasLookup.Add (type, this);
			}
			else
			{
				canvasLookup[type] = this;
			}
		}
		else
		{
			log.Err ("Multiple Instances of Reference Type: " + type);
		}

		rectTransform = GetComponent <RectTransform> ();
		if (rectTransform == null)
		{
			log.Err ("Object has no RectTransform assigned!");
		}
	}

	private void OnDestroy ()
	{
		// Only the registered instance removes the entry, so destroying a rejected duplicate
		// leaves the original in place.
		if (canvasLookup.ContainsKey (type) && canvasLookup[type].GetInstanceID () == GetInstanceID())
		{
			canvasLookup.Remove (type);
		}
	}
}
}

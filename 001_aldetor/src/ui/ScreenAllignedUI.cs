/*
 * Shifts a UI panel horizontally so its right or left edge lines up with the main canvas edge.
 * Allign only marks the panel, and the shift happens on the second Update after the call.
 */
using UnityEngine;

namespace aldetor.ui {

public class ScreenAllignedUI : MonoBehaviour {
	public enum Type {
		Right,
		Left,
	}

	private static logging.Logger log = logging.LogManager.Instance.GetLogger (typeof (ScreenAllignedUI), false);
	[SerializeField]
	private Type type = Type.Right;
	private RectTransform rectTransform = null;
	private int dirtyCounter = 0;

	private void Awake ()
	{
		rectTransform = GetComponent <RectTransform> ();
		if (rectTransform == null)
		{
			log.Err ("Object has no RectTransform assigned!");
		}
	}

	public void Allign ()
	{
		// The first Update lowers this to 1 and the second performs the alignment; calling again
		// before then restarts the wait.
		dirtyCounter = 2;
	}

	private void Update ()
	{
		if (dirtyCounter > 0)
		{
			--dirtyCounter;
			if (dirtyCounter == 0)
			{
				Vector3[] corners = new Vector3[4];
				rectTransform.GetWorldCorners (corners);
				Vector3[] canvasCorners = new Vector3[4];
				// Requires a registered MainCanvas CanvasReference.
				CanvasReference canvas = CanvasReference.GetReference (CanvasReference.Type.MainCanvas);
				canvas.RectTransform.GetWorldCorners (canvasCorners);
				if (type == Type.Right)
				{
					// GetWorldCorners fills corners with index 0 bottom-left and 2 top-right.
					// Example: canvas right edge at x 10 and panel right edge at x 8 moves the
					// panel by +2; y is unchanged.
					float diff = canvasCorners[2].x - corners[2].x;
					rectTransform.position += Vector3.right * diff;
				}
				if (type == Type.Left)
				{
					float diff = canvasCorners[0].x - corners[0].x;
					rectTransform.position += Vector3.right * diff;
				}
			}
		}
	}
}
}

/*
 * Scrolls a ScrollRect vertically while an arrow key is held, at speed normalized units per
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

namespace aldetor.ui {
public class ArrowScroll : MonoBehaviour {
	public ScrollRect scrollRect = null;
	public float speed = 0f;

	private void Start ()
	{
	}

	private void Update ()
	{
		if (scrollRect != null)
		{
			if (Input.GetKey (KeyCode.DownArrow))
			{
				// Down lowers the normalized position (0 is the bottom) and Up raises it; Down wins
				// when both are held.
				scrollRect.verticalNormalizedPosition -= speed * Time.deltaTime;
			}
			else if (Input.GetKey (KeyCode.UpArrow))
			{
				scrollRect.verticalNormalizedPosition += speed * Time.deltaTime;
			}
		}
	}
}
}

/*
 * Moves this object vertically each frame to follow a UI element: local y becomes the referenced
 * RectTransform's anchored y times factor, and x and z stay as they are. ParallaxReference decides
 * which RectTransform is followed.
 */
using UnityEngine;
using UnityEngine.UI;
using aldetor.sanitycheck;

namespace aldetor.ui.fx {
public class Parallax : MonoBehaviour, ISanityCheck {
	[SerializeField]
	private ParallaxReference reference = null;
	[SerializeField]
	private float factor = 0f;
	private Transform localTransofrm = null;
	private RectTransform cachedReferenceTransform = null;

	public bool DoSanityCheck (ISanityCheckLogger _log)
	{
		bool ok = true;
		ok &= reference.DoSanityCheck (this, _log);
		return ok;
	}

	private void Awake ()
	{
		localTransofrm = transform;
	}

	private void Update ()
	{
		// The lookup repeats every frame until it returns a transform, since a StationContext
		// reference can be absent at first; once cached it is not looked up again.
		if (cachedReferenceTransform == null)
		{
			cachedReferenceTransform = reference.Reference;
		}

		if (cachedReferenceTransform != null)
		{
			Vector3 pos = localTransofrm.localPosition;
			// Example: reference anchored y 200 with factor 0.5 gives local y 100.
			localTransofrm.localPosition = new Vector3 (pos.x, cachedReferenceTransform.anchoredPosition.y * factor, pos.z);
		}
	}
}
}

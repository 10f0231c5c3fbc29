/*
 * Serializable setting naming what a Parallax follows: either a RectTransform assigned in the
 * inspector, or the tower context's parallax reference found at runtime.
 */
using UnityEngine;
using UnityEngine.UI;
using aldetor.game;
using aldetor.sanitycheck;

namespace aldetor.ui {
[System.Serializable]
public class ParallaxReference {
	public enum ReferenceType {
		Transform,
		StationContext,
	}

	[SerializeField]
	private ReferenceType type = ReferenceType.Transform;
	[SerializeField]
	private RectTransform reference = null;

	public RectTransform Reference
	{
		get
		{
			if (type == ReferenceType.Transform)
			{
				return reference;
			}
			else if (type == ReferenceType.StationContext && TowerContext.Instance != null)
			{
				// Returns null while TowerContext.Instance does not exist, so callers have to ask
				// again later.
				return TowerContext.Instance.ParallaxReference;
			}
			return null;
		}
	}

	public bool DoSanityCheck (Object _obj, ISanityCheckLogger _log)
	{
		bool ok = true;
		// Only the Transform type needs an assigned reference; StationContext is resolved at
		// runtime.
		if (type == ReferenceType.Transform && reference == null)
		{
			ok = false;
			_log.Log("ParralaxReference of Type Transform is null!", _obj);
		}
		return ok;
	}
}
}

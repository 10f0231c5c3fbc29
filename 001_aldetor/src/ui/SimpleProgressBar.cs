/*
 * Progress bar with one mask, taking progress as a fraction of width. The value is either applied
 * at once or eased over easingTime by a ValueEasing that Update advances.
 */
using UnityEngine;
using aldetor.sanitycheck;
using aldetor.util;

namespace aldetor.ui {
public class SimpleProgressBar : MonoBehaviour, ISanityCheck {
	[Header("UI")]
	[SerializeField]
	[datatypes.NotNull]
	private RectTransform maskTransform = null;
	[SerializeField]
	private float width = 0f;
	[Header("Easing")]
	[SerializeField]
	private float easingTime = 0f;
	[SerializeField]
	private SplineEasing easingType;
	private float progress = 0;
	private ValueEasing progressEasing = null;

	public void SetProgress (float _progress, bool _animated = false)
	{
		if (!_animated)
		{
			progressEasing = null;
			// No clamping: 0.25 with width 400 gives 100.
			maskTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, _progress * width);
			progress = _progress;
		}
		else
		{
			// An easing already running is retargeted from the value currently drawn, so the bar
			// does not jump back to the last settled value.
			float startValue = progress;
			if (progressEasing != null)
			{
				startValue = progressEasing.Current;
			}
			progressEasing = new ValueEasing (startValue, _progress, easingTime, easingType);
		}
	}

	private void Update ()
	{
		if (progressEasing != null)
		{
			progressEasing.Increase (Time.deltaTime);
			maskTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, progressEasing.Current * width);
			if (progressEasing.EndReached)
			{
				// progress keeps the last settled value; while an easing runs it still holds the
				// previous one.
				progress = progressEasing.Current;
				progressEasing = null;
			}
		}
	}

	public bool DoSanityCheck (ISanityCheckLogger _log)
	{
		return SanityCheckUtil.checkAttributes (this, _log);
	}
}
}

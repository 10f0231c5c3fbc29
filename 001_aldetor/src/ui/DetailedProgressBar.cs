/*
 * Progress bar with two masks. SetBounds sets the value range and an increment. SetProgress sizes
 * one mask to the current value and a second to the value plus the increment, each as a fraction
 * of width.
 */
using UnityEngine;
using aldetor.sanitycheck;

namespace aldetor.ui {
public class DetailedProgressBar : MonoBehaviour, ISanityCheck {
	[Header("UI")]
	[SerializeField]
	[datatypes.NotNull]
	private RectTransform maskTransform = null;
	[SerializeField]
	[datatypes.NotNull]
	private RectTransform incMaskTransform = null;
	[SerializeField]
	private float width = 0f;
	private float min = 0;
	private float max = 0;
	private float increment = 0;
	private float progress = 0;
	private util.ValueEasing progressEasing = null;

	/// <summary>
	/// Needs to be called before SetProgress, since the range divides the value.
	/// </summary>
	public void SetBounds (float _min, float _max, float _increment)
	{
		min = _min;
		max = _max;
		increment = _increment;
	}

	public void SetProgress (float _value)
	{
		progressEasing = null;
		// Example: bounds 10 to 30, increment 5, value 20 gives 0.5 and 0.75; with width 200 the
		// masks become 100 and 150. Clamping keeps both sizes between 0 and width.
		float perc = Mathf.Clamp01 ((_value - min) / (max - min));
		float incPerc = Mathf.Clamp01 ((_value + increment - min) / (max - min));
		maskTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, perc * width);
		incMaskTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, incPerc * width);
	}

	public bool DoSanityCheck (ISanityCheckLogger _log)
	{
		return SanityCheckUtil.checkAttributes (this, _log);
	}
}
}

/*
 * Pooled effect with a text label. It plays its animation from the start when taken from the pool,
 * can be restarted with new text, and returns itself to the pool once playback stops.
 */
using UnityEngine;
using UnityEngine.UI;
using aldetor.objectpool;

namespace aldetor.ui.fx {
public class OneTimePoolableTextAnim : Poolable {
	[SerializeField]
	[datatypes.NotNull]
	private Animation anim;
	[SerializeField]
	[datatypes.NotNull]
	private Text text;

	public override void OnPooledInit ()
	{
		anim.Rewind ();
		anim.Play ();
	}

	public override void OnPooledRelease ()
	{
		anim.Stop ();
	}

	public void StartAnimation (string _text)
	{
		// The label changes before Play, so the text shows for the whole run; the animation is
		// usually already playing from OnPooledInit.
		text.text = _text;
		anim.Play ();
	}

	private void Update ()
	{
		if (!anim.isPlaying)
		{
			PooledObjectManager.Instance.ReleaseObject(this);
		}
	}
}
}

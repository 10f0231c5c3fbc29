/*
 * Pooled floating-text effect. PlayAnim writes one text to every label and plays the animation,
 * and the first frame after playback stops, the object returns itself to the pool.
 */
using UnityEngine;
using aldetor.objectpool;
using aldetor.sanitycheck;
using aldetor.config;
using aldetor.datatypes;

namespace aldetor.ui.fx {
public class FlyingTextUI : Poolable, ISanityCheck {
	[SerializeField]
	[NotNull]
	private Animation animationComp = null;
	private bool active = false;
	[SerializeField]
	private LocalizableTextList labels = new LocalizableTextList ();

	public override void OnPooledInit ()
	{
		// Reset on reuse so an instance taken from the pool is not released before PlayAnim is
		// called.
		active = false;
		animationComp.Rewind ();
	}

	public override void OnPooledRelease ()
	{
	}

	public void PlayAnim (string _text)
	{
		active = true;
		for (int i = 0; i < labels.Count; i++)
		{
			labels [i].SetText (_text);
		}
		animationComp.Play ();
	}

	private void Update ()
	{
		// Release only happens once PlayAnim has set active, so an idle pooled instance that isn't
		// playing stays out.
		if (active && animationComp.isPlaying == false)
		{
			PooledObjectManager.Instance.ReleaseObject (this);
		}
	}

	public bool DoSanityCheck (ISanityCheckLogger _log)
	{
		return SanityCheckUtil.checkAttributes (this, _log);
	}
}
}

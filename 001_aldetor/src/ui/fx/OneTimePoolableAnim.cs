/*
 * Pooled effect that plays its animation from the start when taken from the pool and returns
 * itself to the pool once playback stops.
 */
using UnityEngine;
using aldetor.objectpool;

namespace aldetor.ui.fx {
public class OneTimePoolableAnim : Poolable {
	[SerializeField]
	[datatypes.NotNull]
	private Animation anim;

	public override void OnPooledInit ()
	{
		anim.Rewind ();
		anim.Play ();
	}

	public override void OnPooledRelease ()
	{
		anim.Stop ();
	}

	public void StartAnimation ()
	{
		anim.Play ();
	}

	private void Update ()
	{
		// Checked every frame while enabled; any frame without playback releases the object.
		if (!anim.isPlaying)
		{
			PooledObjectManager.Instance.ReleaseObject(this);
		}
	}
}
}

/*
 * Button that registers with UIManager under an id. A click reaches UIManager and then Clicked
 * subscribers, but only if the optional check delegate approves. A click can also be triggered
 * from code. Hiding culls the renderer instead of deactivating the object, and on request a pooled
 * highlight object is attached as a child.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using aldetor.objectpool;
using aldetor.sanitycheck;
using aldetor.tutorial;

namespace aldetor.ui {

public class SimpleButton : Button, ISanityCheck, IButton, IHighlightableUI {
	[Header("UI")]
	[SerializeField]
	[datatypes.NotNull]
	private CanvasRenderer canvasRenderer = null;
	[Header("ID")]
	[SerializeField]
	private string idPrefix = string.Empty;
	[Header("Prefabs")]
	[SerializeField]
	private EmptyPoolable highlightPrefab = null;

	/// <summary>
	/// Prefix plus the id from SetButtonId; set to the bare prefix in Awake.
	/// </summary>
	private string interfaceId = string.Empty;
	private ButtonCheckDelegate checkDelegate = null;
	private EmptyPoolable highlightObj = null;

	public event Action <SimpleButton> Clicked;
	public string InterfaceId { get { return interfaceId; }}

	public void SetCheckDelegate (ButtonCheckDelegate _delegate)
	{
		checkDelegate = _delegate;
	}

	public void EnableHighlight ()
	{
		// At most one highlight instance at a time; nothing happens without a prefab.
		if (highlightObj == null && highlightPrefab != null)
		{
			GameObject obj = PooledObjectManager.Instance.GetObject (highlightPrefab);
			// worldPositionStays false keeps the prefab's local layout under the button.
			obj.transform.SetParent (transform, false);
			highlightObj = obj.GetComponent <EmptyPoolable> ();
		}
	}

	public void DisableHighlight ()
	{
		if (highlightObj != null)
		{
			PooledObjectManager.Instance.ReleaseObject (highlightObj);
			highlightObj = null;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		interfaceId = idPrefix;
		// Any transition set in the inspector is overridden, so the button shows no built-in state
		// visuals.
		transition = Transition.None;
		UIManager.Instance.RegisterUI (this);
		// This listener is removed in OnDestroy together with all others.
		onClick.AddListener (onclick);
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		onClick.RemoveAllListeners ();
		UIManager.Instance.UnregisterUI (this);
	}

	public void InjectClick ()
	{
		// Calls the handler directly rather than through onClick, so the check delegate still
		// applies but Button's interactable state does not.
		onclick ();
	}

	private void onclick ()
	{
		bool check = true;
		// A delegate returning false drops the click: neither UIManager nor Clicked hears about
		// it.
		if (checkDelegate != null)
		{
			check = checkDelegate.Invoke (this);
		}
		if (check)
		{
			// UIManager is notified before the Clicked handlers run.
			UIManager.Instance.NotifyButtonClicked (InterfaceId);
			if (Clicked != null) Clicked.Invoke (this);
		}
	}

	public void SetButtonId (string _id)
	{
		// A null id counts as empty, leaving the id as just the prefix.
		if (_id == null)
		{
			_id = string.Empty;
		}
		string newInterfaceID = idPrefix + _id;
		// Re-registers only when the id changes, unregistering while the old id is still set.
		if (interfaceId != newInterfaceID)
		{
			UIManager.Instance.UnregisterUI (this);
			interfaceId = newInterfaceID;
			UIManager.Instance.RegisterUI (this);
		}
	}

	public void HideUI ()
	{
		// Culling stops drawing but leaves the GameObject active.
		canvasRenderer.cull = true;
	}

	public bool IsVisible
	{
		get
		{
			return !canvasRenderer.cull;
		}
	}

	public void ShowUI ()
	{
		canvasRenderer.cull = false;
		// Marks the image fully dirty so it is rebuilt after being culled.
		image.SetAllDirty ();
	}

	public bool DoSanityCheck (ISanityCheckLogger _log)
	{
		bool ok = true;
		ok &= SanityCheckUtil.checkAttributes (this, _log);
		return ok;
	}
}
}

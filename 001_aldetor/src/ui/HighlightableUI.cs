/*
 * UI element that registers itself with UIManager under a fixed inspector id, so others can show,
 * hide or query it through its container GameObject. Highlight requests have no effect.
 */
using UnityEngine;
using UnityEngine.UI;
using aldetor.sanitycheck;
using aldetor.tutorial;

namespace aldetor.ui {
public class HighlightableUI : MonoBehaviour, IHighlightableUI {
	[Header("UI")]
	[SerializeField]
	[datatypes.NotNull]
	private GameObject container = null;

	[Header("ID")]
	[SerializeField]
	private string interfaceId = string.Empty;

	public string InterfaceId { get { return interfaceId; }}

	private void Awake ()
	{
		UIManager.Instance.RegisterUI (this);
	}

	private void OnDestroy ()
	{
		UIManager.Instance.UnregisterUI (this);
	}

	public void EnableHighlight ()
	{
	}

	public void DisableHighlight ()
	{
	}

	public void ShowUI ()
	{
		container.SetActive (true);
	}

	public void HideUI ()
	{
		container.SetActive (false);
	}

	public bool IsVisible
	{
		get
		{
			// activeSelf reflects only the container's own flag, not whether its parents are
			// active.
			return container.activeSelf;
		}
	}
}
}

/*
 * Per-floor widget that shows either an income label or a missing-pilot panel, depending on its
 * mode. It registers with UIManager as IHighlightableUI under idPrefix followed by a floor number,
 * so tutorial commands can find it by that id. The hidden flag overrides the mode, and ShowUI and
 * HideUI reapply the current mode to switch both panels. The highlight methods do nothing.
 */
using aldetor.datatypes;
using aldetor.logging;
using aldetor.sanitycheck;
using aldetor.tutorial;
using aldetor.ui;
using aldetor.util;
using UnityEngine;
namespace aldetor.ui {



  public class FloorInfoUI : MonoBehaviour, IHighlightableUI, ISanityCheck {
    public enum FloorInfoMode {
      Income,
      PilotMissing
    }

    [Header ("ID")]
    [SerializeField]
    private string idPrefix = string.Empty;

    [Header ("References")]
    [SerializeField]
    [NotNull]
    private LocalizableText incomeLabel;

    [SerializeField]
    [NotNull]
    private GameObject incomeUI;

    [SerializeField]
    [NotNull]
    private GameObject noPilotUI;

    private string interfaceId;
    private bool isInvisible;

    private int floorId;

    private FloorInfoMode mode;

    private void Awake () {
      // At Awake the floor id is still 0, so with the prefix floor_ the widget first registers as
      // floor_0.
      interfaceId = idPrefix + floorId;
      UIManager.Instance.RegisterUI (this);
    }

    void OnDestroy () {
      UIManager.Instance.UnregisterUI (this);
    }

    public void SetFloorId (int _id) {
      string newId = idPrefix + _id;
      // Re-registration happens only when the id changes, and the old id is unregistered before
      // the new one is set. For example, SetFloorId(3) moves floor_0 to floor_3.
      if (InterfaceId != newId) {
        UIManager.Instance.UnregisterUI (this);
        interfaceId = newId;
        UIManager.Instance.RegisterUI (this);
      }
    }

    public void SetMode (FloorInfoMode _mode) {
      mode = _mode;
      // At most one panel is active. In PilotMissing mode while hidden, both panels are off.
      incomeUI.SetActive (mode == FloorInfoMode.Income && !isInvisible);
      noPilotUI.SetActive (mode == FloorInfoMode.PilotMissing && !isInvisible);
    }

    public void SetIncome (double _income) {
      incomeLabel.SetText (NumberFormatUtil.DoubleToFormatedString (_income, false));
    }

    public string InterfaceId {
      get {
        return interfaceId;
      }
    }

    public void EnableHighlight () { }

    public void DisableHighlight () { }

    public void ShowUI () {
      isInvisible = false;
      SetMode (mode);

    }
    public void HideUI () {
      // Only the flag changes here. The mode is kept, so ShowUI restores the same panel.
      isInvisible = true;
      SetMode (mode);
    }

    public bool IsVisible {
      get {
        return !isInvisible;
      }
    }

    /// <summary>
    /// Checks the serialized attributes, such as the NotNull label and both panels.
    /// </summary>
    public bool DoSanityCheck (ISanityCheckLogger _log) {
      bool sane = true;
      sane &= SanityCheckUtil.checkAttributes (this, _log);
      return sane;
    }
  }
}

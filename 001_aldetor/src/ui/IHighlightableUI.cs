/*
 * Contract for UI elements with an InterfaceId that toggle highlight and visibility.
 */
namespace aldetor.ui {
	public interface IHighlightableUI {

		string InterfaceId { get; }

		void EnableHighlight();
		void DisableHighlight();
		void ShowUI();
		void HideUI();
		bool IsVisible { get; }
	}
}

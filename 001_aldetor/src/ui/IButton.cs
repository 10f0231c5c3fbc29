/*
 * Button contract: injected clicks and a bool-returning check delegate per button.
 */
namespace aldetor.ui {

	public delegate bool ButtonCheckDelegate(IButton _button);

	public interface IButton : IHighlightableUI {
		void InjectClick();
		void SetCheckDelegate(ButtonCheckDelegate _delegate);
	}
}

/*
 * Shows a hire price and keeps its button enabled only while current credits cover it, rechecking
 * each frame while enabled. OnShow subscribes the button handler and OnHide removes it, so clicks
 * reach HireClicked only between those calls.
 */
using aldetor.datatypes;
using aldetor.game;
using aldetor.sanitycheck;
using aldetor.util;
using System;
using UnityEngine;

namespace aldetor.ui
{
    public class NewCrewMemberEntryUI : MonoBehaviour, ISubUI, ISanityCheck
    {
        public event Action HireClicked;

        [SerializeField]
        [NotNull]
        private StatefulButton Button = null;
        [SerializeField]
        [NotNull]
        private LocalizableText Price = null;
        private double price;

        /// <summary>
        /// Can be called before or after OnShow; the text and the button state update immediately.
        /// </summary>
        public void SetPrice(double _price)
        {
            price = _price;
            Price.SetText(NumberFormatUtil.DoubleToFormatedString(price, false));
            updateButtons();
        }

        public void OnShow()
        {
            // OnShow and OnHide must alternate, because a second OnShow without OnHide adds the
            // handler twice and each click would raise HireClicked twice.
            Button.Clicked += onButton;
            Price.SetText(NumberFormatUtil.DoubleToFormatedString(price, false));
            updateButtons();
        }

        public void OnHide()
        {
            Button.Clicked -= onButton;
        }

        private void updateButtons()
        {
            Button.SetState(aldetor.game.CurrencyManager.Instance.Credits >= price);
        }

        private void onButton(StatefulButton _obj)
        {
            // Credits are checked again at click time, so a click landing before the next Update
            // refresh cannot raise HireClicked without enough credits.
            if((CurrencyManager.Instance.Credits >= price) && (HireClicked != null))
            {
                HireClicked();
            }
        }

        void Update()
        {
            updateButtons();
        }

        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            return SanityCheckUtil.checkAttributes(this, _log);
        }
    }
}

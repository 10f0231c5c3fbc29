/*
 * A pooled row in the cheat list. SetContext stores the category and shows its name, OnShow and
 * OnHide attach and detach the button listener, and a click raises Clicked with the stored
 * category so the owning screen can move into it or run it.
 */
using System;

using aldetor.datatypes;
using aldetor.objectpool;
using aldetor.sanitycheck;
using aldetor.ui;
using UnityEngine;
using UnityEngine.UI;

namespace aldetor.cheats
{
    public class CheatEntryUI : Poolable, ISubUI, ISanityCheck
    {
        // Members from inspector
        [SerializeField, NotNull] private Text Text;
        [SerializeField, NotNull] private Button Button;
        
        // Private members
        private CheatCategory category;
        
        // Events
        public event Action<CheatCategory> Clicked;

		/// <summary>
		/// There is no pool-specific state to reset. The row's content comes from SetContext after
		/// it is taken from the pool.
		/// </summary>
		public override void OnPooledInit()
		{

		}

		public override void OnPooledRelease()
		{

		}
        
        public void SetContext(CheatCategory _category)
        {
            this.category = _category;
            this.Text.text = _category.Name;
        }

        public void OnShow()
        {
            this.Button.onClick.AddListener(this.onButton);
        }

        /// <summary>
        /// RemoveAllListeners also removes any other listeners on this button, not only onButton.
        /// </summary>
        public void OnHide()
        {
            this.Button.onClick.RemoveAllListeners();
        }

        private void onButton()
        {
            if (this.Clicked != null)
                this.Clicked(category);
        }

        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            return SanityCheckUtil.checkAttributes(this, _log);
        }
    }
}

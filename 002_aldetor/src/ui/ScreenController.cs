/*
 * Keeps one static controller per screen type and exposes them through static properties and
 * GetByType. Awake claims the slot for the controller's Type, or destroys its own game object when
 * another instance already holds that slot. OnDestroy releases the slot only if this instance is
 * the holder.
 */
using UnityEngine;

namespace aldetor.ui
{
	[DisallowMultipleComponent]
    public class ScreenController : AbstractScreenController
    {
	    public static ScreenController GetByType(ScreenType _type)
	    {
		    if (_type == ScreenType.Menu)
		    {
			    return MenuInstance;
		    }
		    if (_type == ScreenType.Tutorial)
		    {
			    return TutorialInstance;
		    }
		    if (_type == ScreenType.UI_FX)
		    {
			    return UiFxInstance;
		    }

		    // None, like any other value without a slot, yields null.
		    return null;
	    }
	    
        private static ScreenController tutorialInstance;
        private static ScreenController uiFxInstance;
        private static ScreenController menuInstance;

        public static ScreenController TutorialInstance
        {
			get { return tutorialInstance; }
        }

        public static ScreenController UiFxInstance
        {
			get { return uiFxInstance; }
        }

        public static ScreenController MenuInstance
        {
			get { return menuInstance; }
        }

        private void Awake()
        {
	        if (Type == ScreenType.Tutorial)
	        {
		        // Later duplicates remove themselves, so the first registered instance stays in
		        // the slot.
		        if (tutorialInstance != null && tutorialInstance != this)
		        {
			        Destroy(gameObject);
			        return;
		        }
		        tutorialInstance = this;
	        }

	        if (Type == ScreenType.UI_FX)
	        {
		        if (uiFxInstance != null && uiFxInstance != this)
		        {
			        Destroy(gameObject);
			        return;
		        }
		        uiFxInstance = this;
	        }

	        if (Type == ScreenType.Menu)
	        {
		        if (menuInstance != null && menuInstance != this)
		        {
			        Destroy(gameObject);
			        return;
		        }
		        menuInstance = this;
	        }
        }

        private void OnDestroy()
        {
	        if (Type == ScreenType.Tutorial)
	        {
		        // The equality check matters: a destroyed duplicate also runs OnDestroy and must
		        // not clear the slot held by the original.
		        if (tutorialInstance != null && tutorialInstance == this)
		        {
			        tutorialInstance = null;
		        }
	        }

	        if (Type == ScreenType.UI_FX)
	        {
		        if (uiFxInstance != null && uiFxInstance == this)
		        {
			        uiFxInstance = null;
		        }
	        }

	        if (Type == ScreenType.Menu)
	        {
		        if (menuInstance != null && menuInstance == this)
		        {
			        menuInstance = null;
		        }
	        }
        }
    }
}

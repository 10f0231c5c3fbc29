/*
 * Pushes a cheat screen onto a ScreenController when the C key is pressed, or when four fingers
 * are held on the screen, but only while no screen is open; closing it pops the screen again.
 * Awake destroys this component's GameObject as soon as it wakes.
 */
using aldetor.datatypes;
using aldetor.sanitycheck;
using aldetor.ui;
using UnityEngine;


namespace aldetor.cheats
{
    public class CheatController : MonoBehaviour, ISanityCheck
    {
        [SerializeField()]
        [NotNull()]
        private ScreenController screenController;


        [SerializeField()]
        [NotNull()]
        private CheatScreen cheatScreen;

		private CheatController instance;

		private void Awake()
		{
            // Runs without any condition, so the GameObject is removed on every wake.
            Destroy(gameObject);
		}

		private void OnDestroy()
		{
			if (instance != null && instance.GetInstanceID() == this.GetInstanceID())
			{
				instance = null;
			}
		}

		private void Update()
		{
            if (Input.GetKeyDown(KeyCode.C))
            {
                showCheatScreen();
            }

            // All four touches must be moving or stationary, so a finger that is just starting or
            // lifting that frame blocks the trigger; holding them calls showCheatScreen each
            // frame.
            if (Input.touchCount == 4)
            {
                int count = 0;
                foreach (var t in Input.touches)
                {
                    if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
                    {
                        count++;
                    }
                }
                if (count == 4)
                {
                    showCheatScreen();
                }
            }
		}

        private void showCheatScreen()
        {
            // Opens only when the screen stack is empty, which stops a held gesture from pushing
            // the cheat screen again every frame.
            if (screenController.ScreenCount == 0)
            {
                CheatScreen.Config config = new CheatScreen.Config();


                // The close callback pops the controller's top screen.
                config.ClosedCallback = () =>
                {
                    screenController.PopScreen();
                };

                screenController.PushScreen(cheatScreen, config);
            }

        }

        #region ISanityCheck impl

        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
			bool result = true;
			result &= SanityCheckUtil.checkAttributes(this, _log);
			return result;
        }

        #endregion

    }
}

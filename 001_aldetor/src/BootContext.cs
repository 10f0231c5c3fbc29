/*
 * Holds the boot scene's handle for running the DSGVO consent flow on the menu screen stack, and
 * forwards Escape to the back button stack. ShowDSGVO alternates between the consent screen and
 * the declined screen until the player accepts, and only then calls its callback.
 */
using aldetor.datatypes;
using aldetor.logging;
using aldetor.sanitycheck;
using aldetor.ui;
using aldetor.util;
using System;
using UnityEngine;
using Logger = aldetor.logging.Logger;

namespace aldetor
{

    public class BootContext : MonoBehaviour, ISanityCheck
    {
        private static Logger log = LogManager.Instance.GetLogger(typeof(BootContext), false);
        private static BootContext instance = null;
        public static BootContext Instance { get { return instance; } }
        [SerializeField]
        [NotNull]
        private IScreen DSGVOScreen = null;
        [SerializeField]
        [NotNull]
        private IScreen DSGVODeclinedScreen = null;

        private void Awake()
        {
            // When another BootContext is already registered, this one logs and stays
            // unregistered, so Instance keeps returning the first one.
            if((instance != null) && (instance.GetInstanceID() != GetInstanceID()))
            {
                log.Err("Found duplicate BootContext.");
                return;
            }
            instance = this;
        }

        public void ShowDSGVO(Action _callback)
        {
            ui.DSGVOScreen.Config config = new ui.DSGVOScreen.Config();
            // A true _accepted pops the consent screen, runs _callback, then registers for
            // notifications; false replaces it with the declined screen.
            config.ClosedCallback = (_accepted) =>
            {
                ScreenController.MenuInstance.PopScreen(null);
                if(_accepted)
                {
                    _callback();
                    NotificationUtil.RegisterForNoticiations();
                }
                else
                {
                    ui.DSGVODeclinedScreen.Config dConfig = new ui.DSGVODeclinedScreen.Config();
                    dConfig.ClosedCallback = () => 
                    {
                        ScreenController.MenuInstance.PopScreen(null);
                        // Closing the declined screen re-enters ShowDSGVO with the same callback,
                        // so the player is back on the consent screen and _callback runs only
                        // after a later acceptance.
                        ShowDSGVO(_callback);
                    };
                    ScreenController.MenuInstance.PushScreen(DSGVODeclinedScreen, dConfig);
                }
            };
            ScreenController.MenuInstance.PushScreen(DSGVOScreen, config);
        }

        private void Update()
        {
            // A released Escape goes to BackButtonStack, which decides what the back action does
            // in the current context.
            if(Input.GetKeyUp(KeyCode.Escape))
            {
                BackButtonStack.Instance.Notify();
            }
        }

        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            return SanityCheckUtil.checkAttributes(this, _log);
        }
    }
}

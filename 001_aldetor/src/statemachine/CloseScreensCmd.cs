/*
 * A state-machine command that pops every screen on the menu ScreenController in one Update and is
 * finished at once. Its stored form is only a version number.
 */
using aldetor.datatypes;
using aldetor.logging;
using aldetor.ui;
using aldetor.util;
using UnityEngine;

namespace aldetor.statemachine
{
    [Name("UI/Close Screens")]
    public class CloseScreensCmd : ICommand
    {
        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(CloseScreensCmd));

        
        public override void Serialize(DatastreamWithObjects _stream)
        {
            _stream.Write(1);
        }

        public override void Deserialize(DatastreamWithObjects _stream)
        {
            int version = _stream.ReadInt();

            // An unknown version is only logged; the command is still created and still runs.
            if (version == 1)
            {
            }
            else
            {
                log.Err("Unknown data blob version: " + version);
            }
        }

        public override void OnEnter(StateMachineContext _ctx)
        {
        }

        public override void Update(StateMachineContext _ctx)
        {
            ScreenController.MenuInstance.PopAllScreens();
        }

        public override void OnExit(StateMachineContext _ctx)
        {
        }

        public override bool isFinished
        {
            get { return true; }
        }
    }
}

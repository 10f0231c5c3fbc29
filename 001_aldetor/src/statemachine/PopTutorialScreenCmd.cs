/*
 * A state-machine command that pops the top screen of the tutorial ScreenController in one Update
 * and is finished at once. Its stored form is only a version number.
 */
using UnityEngine;
using aldetor.ui;
using aldetor.datatypes;
using aldetor.logging;
using aldetor.tutorial;
using aldetor.util;

namespace aldetor.statemachine
{
    [Name("Tutorial/Pop Screen")]
    public class PopTutorialScreenCmd : ICommand
    {
        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(PopTutorialScreenCmd));
        
        private TutorialScreen screen;
        private TutorialTextConfig text;

        public override void Serialize(DatastreamWithObjects _stream)
        {
            _stream.Write(1);
        }

        public override void Deserialize(DatastreamWithObjects _stream)
        {
            int version = _stream.ReadInt();

            // An unknown version is only logged; the command is still created and still pops a
            // screen.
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
            ScreenController.TutorialInstance.PopScreen(null);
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

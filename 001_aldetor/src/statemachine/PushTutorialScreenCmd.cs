/*
 * A state-machine command that pushes a tutorial screen onto the tutorial ScreenController,
 * optionally with localized text from a TutorialTextConfig, and is finished at once. The screen
 * and text are stored as object references through the stream, in the object list kept beside the
 * bytes. Version 1 data had no text reference.
 */
using UnityEngine;
using aldetor.ui;
using aldetor.datatypes;
using aldetor.logging;
using aldetor.tutorial;
using aldetor.util;

namespace aldetor.statemachine
{
    [Name("Tutorial/Push Screen")]
    public class PushTutorialScreenCmd : ICommand
    {
        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(PushTutorialScreenCmd));
        
        private TutorialScreen screen;
        private TutorialTextConfig text;

        public override void Serialize(DatastreamWithObjects _stream)
        {
            _stream.Write(2);
            // The object references go into the stream's object list, so that list must be saved
            // with the bytes.
            _stream.Write(this.screen);
            _stream.Write(this.text);
        }

        public override void Deserialize(DatastreamWithObjects _stream)
        {
            int version = _stream.ReadInt();

            // Version 1 data has no text, so text stays null on a new instance and the screen is
            // pushed without text.
            if (version == 1)
            {
                this.screen = (TutorialScreen)_stream.ReadObject();
            }
            else if (version == 2)
            {
                this.screen = (TutorialScreen)_stream.ReadObject();
                this.text = (TutorialTextConfig)_stream.ReadObject();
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
            // A new Config is built for each push; Text stays null when no text config is set.
            var config = new TutorialScreen.Config();
            config.Text = text != null ? text.LocalizedText : null;
            ScreenController.TutorialInstance.PushScreen(this.screen, config);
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

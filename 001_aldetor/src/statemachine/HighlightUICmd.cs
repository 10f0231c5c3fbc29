/*
 * A state-machine command that asks the TutorialUIManager to highlight one interface id in a
 * single Update and is finished at once. Its stored form is a version number and the id.
 */
using aldetor.datatypes;
using aldetor.logging;
using aldetor.tutorial;
using aldetor.util;

namespace aldetor.statemachine
{
    [Name("UI/Highlight UI")]
    public class HighlightUICmd : ICommand
    {
        private static Logger log = LogManager.Instance.GetLogger(typeof(HighlightUICmd));

        private string interfaceId;

        public override void Serialize(DatastreamWithObjects _stream)
        {
            _stream.Write(1);
            _stream.Write(interfaceId);
        }

        /// <summary>
        /// An unknown version is only logged, leaving interfaceId unset on a new instance.
        /// </summary>
        public override void Deserialize(DatastreamWithObjects _stream)
        {
            int version = _stream.ReadInt();

            if (version == 1)
            {
                interfaceId = _stream.ReadString();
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
            TutorialUIManager.Instance.HighlightUI(interfaceId);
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

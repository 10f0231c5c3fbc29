/*
 * State machine command that marks a named position. When entered, it registers its name with the
 * context and reports itself finished right away. It serializes as version 1, followed by an
 * internal id and the name.
 */
using aldetor.logging;
using aldetor.util;
using System;

namespace aldetor.statemachine
{
    [aldetor.datatypes.Name("Flow Control/Label")]
    public class LabelCmd : ICommand
    {
        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(LabelCmd));

        private string name = string.Empty;

        private string internalId;

        public string Name
        {
            get { return this.name; }
        }

        public override void Serialize(DatastreamWithObjects _stream)
        {
            // The id is created on the first save and then written again unchanged, so it stays
            // stable across later saves.
            if (string.IsNullOrEmpty(internalId))
            {
                internalId = Guid.NewGuid().ToString();
            }

            _stream.Write(1);
            _stream.Write(internalId);
            _stream.Write(name);
        }

        public override void Deserialize(DatastreamWithObjects _stream)
        {
            int version = _stream.ReadInt();

            if (version == 1)
            {
                internalId = _stream.ReadString();
                name = _stream.ReadString();
            }
            else
            {
                // With an unknown version only an error is logged, and the id and name keep their
                // current values.
                log.Err("Unknown data blob version: " + version);
            }
        }

        public override void OnEnter(StateMachineContext _ctx)
        {
            // The name is registered on every entry, not only the first one.
            _ctx.RegisterLabel(this.name);
        }

        public override void Update(StateMachineContext _ctx)
        {
        }

        public override void OnExit(StateMachineContext _ctx)
        {
        }

        /// <summary>
        /// Finished right away; Update and OnExit do nothing.
        /// </summary>
        public override bool isFinished
        {
            get { return true; }
        }
    }
}

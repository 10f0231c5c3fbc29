/*
 * A flow-control command that, when its condition list evaluates true, asks the state-machine
 * context to jump to the label with the stored name. It is finished at once whether or not it
 * jumped. Its stored form, version 3, carries a stable internal id, the target name and the
 * conditions. CommandList's sanity check requires the name to match a LabelCmd in the same list.
 */
using aldetor.conditions;
using aldetor.logging;
using aldetor.util;
using System;
using UnityEngine;

namespace aldetor.statemachine
{
    [aldetor.datatypes.Name("Flow Control/Jump")]
    public class JumpCmd : ICommand
    {
        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(JumpCmd));

        private string name = string.Empty;

        ConditionList conditions = new ConditionList();

        private string internalId;

        public string Name
        {
            get { return this.name; }
        }

        public override void Serialize(DatastreamWithObjects _stream)
        {
            // The id is created lazily on the first save and then kept, since version 3 reads it
            // back.
            if (string.IsNullOrEmpty(internalId))
            {
                internalId = Guid.NewGuid().ToString();
            }

            _stream.Write(3);
            _stream.Write(internalId);
            _stream.Write(name);
            this.conditions.Serialize(_stream);
        }

        public override void Deserialize(DatastreamWithObjects _stream)
        {
            int version = _stream.ReadInt();

            // Versions 1 and 2 stored no id, so a new GUID is made on every load of such data
            // until it is saved again; version 1 also had no conditions, so the list is left
            // empty.
            if (version == 1)
            {
                name = _stream.ReadString();
                conditions.Clear();
                internalId = Guid.NewGuid().ToString();

            }
            else if (version == 2)
            {
                internalId = Guid.NewGuid().ToString();
                name = _stream.ReadString();
                conditions.Clear();
                conditions.Deserialize(_stream);

            }
            else if (version == 3)
            {
                internalId = _stream.ReadString();
                name = _stream.ReadString();
                conditions.Clear();
                conditions.Deserialize(_stream);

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
            // A false evaluation leaves the context alone, so execution continues with the next
            // command.
            if (this.conditions.Evaluate())
            {
                Debug.Log("Jumping to " + name);
                _ctx.Jump(this.name);
            }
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

/*
 * A state-machine command that blocks tutorial buttons, lets a listed set of interface ids
 * through, and can tell the back-button stack to ignore the back button on screen. It does its
 * work in a single Update and reports finished at once. Its stored form is a version number, the
 * flag, a count and then the ids.
 */
using aldetor.conditions;
using aldetor.datatypes;
using aldetor.logging;
using aldetor.tutorial;
using aldetor.util;
using System.Collections.Generic;

namespace aldetor.statemachine
{
    [Name("UI/Block Button")]
    public class BlockButtonCmd : ICommand
    {
        private static Logger log = LogManager.Instance.GetLogger(typeof(BlockButtonCmd));

        private bool ignoreBackButton = false;
        private List<string> interfaceIds = new List<string>();


        public override void Serialize(DatastreamWithObjects _stream)
        {
            // Version 2 added the back-button flag ahead of the id list; Deserialize still reads
            // version 1 data.
            _stream.Write(2);
            _stream.Write(ignoreBackButton);
            _stream.Write(interfaceIds.Count);
            for (int i = 0; i < interfaceIds.Count; i++)
            {
                _stream.Write(interfaceIds[i]);
            }
        }

        public override void Deserialize(DatastreamWithObjects _stream)
        {
            int version = _stream.ReadInt();

            // Version 1 data has no flag, so ignoreBackButton keeps its current value, which is
            // false on a new instance.
            if (version == 1)
            {
                interfaceIds.Clear();
                int count = _stream.ReadInt();
                for (int i = 0; i < count; i++)
                {
                    interfaceIds.Add(_stream.ReadString());
                }
            }
            else if (version == 2)
            {
                ignoreBackButton = _stream.ReadBool();
                interfaceIds.Clear();
                int count = _stream.ReadInt();
                for (int i = 0; i < count; i++)
                {
                    interfaceIds.Add(_stream.ReadString());
                }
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
            // All buttons are blocked first, and the listed ids are then allowed one by one.
            TutorialUIManager.Instance.BlockButtons();
            for (int i = 0; i < interfaceIds.Count; i++)
            {
                TutorialUIManager.Instance.AllowButton(interfaceIds[i]);
            }

            // A false flag makes no call, so an ignore set earlier is not reset here.
            if (ignoreBackButton)
            {
                BackButtonStack.Instance.SetIgnoreBackButtonOnScreen(true);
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

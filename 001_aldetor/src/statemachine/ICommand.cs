/*
 * Base class for every state-machine command. Each command writes and reads its own payload and
 * has enter, update and exit hooks. GetHeight and Draw default to 0 and false, and none of the
 * commands here override them.
 */
using aldetor.logging;
using aldetor.util;
using UnityEngine;

namespace aldetor.statemachine
{
    public abstract class ICommand
    {
        public virtual float GetHeight()
        {
            return 0;
        }

        public virtual bool Draw(Rect _rect)
        {
            return false;
        }

        public abstract void Serialize(DatastreamWithObjects _stream);

        public abstract void Deserialize(DatastreamWithObjects _stream);

        public abstract void OnEnter(StateMachineContext _ctx);

        public abstract void Update(StateMachineContext _ctx);

        public abstract void OnExit(StateMachineContext _ctx);

        /// <summary>
        /// Every command here returns true, so each finishes after the step that runs it.
        /// </summary>
        public abstract bool isFinished { get; }
    }
}

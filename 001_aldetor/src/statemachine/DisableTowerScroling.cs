/*
 * A state-machine command that turns tower scrolling off through TowerContext in one Update and is
 * finished at once. Its stored form is only a version number.
 */
using aldetor.datatypes;
using aldetor.game;
using aldetor.logging;
using aldetor.tutorial;
using aldetor.util;

namespace aldetor.statemachine
{
    [Name("UI/Disable Tower Scrolling")]
    public class DisableTowerScroling : ICommand
    {
        private static Logger log = LogManager.Instance.GetLogger(typeof(DisableTowerScroling));


        public override void Serialize(DatastreamWithObjects _stream)
        {
            _stream.Write(1);
        }

        public override void Deserialize(DatastreamWithObjects _stream)
        {
            int version = _stream.ReadInt();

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
            // With no TowerContext present the command does nothing but still finishes, so a
            // tutorial can run outside the tower scene.
            if (TowerContext.Instance != null)
            {
                TowerContext.Instance.SetTowerScrolling(false);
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

/*
 * Holds a serialized list of GenericCommand entries and turns them into new ICommand objects on
 * request. It also checks that label names are unique and that every jump names a known label.
 */
using UnityEngine;
using System.Linq;
using aldetor.datatypes;
using System.Collections.Generic;
using aldetor.sanitycheck;

namespace aldetor.statemachine
{
    [System.Serializable]
    public class CommandList
    {
        [SerializeField]
        private List<GenericCommand> commands = new List<GenericCommand>();

        /// <summary>
        /// Each call deserializes every entry again, so callers get fresh instances; entries with
        /// no stored data yield null and are skipped.
        /// </summary>
        public List<ICommand> GetCommandList()
        {
            List<ICommand> cmds = new List<ICommand>();

            for (int i = 0; i < commands.Count; i++)
            {
                ICommand cmd = commands[i].Clone();
                if (cmd != null)
                {
                    cmds.Add(cmd);
                }
            }
          

            return cmds;
        }

        public bool SanityCheck(Object _obj, ISanityCheckLogger _log)
        {
            bool result = true;
            HashSet<string> labelNames = new HashSet<string>();

            // The local list shadows the field and holds the deserialized commands.
            List<ICommand> commands = GetCommandList();
            for (int i = 0; i < commands.Count; i++)
            {
                // Labels are collected in a first pass so that a jump to a label further down the
                // list still counts as known, e.g. Jump "end" placed before Label "end".
                LabelCmd label = commands[i] as LabelCmd;
                if (label != null)
                {
                    // All problems are logged before returning, rather than stopping at the first
                    // one.
                    if (labelNames.Contains(label.Name))
                    {
                        result = false;
                        _log.Log("Duplicate Label in CommandList: " + label.Name, _obj);
                    }
                    else
                    {
                        labelNames.Add(label.Name);
                    }
                }
            }

            for (int i = 0; i < commands.Count; i++)
            {
                JumpCmd jump = commands[i] as JumpCmd;
                if (jump != null && !labelNames.Contains(jump.Name))
                {
                    result = false;
                    _log.Log("JumpCmd references unknown label: " + jump.Name, _obj);
                }
            }

            return result;
        }
    }
}

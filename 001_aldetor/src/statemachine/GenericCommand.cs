/*
 * Stores one command as Base64 text with its Unity object references, so Unity can serialize
 * commands of any kind in one list.
 */
using UnityEngine;
using System.Collections.Generic;
using aldetor.logging;

namespace aldetor.statemachine
{
    [System.Serializable]
    public class GenericCommand
    {
        [SerializeField]
        private string data;
        private ICommand cached;

        [SerializeField]
        private List<Object> dataObjects = new List<Object>();
        


        /// <summary>
        /// The command is decoded only once, on first use, and reused by later Update calls.
        /// </summary>
        private void ensureCache()
        {
            if (cached == null && data != null)
            {
                cached = CommandUtil.DeserializeCommandBase64(data, dataObjects);
            }
        }

        public void Update(StateMachineContext _ctx)
        {
            ensureCache();
            if (cached != null)
            {
                cached.Update(_ctx);
            }
        }

        /// <summary>
        /// Unlike Update, each call decodes a new instance, so changes to one clone never reach
        /// another or the cached copy.
        /// </summary>
        public ICommand Clone()
        {
            return data != null ? CommandUtil.DeserializeCommandBase64(data, dataObjects) : null;
        }
    }
}

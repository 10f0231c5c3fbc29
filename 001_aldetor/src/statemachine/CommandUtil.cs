/*
 * Converts commands to and from bytes or Base64 text. A serialized command is its CommandRegistry
 * type tag as an int, followed by the payload the command writes itself, which starts with its own
 * version number in every command shown. Unity object references are passed in a separate list
 * that the DatastreamWithObjects wraps, so the list filled when saving must be handed back when
 * loading.
 */
using aldetor.datatypes;
using aldetor.logging;
using aldetor.sanitycheck;
using aldetor.tutorial;
using aldetor.util;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace aldetor.statemachine
{
    public class CommandUtil
    {
        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof (CommandUtil));

      
        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor, which every command
        /// here has implicitly.
        /// </summary>
        public static ICommand CreateEmpty(CommandRegistry.CommandTypes _type)
        {
            var commandType = CommandRegistry.GetType(_type);

            return (ICommand)Activator.CreateInstance(commandType);
        }

        public static string SerializeCommandBase64(ICommand _command, out List<UnityEngine.Object> _objects)
        {
            var data = SerializeCommand(_command, out _objects);
            return Convert.ToBase64String(data);
        }

        public static byte[] SerializeCommand(ICommand _command, out List<UnityEngine.Object> _objects)
        {
            _objects = new List<UnityEngine.Object>();

            MemoryStream dataStream = new MemoryStream();
            DatastreamWithObjects stream = new DatastreamWithObjects(dataStream, _objects);

            CommandRegistry.CommandTypes type = CommandRegistry.GetType(_command.GetType());
            // Commands whose class is not registered are logged and produce null instead of bytes.
            if (type != CommandRegistry.CommandTypes.Unknown)
            {
                stream.Write((int) type);

                _command.Serialize(stream);

                return dataStream.ToArray();
            }
            else
            {
                log.Err("Could not get type of Command: " + _command.GetType());
            }
            return null;
        }

        public static ICommand DeserializeCommandBase64(string _data, List<UnityEngine.Object> _objects)
        {
            var data = Convert.FromBase64String(_data);
            return DeserializeCommand(data, _objects);
        }

        public static ICommand DeserializeCommand(byte[] _data, List<UnityEngine.Object> _objects)
        {
            MemoryStream dataStream = new MemoryStream(_data);
            DatastreamWithObjects stream = new DatastreamWithObjects(dataStream, _objects);

            // The tag comes first, so the right class can be created before its own payload is
            // read.
            var type = (CommandRegistry.CommandTypes) stream.ReadInt();

            var commandType = CommandRegistry.GetType(type);

            ICommand command = (ICommand)Activator.CreateInstance(commandType);

            command.Deserialize(stream);

            return command;
        }
    }
}

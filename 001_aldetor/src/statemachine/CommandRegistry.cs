/*
 * Maps each command kind in CommandTypes to its ICommand class and back. CommandUtil writes the
 * enum's integer value as the type tag of serialized commands and uses these lookups to pick the
 * class when reading them. Both maps are built once in the static constructor and never change
 * afterwards.
 */
using System;
using UnityEngine;
using aldetor.logging;
using aldetor.util;
using System.Collections.Generic;

namespace aldetor.statemachine
{
    public class CommandRegistry
    {
        /// <summary>
        /// The integer value of each member is stored in saved command data, so inserting or
        /// reordering members changes what existing data decodes to; new kinds belong at the end.
        /// Unknown is 0 and has no class.
        /// </summary>
        public enum CommandTypes
        {
            Unknown,
            PushTutorialScreen,
            HideUI,
            HighlightUI,
            WaitForButton,
            UnhighlightUI,
            PopTutorialScreen,
            WaitForShipState,
            Label,
            Jump,
            ShowUI,
            BlockButton,
            UnblockButtons,
            TrackEvent,
            WaitForCondition,
            WaitForScreenEvent,
            DisableTowerScrolling,
            EnableTowerScrolling,
            TrackTutorialEndEvent,
            CloseScreens
        }

        static CommandRegistry()
        {
            Dictionary<CommandTypes, Type> dictionary = new Dictionary<CommandTypes, Type>();

            dictionary.Add(CommandTypes.PushTutorialScreen, typeof(PushTutorialScreenCmd));
            dictionary.Add(CommandTypes.HideUI, typeof (HideUICmd));
            dictionary.Add(CommandTypes.HighlightUI, typeof (HighlightUICmd));
            dictionary.Add(CommandTypes.WaitForButton, typeof (WaitForButtonCmd));
            dictionary.Add(CommandTypes.UnhighlightUI, typeof (UnhighlightUICmd));
            dictionary.Add(CommandTypes.PopTutorialScreen, typeof (PopTutorialScreenCmd));
            dictionary.Add(CommandTypes.WaitForShipState, typeof (WaitForShipStateCmd));
            dictionary.Add(CommandTypes.Label, typeof (LabelCmd));
            dictionary.Add(CommandTypes.Jump, typeof (JumpCmd));
            dictionary.Add(CommandTypes.ShowUI, typeof (ShowUICmd));
            dictionary.Add(CommandTypes.BlockButton, typeof (BlockButtonCmd));
            dictionary.Add(CommandTypes.UnblockButtons, typeof (UnblockButtonCmd));
            dictionary.Add(CommandTypes.TrackEvent, typeof (TrackEventCmd));
            dictionary.Add(CommandTypes.WaitForCondition, typeof (WaitForConditionCmd));
            dictionary.Add(CommandTypes.WaitForScreenEvent, typeof (WaitForScreenEventCmd));
            dictionary.Add(CommandTypes.DisableTowerScrolling, typeof (DisableTowerScroling));
            dictionary.Add(CommandTypes.EnableTowerScrolling, typeof (EnableTowerScroling));
            dictionary.Add(CommandTypes.TrackTutorialEndEvent, typeof (TrackTutorialEndEventCmd));
            dictionary.Add(CommandTypes.CloseScreens, typeof (CloseScreensCmd));

            commandLookup = dictionary;

            // The reverse map is built from the forward map, and Dictionary.Add throws on a
            // repeated key, so mapping one class to two kinds makes the type fail to initialize.
            reverseLookup = new Dictionary<Type, CommandTypes>();
            reverseLookup.Clear();
            foreach (var kvp in commandLookup)
            {
                reverseLookup.Add(kvp.Value, kvp.Key);
            }
        }

        private static Dictionary<CommandTypes, Type> commandLookup;
        private static Dictionary<Type, CommandTypes> reverseLookup;

        /// <summary>
        /// Returns null for a kind with no class, such as Unknown.
        /// </summary>
        public static Type GetType(CommandTypes _type)
        {
            if (commandLookup.ContainsKey(_type))
            {
                return commandLookup[_type];
            }
            return null;
        }

        /// <summary>
        /// The match is on the exact runtime type, so a subclass of a registered command yields
        /// Unknown.
        /// </summary>
        public static CommandTypes GetType(Type _type)
        {
            if (reverseLookup.ContainsKey(_type))
            {
                return reverseLookup[_type];
            }
            return CommandTypes.Unknown;
        }
    }
}

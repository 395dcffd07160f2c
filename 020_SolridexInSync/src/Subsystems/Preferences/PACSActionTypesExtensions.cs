/*
 * Extension and helper methods for PACSActionTypes: a label for each action and the action sets
 * offered for port and XML communication.
 */
using System;
using System.Collections.Generic;

namespace Solridex.InSync.Subsystems.Preferences
{
    public static class PACSActionTypesExtensions
    {
        /// <summary>
        /// Maps each of four actions to its label.
        /// </summary>
        public static string ToDisplayText(this PACSActionTypes actionType)
        {
            switch (actionType)
            {
                case (PACSActionTypes.Hold):
                    return "Place on Hold";
                case (PACSActionTypes.Reject):
                    return "Reject PACS Dictation";
                case (PACSActionTypes.Prompt):
                    return "Prompt for Action";
                case (PACSActionTypes.Queue):
                    return "Queue";
                // Any value not listed returns null, so callers must handle a missing label.
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Builds a new list on every call; it includes Reject but not Queue.
        /// </summary>
        public static List<PACSActionTypes> GetPortActionTypes()
        {
            return new List<PACSActionTypes> {PACSActionTypes.Prompt, PACSActionTypes.Hold, PACSActionTypes.Reject};
        }

        /// <summary>
        /// Builds a new list on every call; it includes Queue but not Reject, the reverse of the
        /// port list.
        /// </summary>
        public static List<PACSActionTypes> GetXmlActionTypes()
        {
            return new List<PACSActionTypes> {PACSActionTypes.Prompt, PACSActionTypes.Hold, PACSActionTypes.Queue};
        }
    }
}

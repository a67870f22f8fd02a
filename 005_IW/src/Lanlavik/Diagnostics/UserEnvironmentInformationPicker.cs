/*
 * Chain of pickers that fill a table keyed by every UserEnvironmentInformation value. Pick starts
 * from a table with every key mapped to an empty string. It lets this picker fill the still-empty
 * entries through its GetAnInformation override, then passes the result to the next picker. A
 * value filled by an earlier picker is never asked for again. A failing lookup is reported through
 * Trace.TrackEvent and leaves its entry empty for the later pickers.
 */
using Lanlavik.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// Chaine de responsabilité
    /// </summary>
    abstract class UserEnvironmentInformationPicker
    {
        /// <summary>
        /// Next link of the chain. It is set through AddPicker, which always attaches at the tail.
        /// </summary>
        internal UserEnvironmentInformationPicker _nextPicker;

        /// <summary>
        /// Used by SerializeDictionary: '|' between pairs, ';' between a key and its value.
        /// </summary>
        protected const string UserEnvironmentInfoSeparator = "|";
        protected const string UserEnvironmentInfoSubSeparator = ";";


        /// <summary>
        /// Called once for each entry still empty. A null or empty result leaves the entry empty,
        /// and an exception is caught by HandleMessage.
        /// </summary>
        protected abstract string GetAnInformation(UserEnvironmentInformation information);


        /// <summary>
        /// Recurses down to the last picker and attaches the new one there, so pickers run in the
        /// order they were added.
        /// </summary>
        internal void AddPicker(UserEnvironmentInformationPicker picker)
        {
            if (_nextPicker == null)
            {
                _nextPicker = picker;
            }
            else
            {
                _nextPicker.AddPicker(picker);
            }
        }

        internal static Dictionary<UserEnvironmentInformation, String> GetDeviceInformationEmptyDictionnary()
        {
            // Enum.GetValues lists every declared value, so the table has one entry per value,
            // each starting empty.
            var result = Enum.GetValues(typeof(UserEnvironmentInformation)).Cast<UserEnvironmentInformation>().Select(key =>
            {
                return new KeyValuePair<UserEnvironmentInformation, String>(key, String.Empty);
            }).ToDictionary(info => info.Key, info => info.Value);

            return result;
        }

        internal Dictionary<UserEnvironmentInformation, String> Pick(Dictionary<UserEnvironmentInformation, String> values = null)
        {
            // An empty table is treated like null and rebuilt in full, so a caller passing an
            // empty dictionary still gets every key.
            if (values == null || values.Count == 0)
            {
                values = GetDeviceInformationEmptyDictionnary();
            }

            Requires.NotNull(values, nameof(values));
            Dictionary<UserEnvironmentInformation, String> result = HandleMessage(values);            

            // On appelle l'implementation suivante si elle existe
            if (_nextPicker != null)
            {
                // The next picker receives the filled table, and its HandleMessage only asks about
                // the keys still empty.
                result = _nextPicker.Pick(result);
            }

            return result;
        }

        protected Dictionary<UserEnvironmentInformation, String> HandleMessage(Dictionary<UserEnvironmentInformation, String> values)
        {
            // Writes go to a copy while the loop enumerates the input, since changing a Dictionary
            // during its enumeration throws. The caller's table is left untouched.
            Dictionary<UserEnvironmentInformation, String> result = new Dictionary<UserEnvironmentInformation, String>(values);

            foreach (KeyValuePair<UserEnvironmentInformation, String> information in values)
            {
                if (String.IsNullOrEmpty(information.Value))
                {
                    try
                    {
                        var val = GetAnInformation(information.Key);
                        if (!String.IsNullOrEmpty(val))
                        {
                            result[information.Key] = val;
                        }
                    }
                    catch (Exception maillonException)
                    {
                        // The exception is swallowed after being tracked, so one failing key stops
                        // neither the other keys nor the later pickers.
                        TraceEventParameters eventParameters = new TraceEventParameters();
                        eventParameters.Properties.Add("Message", "Error lors de la récupération de l'information '" + information.Key.ToString() + "' sur un des maillons de la chaîne de responsabilité");
                        eventParameters.Properties.Add("OriginalException.CallStack", maillonException.StackTrace);
                        eventParameters.Properties.Add("OriginalException.Message", maillonException.Message);                        
                        Trace.TrackEvent("Tools.UserEnvironmentInformationException", eventParameters);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each pair becomes key;value, and the pairs are joined by '|' in dictionary enumeration
        /// order: {a: 1, b: 2} gives a;1|b;2. Keys or values that contain these separators are
        /// written as they are.
        /// </summary>
        protected static String SerializeDictionary(Dictionary<String, String> dictionary)
        {
            List<string> partialResult = new List<string>();
            foreach (KeyValuePair<String, String> parameter in dictionary)
            {
                partialResult.Add(String.Join(UserEnvironmentInfoSubSeparator, parameter.Key, parameter.Value));
            }

            return String.Join(UserEnvironmentInfoSeparator, partialResult);            
        }
    }
}

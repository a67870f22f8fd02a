/*
 * Writes verbose trace lines about the editable-adapter factory and about property-change raising,
 * each kind switched on by a flag in the shared static Options. Every public method hands a fixed
 * flag, its own action name and its arguments to Write. Write checks the flag against Options,
 * turns each argument into text, and sends one line shaped "Action(a, b, c)" to Trace.WriteLine at
 * Verbose level. The Begin/End pairs bracket one raising or cleaning operation, so calls nested
 * inside it appear between the two lines.
 */
using System;
using System.Globalization;
using Lanlavik.Diagnostics;

namespace Lanlavik.Data.Internal
{
    /// <summary>
    /// Traces des objets éditables et de leur fabrique d'adaptateurs, écrites au niveau Verbose
    /// selon <see cref="Options"/>.
    /// </summary>
    public static class TraceData
    {
        /// <summary>Ce qui est tracé.</summary>
        public static TraceDataOptions Options { get; set; }

        /// <summary>
        /// The values array keeps the caller's order, so each text sits in the same position as its
        /// parameter in the traced method.
        /// </summary>
        static void Write(TraceDataOptions option, string action, params object[] values)
        {
            // Every bit of option must be set in Options for the line to be written. The extra
            // None test stops a call made with None from writing anything, whatever Options holds.
            if ((Options & option) == option && option != TraceDataOptions.None)
            {
                string[] texts = new string[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    object value = values[i];
                    // A null becomes "{null}". A non-null value is written with ToString only when
                    // ShowParametersContents is also set; otherwise only its runtime type name is
                    // written, so a property name "Total" shows as "String".
                    texts[i] = value == null ? "{null}" : ((Options & TraceDataOptions.ShowParametersContents) != 0 ? value.ToString() : value.GetType().Name);
                }
                // The invariant culture keeps the formatting the same on every machine. For
                // example, RegisterAdapter(f, a, null, "Name") without the contents flag gives
                // "RegisterAdapter(<f's type>, <a's type>, {null}, String)".
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "{0}({1})", action, String.Join(", ", texts)), TraceLevel.Verbose);
            }
        }

        /// <summary>
        /// This method and the nine after it are written only when EditableAdapterFactory is set.
        /// SetEditState and SetUpdatesPendingState take a sender and the old and new state rather
        /// than a factory.
        /// </summary>
        public static void AdapterStateChanged(object factory, object newState) { Write(TraceDataOptions.EditableAdapterFactory, "AdapterStateChanged", factory, newState); }
        public static void AdapterUpdatedAndAdded(object factory, object adapter) { Write(TraceDataOptions.EditableAdapterFactory, "AdapterUpdatedAndAdded", factory, adapter); }
        public static void CleanAdapters_Begin(object factory) { Write(TraceDataOptions.EditableAdapterFactory, "CleanAdapters_Begin", factory); }
        public static void CleanAdapters_End(object factory) { Write(TraceDataOptions.EditableAdapterFactory, "CleanAdapters_End", factory); }
        public static void CreateAdapter(object factory, object adapter) { Write(TraceDataOptions.EditableAdapterFactory, "CreateAdapter", factory, adapter); }
        public static void RegisterAdapter(object factory, object adapter, object owner, string propertyName) { Write(TraceDataOptions.EditableAdapterFactory, "RegisterAdapter", factory, adapter, owner, propertyName); }
        public static void UnregisterAdapter(object factory, object adapter) { Write(TraceDataOptions.EditableAdapterFactory, "UnregisterAdapter", factory, adapter); }
        public static void UpdateOwnerOfAdapter(object factory, object adapter, object owner, string propertyName) { Write(TraceDataOptions.EditableAdapterFactory, "UpdateOwnerOfAdapter", factory, adapter, owner, propertyName); }
        public static void SetEditState(object sender, object oldState, object newState) { Write(TraceDataOptions.EditableAdapterFactory, "SetEditState", sender, oldState, newState); }
        public static void SetUpdatesPendingState(object sender, object oldState, object newState) { Write(TraceDataOptions.EditableAdapterFactory, "SetUpdatesPendingState", sender, oldState, newState); }
        /// <summary>
        /// This method and all those below it are written only when RaisePropertyChanged is set.
        /// They come in Begin/End pairs around one raise.
        /// </summary>
        public static void RaiseDependOn_Begin(object sender, string propertyName) { Write(TraceDataOptions.RaisePropertyChanged, "RaiseDependOn_Begin", sender, propertyName); }
        public static void RaiseDependOn_End(object sender, string propertyName) { Write(TraceDataOptions.RaisePropertyChanged, "RaiseDependOn_End", sender, propertyName); }
        public static void RaisePropertiesChanged_Begin(object sender) { Write(TraceDataOptions.RaisePropertyChanged, "RaisePropertiesChanged_Begin", sender); }
        public static void RaisePropertiesChanged_End(object sender) { Write(TraceDataOptions.RaisePropertyChanged, "RaisePropertiesChanged_End", sender); }
        public static void RaisePropertiesInDependOn_Begin(object sender, string propertyName) { Write(TraceDataOptions.RaisePropertyChanged, "RaisePropertiesInDependOn_Begin", sender, propertyName); }
        public static void RaisePropertiesInDependOn_End(object sender, string propertyName) { Write(TraceDataOptions.RaisePropertyChanged, "RaisePropertiesInDependOn_End", sender, propertyName); }
        public static void RaisePropertyChanged_Begin(object sender, string propertyName) { Write(TraceDataOptions.RaisePropertyChanged, "RaisePropertyChanged_Begin", sender, propertyName); }
        public static void RaisePropertyChanged_End(object sender, string propertyName) { Write(TraceDataOptions.RaisePropertyChanged, "RaisePropertyChanged_End", sender, propertyName); }
        /// <summary>
        /// Potential has no End partner, so it writes a single line.
        /// </summary>
        public static void RaisePropertyChanged_Potential(object sender, string propertyName) { Write(TraceDataOptions.RaisePropertyChanged, "RaisePropertyChanged_Potential", sender, propertyName); }
    }
}

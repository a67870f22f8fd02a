/*
 * Event data that tells a handler which field is being shown, by iteration name, occurrence index
 * and field name, and lets it replace the display format the constructor set.
 */
using System;

namespace Lanlavik.Data
{
    public class GetDisplayFormatEventArgs : EventArgs
    {
        private readonly string _iterationName = "";
        private readonly int _indexOccurence;
        private readonly string _fieldName = "";
        private readonly object _data;
        private string _displayFormat = "";

        public GetDisplayFormatEventArgs(string iterationName, int indexOccurence, string fieldName, string displayFormat)
        {
            _iterationName = iterationName;
            _indexOccurence = indexOccurence;
            _fieldName = fieldName;
            _displayFormat = displayFormat;
        }

        public string IterationName
        {
            get { return _iterationName; }
        }

        public int IndexOccurence
        {
            get { return _indexOccurence; }
        }

        public string FieldName
        {
            get { return _fieldName; }
        }

        public object Data
        {
            get { return _data; }
        }

        public string DisplayFormat
        {
            get { return _displayFormat; }
            // DisplayFormat is the only value a handler can change; every other value is fixed
            // once the constructor has run.
            set { _displayFormat = value; }
        }
    }
}

/*
 * Event data that asks for one value: the iteration name, occurrence index and field name are
 * fixed at construction. Data is the only writable member, for a handler to fill in.
 */
namespace Lanlavik.Data
{
    using System;

    public class GetDataEventArgs : EventArgs
    {
        private readonly string _iterationName = "";
        private readonly string _fieldName = "";
        private readonly int _indexOccurence;
        /// <summary>
        /// Null until a handler sets it, so an unanswered request looks the same as an explicit
        /// null answer.
        /// </summary>
        private object _data;

        public GetDataEventArgs(string iterationName, int indexOccurence, string fieldName)
        {
            _iterationName = iterationName;
            _indexOccurence = indexOccurence;
            _fieldName = fieldName;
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
            set { _data = value; }
        }
    }
}

/*
 * Event data asking whether an iteration with a given name and occurrence index exists. Name and
 * index are fixed at construction, and a handler reports through Exists, which starts false.
 */
namespace Lanlavik.Data
{
    using System;

    public class NeedIterationEventArgs : EventArgs
    {
        private readonly string _name = "";
        private readonly int _indexOccurence;
        private bool _exists;

        public NeedIterationEventArgs(string name, int indexOccurence)
        {
            _name = name;
            _indexOccurence = indexOccurence;
        }

        public string Name
        {
            get { return _name; }
        }

        public int IndexOccurence
        {
            get { return _indexOccurence; }
        }

        public bool Exists
        {
            get { return _exists; }
            set { _exists = value; }
        }
    }
}

/*
 * Event data carrying the object a backup should capture. Handlers may replace it through the
 * setter, and only this assembly can construct it with a value.
 */
namespace Lanlavik.Data
{
    using Lanlavik.Data.Backup;
    using Lanlavik.ComponentModel;

    public class ObjectToSaveEventArgs : WeakEventArgs
    {
        private object _objectToSave;

        private ObjectToSaveEventArgs() { }

        internal ObjectToSaveEventArgs(object objectToSave)
        {
            _objectToSave = objectToSave;
        }

        public object ObjectToSave
        {
            get { return _objectToSave; }
            set { _objectToSave = value; }
        }
    }
}

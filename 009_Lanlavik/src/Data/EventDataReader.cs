using System;
using System.Data;
using System.Collections.ObjectModel;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data
{
    /// <summary>
    /// Provides a way to read data from a event call
    /// </summary>
    public sealed class EventDataReader : DynamicColumnsDataRecord, IDataReader
    {
        /// <summary>
        /// Read invokes this callback once per call and returns the HasData value the callback
        /// leaves.
        /// </summary>
        private EventHandler<FieldsDataEventArgs> _getFieldsEvent;
        private bool _closed = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventDataReader"/> class.
        /// </summary>
        /// <param name="columns">The columns.</param>
        /// <param name="getFieldsEvent">The get fields event.</param>
        public EventDataReader(Collection<ColumnDescription> columns, EventHandler<FieldsDataEventArgs> getFieldsEvent)
        {
            // The columns are registered before any Read, since Read hands this same Columns
            // collection to the callback.
            AddColumnsDescription(columns);
            _getFieldsEvent = getFieldsEvent;
        }

        #region IDataReader Members

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            _closed = true;
            if (_getFieldsEvent == null) return;
            // Each delegate is removed from the invocation list, so the reader keeps no reference
            // to any subscriber after closing.
            foreach (EventHandler<FieldsDataEventArgs> transformer in _getFieldsEvent.GetInvocationList())
                _getFieldsEvent -= transformer;
        }

        /// <summary>
        /// Gets the depth.
        /// </summary>
        /// <value>The depth.</value>
        public int Depth
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Returns a <see cref="T:System.Data.DataTable"/> that describes the column metadata of the <see cref="T:System.Data.IDataReader"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Data.DataTable"/> that describes the column metadata.
        /// </returns>
        /// <exception cref="T:System.InvalidOperationException">
        /// The <see cref="T:System.Data.IDataReader"/> is closed. 
        ///   </exception>
        public DataTable GetSchemaTable()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is closed.
        /// </summary>
        /// <value><c>true</c> if this instance is closed; otherwise, <c>false</c>.</value>
        public bool IsClosed { get { return _closed; } }

        /// <summary>
        /// Advances the data reader to the next result, when reading the results of batch SQL statements.
        /// </summary>
        /// <returns>
        /// Always false
        /// </returns>
        public bool NextResult() { return false; }

        /// <summary>
        /// Reads this instance.
        /// </summary>
        /// <returns></returns>
        public bool Read() 
        {
            // This check comes before the callback call because Close has already cleared the
            // callback.
            if (_closed) return false;
            foreach (var column in Columns)
            {
                // The columns are reset before every row, so the callback starts from empty
                // columns rather than the previous row's values.
                column.Clear();
            }
            
            
            FieldsDataEventArgs e = new FieldsDataEventArgs();
            e.Columns = Columns;
            // HasData starts false, so a callback that sets nothing ends the reading.
            e.HasData = false;
            _getFieldsEvent(this, e);
            return e.HasData; 
        }

        /// <summary>
        /// Gets the number of records affected.
        /// </summary>
        /// <value>0 for now</value>
        public int RecordsAffected { get { return 0; } }

        #endregion

        #region IDisposable Members
        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // This detaches the subscribers the same way Close does, but leaves IsClosed
            // unchanged.
            if (_getFieldsEvent == null) return;
            foreach (EventHandler<FieldsDataEventArgs> transformer in _getFieldsEvent.GetInvocationList())
                _getFieldsEvent -= transformer;
        }

        #endregion
    }
}

/*
 * Names one property of the data items. It holds the column type and reads that property's value
 * from an item by reflection.
 */
using System;
using System.Diagnostics;

namespace Lanlavik.Data.Totalization.Internal
{
   [DebuggerDisplay("{GetType().FullName} : {Name}")]
   internal class DataTotalColumnInformation : IDataTotalColumnInformation
   {
      #region Champs privées

      private Type _columnType;
      private string _name;

      #endregion

      #region Constructeurs

      /// <summary>
      /// A null or empty name is rejected up front, because GetPropertyValue looks the property up
      /// by this name.
      /// </summary>
      public DataTotalColumnInformation(string name)
      {
         if (string.IsNullOrEmpty(name)) {
            throw new ArgumentNullException("name");
         }
         _name = name;
      }

      #endregion

      #region Implémentation IDataTotalColumnInformation

      public Type ColumnType
      {
         get { return _columnType; }
         internal set { _columnType = value; }
      }

      public string Name
      {
         get { return _name; }
         internal set { _name = value; }
      }

      #endregion

      #region Méthodes publiques

      /// <summary>
      /// Reads the named property from the given object through PropertyUtils and returns whatever
      /// value it outputs.
      /// </summary>
      public object GetPropertyValue(object data)
      {
         object value;
         Reflection.PropertyUtils.GetValueProperty(data, _name, out value);
         return value;
      }
      #endregion
   }
}

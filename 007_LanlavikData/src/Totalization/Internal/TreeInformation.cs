/*
 * Holds the column that groups data into tree levels. It reads each item's grouping value through
 * that column and exposes its property name and owning total.
 */
using System;

namespace Lanlavik.Data.Totalization.Internal
{
   internal class TreeInformation
   {
      #region Variables privées

      private DataTotalBase _ownerDataTotal;
      private DataTotalColumnInformation _columnInfo;

      #endregion

      #region Propriétés publiques/internes

      public DataTotalBase OwnerDataTotal
      {
         get { return _ownerDataTotal; }
         internal set { _ownerDataTotal = value; }
      }

      public DataTotalColumnInformation ColumnInfo
      {
         get { return _columnInfo; }
         protected set { _columnInfo = value; }
      }

      /// <summary>
      /// Reads the name straight from the column, so renaming the column changes it here too.
      /// </summary>
      public string PropertyName
      {
         get { return ColumnInfo.Name; }
      }
      #endregion

      #region Constructeurs

      internal TreeInformation(DataTotalColumnInformation columnInfo)
      {
         // A column is required, because PropertyName and GetPropertyValue both go through it.
         if (columnInfo == null)
         {
            throw new ArgumentNullException("columnInfo");
         }
         _columnInfo = columnInfo;
      }

      #endregion

      #region Méthodes Publiques

      /// <summary>
      /// Goes through the column's reflection read, so the item needs a property with the column's
      /// name.
      /// </summary>
      public object GetPropertyValue(object data)
      {
         return ColumnInfo.GetPropertyValue(data);
      }
      #endregion
   }
}

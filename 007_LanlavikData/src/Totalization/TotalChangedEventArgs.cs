using System;
using System.Collections.Generic;

namespace Lanlavik.Data.Totalization
{
   /// <summary>
   /// Event data for a change of an overall or group total, carrying the total's key, its criteria
   /// path and the value after the change.
   /// </summary>
   public class TotalChangedEventArgs : EventArgs
   {
      private readonly string _totalKey;
      private readonly object _newValue;
      private readonly IList<object> _criterias;

      /// <summary>
      /// The name of the total that has been modified
      /// </summary>
      public string TotalName
      {
         get { return _totalKey; }
      }

      /// <summary>
      /// The new value of the total
      /// </summary>
      public object NewValue
      {
         get { return _newValue; }
      }

      /// <summary>
      /// For group total, the critera for the group
      /// </summary>
      public IList<object> Criterias
      {
         get { return _criterias; }
      }

      internal TotalChangedEventArgs(string totalKey, IList<object> criterias, object newValue)
      {
         _totalKey = totalKey;

         // A null or empty list is stored as null, so Criterias is never an empty list.
         if (criterias != null && criterias.Count > 0)
         {
            _criterias = criterias;
         }

         _newValue = newValue;
      }
   }
}

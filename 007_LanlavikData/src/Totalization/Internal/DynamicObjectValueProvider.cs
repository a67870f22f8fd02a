/*
 * Adapts plain objects to ObjectValueProviderBase so calculators can read column values from any
 * item. DynamicObjectValueProvider reads the named property of its source object, and its delta
 * subclass returns a fixed value for one property. The enumerator walks a non-generic sequence and
 * hands out one provider, re-pointed at each item in turn. Calculators therefore receive a
 * provider per item without a new allocation each step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Lanlavik.Data.Totalization.Internal
{
   /// <summary>
   /// An object value provider that provides values reflecting an underlaying fictive object
   /// Reponsible of getting the value for column informations
   /// </summary>
   internal class DynamicObjectValueProvider : ObjectValueProviderBase
   {
      private object _sourceObject;

      public DynamicObjectValueProvider(object sourceObject)
      {
         _sourceObject = sourceObject;
      }

      public override object GetValue(IDataTotalColumnInformation information)
      {
         // The cast means only DataTotalColumnInformation instances work here; any other
         // implementation raises InvalidCastException.
         return ((DataTotalColumnInformation)information).GetPropertyValue(_sourceObject);
      }

      /// <summary>
      /// Re-points this provider at another object so one instance can serve a whole enumeration.
      /// </summary>
      public virtual void Recycle(object sourceObject)
      {
         _sourceObject = sourceObject;
      }
   }

   /// <summary>
   /// Reads through the source object, except for one property whose value is replaced by a fixed
   /// value.
   /// </summary>
   internal class DynamicObjectValueWithDeltaProvider : DynamicObjectValueProvider
   {
      private readonly string _propertyName;
      private readonly object _overridedValue;

      public DynamicObjectValueWithDeltaProvider(object sourceObject, string propertyName, object overridedValue)
         : base(sourceObject)
      {
         _propertyName = propertyName;
         _overridedValue = overridedValue;
      }

      public override object GetValue(IDataTotalColumnInformation information)
      {
         // Names are matched case-sensitively and ordinally, so only an exact match returns the
         // overriding value.
         if (!string.Equals(information.Name, _propertyName, StringComparison.Ordinal))
         {
            return base.GetValue(information);
         }

         return _overridedValue;
      }

      /// <summary>
      /// The fixed value belongs to one source object, so this provider cannot be re-pointed and
      /// throws instead.
      /// </summary>
      public override void Recycle(object sourceObject)
      {
         throw new NotImplementedException("Impossible de recycler ce type d'objet");
      }
   }

   /// <summary>
   /// Current is the same provider instance after every MoveNext, so a caller must read values
   /// before advancing and must not keep the reference.
   /// </summary>
   internal class DynamicObjectValueProviderEnumerator : IEnumerator<ObjectValueProviderBase>
   {
      private IEnumerator _sourceEnumerator;
      private DynamicObjectValueProvider _provider;

      public DynamicObjectValueProviderEnumerator(IEnumerable source)
      {
         _sourceEnumerator = source.GetEnumerator();
         _provider = null;
      }

      public ObjectValueProviderBase Current { get { return _provider; } }

      public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

      protected virtual void Dispose(bool disposing)
      {
         if (disposing)
         {
            _sourceEnumerator = null;
            _provider = null;
         }
      }

      ~DynamicObjectValueProviderEnumerator() { Dispose(false); }

      object IEnumerator.Current { get { return _provider; } }

      /// <summary>
      /// The first item creates the provider and later items recycle it. At the end Current becomes
      /// null.
      /// </summary>
      public bool MoveNext()
      {
         if (_sourceEnumerator.MoveNext())
         {
            if (_provider == null)
            {
               _provider = new DynamicObjectValueProvider(_sourceEnumerator.Current);
            }
            else
            {
               _provider.Recycle(_sourceEnumerator.Current);
            }

            return true;
         }

         _provider = null;
         return false;
      }

      /// <summary>
      /// Also clears Current. A source enumerator that does not support Reset throws here.
      /// </summary>
      public void Reset()
      {
         _provider = null;
         _sourceEnumerator.Reset();
      }
   }
}

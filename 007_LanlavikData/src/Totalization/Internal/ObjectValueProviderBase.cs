namespace Lanlavik.Data.Totalization.Internal
{
   /// <summary>
   /// Provides method to retrieve information form a iterative object
   /// </summary>
   public abstract class ObjectValueProviderBase
   {
      #region Constructeurs

      protected ObjectValueProviderBase() { }

      #endregion

      #region Méthodes abstraites publiques

      /// <summary>
      /// Returns the column's value for the current item. It may be null, which sums treat as no
      /// value.
      /// </summary>
      public abstract object GetValue(IDataTotalColumnInformation information);

      #endregion
   }
}

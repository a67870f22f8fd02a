using System;
using Lanlavik.Data;

namespace Lanlavik.Data
{
    /// <summary>
    /// Provides helper for BusinessResult creation.
    /// </summary>
    public static class BusinessResultHelper
    {
        /// <summary>
        /// Creates a <see cref="SimpleBusinessResultV2"/> from the specified <see cref="BusinessResult"/>.
        /// </summary>
        /// <param name="businessResultSource">BusinessResult from which the SimpleBusinessResult will be created.</param>
        /// <param name="violationError"></param>
        /// <returns>A <see cref="SimpleBusinessResultV2"/>.</returns>
        public static SimpleBusinessResultV2 CreateFrom(BusinessResult businessResultSource, int violationError)
        {
            Requires.NotNull(businessResultSource, "businessResultSource");
            SimpleBusinessResultV2 simpleBusinessResult = new SimpleBusinessResultV2();

            FillSimpleBusinessResultV2(businessResultSource, violationError, simpleBusinessResult);

            return simpleBusinessResult;
        }

        /// <summary>
        /// Creates a <see cref="BusinessResult"/> from the specified <see cref="SimpleBusinessResultV2"/>.
        /// </summary>
        /// <param name="simpleBusinessResultSource">SimpleBusinessResultV2 from which the BusinessResult will be created.</param>
        /// <param name="violationError"></param>
        /// <returns>A <see cref="BusinessResult"/>.</returns>
        public static BusinessResult CreateFrom(SimpleBusinessResultV2 simpleBusinessResultSource, int violationError)
        {
            Requires.NotNull(simpleBusinessResultSource, "simpleBusinessResultSource");
            BusinessResult businessResult = new BusinessResult();

            FillBusinessResult(simpleBusinessResultSource, violationError, businessResult);

            return businessResult;
        }
        
        /// <summary>
        /// Creates a <see cref="SimpleBusinessResultV2"/> from the specified <see cref="BusinessResult"/> of generic type <typeparamref name="T"/>.
        /// </summary>
        /// <param name="businessResultSource">BusinessResult from which the SimpleBusinessResult will be created.</param>
        /// <param name="violationError"></param>
        /// <returns>A <see cref="SimpleBusinessResultV2"/> of generic type <typeparamref name="T"/>.</returns>
        public static SimpleBusinessResultV2<T> CreateFrom<T>(BusinessResult<T> businessResultSource, int violationError)
        {
            Requires.NotNull(businessResultSource, "businessResultSource");
            SimpleBusinessResultV2<T> simpleBusinessResult = new SimpleBusinessResultV2<T>();

            FillSimpleBusinessResultV2(businessResultSource, violationError, simpleBusinessResult);

            simpleBusinessResult.Value = businessResultSource.Value;

            return simpleBusinessResult;
        }

        /// <summary>
        /// Creates a <see cref="BusinessResult"/> from the specified <see cref="SimpleBusinessResultV2"/> of generic type <typeparamref name="T"/>.
        /// </summary>
        /// <param name="simpleBusinessResultSource">SimpleBusinessResultV2 from which the BusinessResult will be created.</param>
        /// <param name="violationError"></param>
        /// <returns>A <see cref="BusinessResult"/> of generic type <typeparamref name="T"/>.</returns>
        public static BusinessResult<T> CreateFrom<T>(SimpleBusinessResultV2<T> simpleBusinessResultSource, int violationError)
        {
            Requires.NotNull(simpleBusinessResultSource, "simpleBusinessResultSource");
            BusinessResult<T> businessResult = new BusinessResult<T>();

            FillBusinessResult(simpleBusinessResultSource, violationError, businessResult);
            businessResult.Value = simpleBusinessResultSource.Value;

            return businessResult;
        }

        /// <summary>
        /// Creates a <see cref="BusinessResult"/> of generic type <typeparamref name="TDestination"/>
        /// from the specified <see cref="SimpleBusinessResultV2"/> of generic type <typeparamref name="TSource"/>.
        /// </summary>
        /// <param name="simpleBusinessResultSource">SimpleBusinessResultV2 from which the BusinessResult will be created.</param>
        /// <param name="sourceToDestinationAdapter">Function that will adapt the value of <typeparamref name="TSource"/> type to
        /// a value of <typeparamref name="TDestination"/> type.</param>
        /// <param name="violationError"></param>
        /// <typeparam name="TDestination">Generic type of the result.</typeparam>
        /// <typeparam name="TSource">Generic type of the returned value of <see cref="SimpleBusinessResultV2"/>.</typeparam>
        /// <returns>A <see cref="BusinessResult"/> of generic type <typeparamref name="TDestination"/>.</returns>
        public static BusinessResult<TDestination> CreateFrom<TDestination, TSource>(SimpleBusinessResultV2<TSource> simpleBusinessResultSource, Func<TSource, TDestination> sourceToDestinationAdapter, int violationError)
        {
            Requires.NotNull(simpleBusinessResultSource, "simpleBusinessResultSource");
            Requires.NotNull(sourceToDestinationAdapter, "sourceToDestinationAdapter");
            BusinessResult<TDestination> businessResult = new BusinessResult<TDestination>();

            FillBusinessResult(simpleBusinessResultSource, violationError, businessResult);
            businessResult.Value = sourceToDestinationAdapter(simpleBusinessResultSource.Value);

            return businessResult;
        }

        /// <summary>
        /// Creates a <see cref="SimpleBusinessResultV2"/> of generic type <typeparamref name="TDestination"/>
        /// from the specified <see cref="BusinessResult"/> of generic type <typeparamref name="TSource"/>.
        /// </summary>
        /// <param name="businessResultSource">BusinessResult from which the SimpleBusinessResult will be created.</param>
        /// <param name="sourceToDestinationAdapter">Function that will adapt the value of <typeparamref name="TSource"/> type to
        /// a value of <typeparamref name="TDestination"/> type.</param>
        /// <param name="violationError"></param>
        /// <typeparam name="TDestination">Generic type of the returned vlaue of <see cref="SimpleBusinessResultV2"/>.</typeparam>
        /// <typeparam name="TSource">Generic type of the BusinessResult.</typeparam>
        /// <returns>A <see cref="SimpleBusinessResultV2"/> of generic type <typeparamref name="TDestination"/>.</returns>
        public static SimpleBusinessResultV2<TDestination> CreateFrom<TDestination, TSource>(BusinessResult<TSource> businessResultSource, Func<TSource, TDestination> sourceToDestinationAdapter, int violationError)
        {
            Requires.NotNull(businessResultSource, "businessResultSource");
            Requires.NotNull(sourceToDestinationAdapter, "sourceToDestinationAdapter");
            SimpleBusinessResultV2<TDestination> simpleBusinessResult = new SimpleBusinessResultV2<TDestination>();

            FillSimpleBusinessResultV2(businessResultSource, violationError, simpleBusinessResult);
            simpleBusinessResult.Value = sourceToDestinationAdapter(businessResultSource.Value);

            return simpleBusinessResult;
        }

        internal static void FillSimpleBusinessResultV2(BusinessResult from, int violationError, SimpleBusinessResultV2 to)
        {
            // Both entity-attached and top-level violations are flattened, losing their paths and
            // entity context.
            BusinessViolationCollection errors = from.AllViolations();
            if (errors != null)
            {
                foreach (Lanlavik.Data.Internal.BusinessViolation error in errors)
                {
                    // Each violation's own ErrorKind is replaced by violationError, and every
                    // level other than Error is mapped to Warning.
                    to.Violations.Add(new SimpleViolationV2() { Level = (error.Level == BusinessViolationLevel.Error) ? SimpleViolationLevelV2.Error : SimpleViolationLevelV2.Warning, Message = error.Message, ErrorKind = violationError });
                }
            }
        }

        internal static void FillBusinessResult(SimpleBusinessResultV2 from, int violationError, BusinessResult to)
        {
            foreach (SimpleViolationV2 error in from.Violations)
            {
                // Rebuilt violations have no entity key and an empty string argument, so the
                // flattened paths cannot be restored; each gets violationError as its kind.
                to.Violations.Add(new Lanlavik.Data.Internal.BusinessViolation(violationError, error.Message, (EntityKey)null, "", (error.Level == SimpleViolationLevelV2.Error) ? BusinessViolationLevel.Error : BusinessViolationLevel.Warning, Lanlavik.Data.Internal.ResourceTypes.Application, null));
            }
        }
    }
}

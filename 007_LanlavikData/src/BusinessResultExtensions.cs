namespace Lanlavik.Data
{
    public static class BusinessResultExtensions
    {
        // Méthodes d'extensions de SimpleBusinessResultV2

        /// <summary>
        /// Méthode d'extension fusionant un BusinessResult avec un SimpleBusinessResultV2
        /// en ne conservant que les <see cref="BusinessViolation"> et <see cref="SimpleBusinessViolationV2"/>
        /// de type <see cref="BusinessViolationLevel.Error"/> dont la <see cref="BusinessErrorKind.Value"> correspond à violationError
        /// </summary>
        /// <param name="simpleBusinessResult">Le <see cref="SimpleBusinessResultV2"/> auquel fusionner violations responsables.</param>
        /// <param name="brToMerge">Le <see cref="BusinessResult"/> dans lequel récupérer <see cref="BusinessViolation">.</param>
        /// <param name="violationError">L'éventuel <see cref="BusinessErrorKind"> des <see cref="BusinessViolation"> à fusioner.</param>
        public static void Merge(this SimpleBusinessResultV2 simpleBusinessResult, BusinessResult brToMerge, int violationError)
        {
            // Only Error-level violations whose kind value equals violationError are copied from
            // brToMerge into simpleBusinessResult.
            BusinessResultHelper.FillSimpleBusinessResultV2(brToMerge, violationError, simpleBusinessResult);
        }

        // Méthodes d'extensions de BusinessResult

        /// <summary>
        /// Méthode d'extension fusionant un BusinessResult avec un SimpleBusinessResultV2
        /// en ajoutant un <see cref="SimpleBusinessViolationV2"/> par <see cref="BusinessViolation"/>
        /// de type <see cref="BusinessViolationLevel.Error"/> dont la <see cref="BusinessErrorKind.Value"> correspond à violationError
        /// </summary>
        /// <param name="businessResult">Le <see cref="BusinessResult"/> dans lequel fusionner les <see cref="SimpleBusinessViolationV2">.</param>
        /// <param name="simpleBusinessResultToMerge">Le <see cref="SimpleBusinessResultV2"/> à fusionner.</param>
        /// <param name="violationError">L'éventuel <see cref="BusinessErrorKind"> du <see cref="BusinessViolation"> à ajouter.</param>
        public static void Merge(this BusinessResult businessResult, SimpleBusinessResultV2 simpleBusinessResultToMerge, int violationError)
        {
            // The direction is reversed: the simple result is copied into businessResult, one
            // violation for each matching entry.
            BusinessResultHelper.FillBusinessResult(simpleBusinessResultToMerge, violationError, businessResult);
        }
    }
}

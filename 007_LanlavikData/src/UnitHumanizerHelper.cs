using System;
using System.Globalization;
using Lanlavik;

namespace Lanlavik.Data
{
    /// <summary>
    /// Classe d'aide à l'humanisation des unités
    /// </summary>
    public static class UnitHumanizerHelper
    {
        /// <summary>
        /// Index in this array is the number of divisions performed, so a value needing more than
        /// eight divisions would run past the end and throw IndexOutOfRangeException.
        /// </summary>
        private static readonly string[] Units = { "", "K", "M", "G", "T", "P", "E", "Z", "Y" };

        /// <summary>
        /// Convertit l'unité en une valeur plus lisible
        /// </summary>
        /// <param name="value">Valeur à convertir (exprimée dans la plus petite unité connue)</param>
        /// <param name="unit">Unité de la valeur</param>
        /// <param name="culture">Culture pour la conversion se fasse en toute sécurité</param>
        /// <returns>Valeur plus élevée humanisée</returns>
        public static string OptimizeValue(Object value, UnitHumanizer unit, CultureInfo culture)
        {
            return OptimizeValues(value, 0, unit, culture);
        }

        /// <summary>
        /// Convertit les unités en des valeurs plus lisibles
        /// </summary>
        /// <param name="firstValue">Première valeur à convertir (exprimée dans la plus petite unité connue)</param>
        /// <param name="secondValue">Deuxième valeur à convertir  (exprimée dans la plus petite unité connue) - Non requis</param>
        /// <param name="unit">Unité de la valeur</param>
        /// <param name="culture">Culture pour la conversion se fasse en toute sécurité </param>
        /// <returns>Valeurs plus élevées humanisées</returns>
        public static string OptimizeValues(Object firstValue, Object secondValue, UnitHumanizer unit, CultureInfo culture)
        {
            // A null second value leaves this at 0, which the loop below treats as "no second
            // value" and ignores.
            Double firstInternalValue = 0;
            Double secondInternalValue = 0;
            int unitDivider = 0;
            String unitString = String.Empty;
            bool performConvertion = true;

            if (firstValue != null && !(firstValue is Double))
            {
                // Non-double values go through their string form and are parsed with the given
                // culture, so an int, a decimal or a string all work, but text that does not parse
                // throws FormatException.
                firstInternalValue = Double.Parse(firstValue.ToString(), culture);
            }
            else if (firstValue != null)
            {
                firstInternalValue = (Double)firstValue;
            }
            else
            {
                // Only a null first value blocks conversion; a null second value is allowed.
                performConvertion = false;
            }

            if (secondValue != null && !(secondValue is Double))
            {
                secondInternalValue = Double.Parse(secondValue.ToString(), culture);
            }
            else if (secondValue != null)
            {
                secondInternalValue = (Double)secondValue;
            }

            if (performConvertion)
            {
                unitDivider = 0;

                int multipleOfUnit = GetMultipleOfUnit(unit);

                // Divides while the first value exceeds 1000 in absolute value; when a nonzero
                // second value is given it must also stay above 98% of the multiple, so both
                // values end up in the same unit. Example with bytes: 1536000 gives 1500 then
                // 1.46, printed "1.46 MB".
                while (System.Math.Abs(firstInternalValue) > 1000
                    && (secondInternalValue == 0 || System.Math.Abs(secondInternalValue) > multipleOfUnit * 0.98))
                {
                    firstInternalValue /= multipleOfUnit;
                    secondInternalValue /= multipleOfUnit;
                    unitDivider += 1;
                }
                unitString = GetUnitOfCulture(unit, culture);
                // Only the first value is printed; the second only limits how far the scaling
                // goes.
                return String.Format(culture, "{0} {1}{2}", Lanlavik.Math.Round(Lanlavik.Math.RoundKind.Normal, firstInternalValue, 2), Units[unitDivider], unitString);
            }
            else
            {
                // Reached only when the first value is null.
                throw new ArgumentException("The value(s) to convert is(are) incorrect(s).", nameof(firstValue));
            }
        }

        /// <summary>
        /// Obtient la chaîne de l'unité en fonction de la culture et de l'unité
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public static String GetUnitOfCulture(UnitHumanizer unit, CultureInfo culture)
        {
            String unitString = String.Empty;
            if (unit == UnitHumanizer.DataStorageUnit || unit == UnitHumanizer.ElectronicSpeedUnit)
            {
                // Only an exact match with the fr-FR culture gives "o" (octet); every other
                // culture, including other French ones, gets "B".
                if (culture.Equals(CultureInfo.GetCultureInfoByIetfLanguageTag("fr-FR")))
                {
                    unitString = "o";
                }
                else
                {
                    unitString = "B";
                }
                if (unit == UnitHumanizer.ElectronicSpeedUnit)
                {
                    unitString += "/s";
                }
            }
            return unitString;
        }

        /// <summary>
        /// Obtient le multiple de l'unité
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <returns></returns>
        public static Int32 GetMultipleOfUnit(UnitHumanizer unit)
        {
            // 1000 for plain quantities; storage and speed units scale by 1024.
            int multipleOfUnit = 1000;
            if (unit == UnitHumanizer.DataStorageUnit || unit == UnitHumanizer.ElectronicSpeedUnit)
            {
                multipleOfUnit = 1024;
            }
            return multipleOfUnit;
        }
    }
}

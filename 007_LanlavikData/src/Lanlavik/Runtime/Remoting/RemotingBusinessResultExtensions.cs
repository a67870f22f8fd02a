/*
 * Copies each violation of a remoting result into a business result, keeping its error kind and
 * message and mapping its level to a warning or an error.
 */
using System;
using Lanlavik.Data;

namespace Lanlavik.Runtime.Remoting
{
    public static class RemotingBusinessResultExtensions
    {
        /// <summary>
        /// Méthode d'extension sur RemotingBusinessResult permettant de fusioner deux RemotingBusinessResult.
        /// </summary>
        /// <param name="businessResult">Le BusinessResult.</param>
        /// <param name="remotingBRToMerge">Le RemotingBusinessResult à fusioner au businessResult.</param>
        public static void Merge(this BusinessResult businessResult, RemotingBusinessResult remotingBRToMerge)
        {
            // A null target throws, while a null source merges nothing.
            if (businessResult == null)
                throw new ArgumentNullException("businessResult");

            if (remotingBRToMerge != null)
            {
                foreach (var violation in remotingBRToMerge.Violations)
                {
                    // Violations are added in the order of the source.
                    switch (violation.Level)
                    {
                        case RemotingBusinessViolationLevel.Warning:
                            businessResult.AddWarning(violation.ErrorKind, violation.Message);
                            break;
                        case RemotingBusinessViolationLevel.Error:
                            businessResult.AddError(violation.ErrorKind, violation.Message);
                            break;
                        // Any other level throws NotImplementedException after the earlier
                        // violations have already been copied, so the merge can be left partial.
                        default:
                            throw new NotImplementedException();
                    }
                }
            }
        }
    }
}

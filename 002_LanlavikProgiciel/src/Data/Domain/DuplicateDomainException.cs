/*
 * Exception carrying a domain id that was found in more than one database, together with the
 * locations involved. Message is rebuilt from those two properties on each read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace Lanlavik.Progiciel.Data.Domain
{
    [Serializable]
    public class DuplicateDomainException : System.Exception
    {
        public DuplicateDomainException(int duplicatedDomainId, IEnumerable<DomainLocation> databaseList)
        {
            DuplicatedDomainId = duplicatedDomainId;
            DataBaseList = databaseList;
        }

        public int DuplicatedDomainId
        {
            get;
            private set;
        }

        public IEnumerable<DomainLocation> DataBaseList
        {
            get;
            private set;
        }

        public override string Message
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                if (DataBaseList != null)
                {
                    // Each location adds " Base : name " to the text, so databases A and B give "
                    // Base : A  Base : B " inside the parentheses.
                    foreach (DomainLocation location in DataBaseList)
                    {
                        builder.Append(" Base : ");
                        builder.Append(location.DataBaseName);
                        builder.Append(" ");
                    }
                }

                // With a null list the parentheses are left empty.
                return string.Format(CultureInfo.InvariantCulture,
                                     "Duplicate DomainId {0} : the same domain was found in multiple databases ({1})",
                                     DuplicatedDomainId.ToString(CultureInfo.InvariantCulture), builder.ToString());
            }
        }
    }
}

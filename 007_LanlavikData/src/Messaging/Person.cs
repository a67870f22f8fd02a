using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Classe de base des personnes utilisées dans la messagerie.
    /// </summary>
    public class Person : MessageUserBase
    {
        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        public String FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        public String LastName { get; set; }

        /// <summary>
        /// Gets le nom complet.
        /// </summary>
        public String Name
        {
            get
            {
                // With both names empty this gives a single space, which the Label getter treats
                // as blank.
                return String.Format(CultureInfo.CurrentCulture, "{0} {1}", FirstName, LastName);
            }
        }

        /// <summary>
        /// Gets or sets the mail.
        /// </summary>
        public String Mail { get; set; }

        /// <summary>
        /// Gets or sets le nom de la ville.
        /// </summary>
        public string CityName { get; set; }

        /// <summary>
        /// Gets or sets le code de la ville.
        /// </summary>
        public string CityCode { get; set; }

        /// <summary>
        /// Gets or sets le pays de la ville.
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the E mail.
        /// </summary>
        public String EMail { get; set; }

        /// <summary>
        /// Gets or sets the mobile number.
        /// </summary>
        public String MobileNumber { get; set; }

        /// <summary>
        /// Gets or sets the call fax.
        /// </summary>
        public String CallFax { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        public override string Label
        {
            get
            {
                String returned;
                // A custom label wins only when it holds more than white space; otherwise the
                // label is worked out from the name and the e-mail.
                if (!string.IsNullOrWhiteSpace(_label))
                {
                    returned = _label;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(this.Name))
                    {
                        returned = String.Format(CultureInfo.CurrentCulture, "{0}<{1}>", this.Name, this.EMail);
                    }
                    else
                    {
                        // With no name the label is just the e-mail, which may be empty.
                        returned = this.EMail;
                    }
                }
                return returned;
            }
            set
            {
                _label = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Person"/> class.
        /// </summary>
        public Person()
        {
            // Every field starts as an empty string, so Name and Label never have to cope with
            // null names.
            FirstName = String.Empty;
            LastName = String.Empty;
            Mail = String.Empty;
            CityName = String.Empty;
            CityCode = String.Empty;
            Country = String.Empty;
            EMail = String.Empty;
            MobileNumber = String.Empty;
            CallFax = String.Empty;
        }

#region Fields
        /// <summary>
        /// Label personnalisé du destinataire.
        /// </summary>
        string _label;

#endregion
    }
}

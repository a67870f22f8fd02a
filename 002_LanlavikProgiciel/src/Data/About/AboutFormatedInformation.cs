using System;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Text;

namespace Lanlavik.Progiciel.Data.About
{
	/// <summary>
	/// A formated about informations.
	/// </summary>
	[DataContract]
	public class AboutFormatedInformation
	{
		/// <summary>
		/// The serialized names differ from the field names; renaming these breaks existing
		/// serialized payloads.
		/// </summary>
		[DataMember(Name = "AdditionalInformations")]
		private Collection<ApplicationInformationElement> _applicationAdditionalInformation;
		[DataMember(Name = "Copyrights")]
		private Collection<string> _copyrights;


		/// <summary>
		/// Titre court de l'application
		/// </summary>
		/// <value>Column [ApplicationShortTitle]°.</value>
		[DataMember]
		public string ApplicationShortTitle
		{
			// The field starts as an empty string, but the constructor overwrites it with its
			// argument, which may be null.
			get { return _applicationShortTitle; }
			set { _applicationShortTitle = value; }
		}
		/// <summary>
		/// ApplicationShortTitle.
		/// </summary>
		private string _applicationShortTitle = string.Empty;

		/// <summary>
		/// Construit une instance utilisant l'application spécifiée. L'application doit d'abord avoir été spécifiée.
		/// </summary>
		/// <param name="applicationShortTitle">Titre court de l'application</param>
		public AboutFormatedInformation(string applicationShortTitle)
		{
			_applicationShortTitle = applicationShortTitle;
			// Both collections are created only here, so the getters and Add methods rely on the
			// constructor having run.
			_applicationAdditionalInformation = new Collection<ApplicationInformationElement>();
			_copyrights = new Collection<string>();
		}

		#region Propriétés Title

        /// <summary>
        /// Gets or sets the window title.
        /// </summary>
        /// <value>The window title.</value>
        [DataMember]
        public string WindowTitle { get; internal set; }

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		[DataMember]
		public string ApplicationTitle { get; internal set; }

		/// <summary>
		/// Gets or sets the version.
		/// </summary>
		/// <value>The version.</value>
		[DataMember]
		public string ApplicationVersion { get; internal set; }

		/// <summary>
		/// Gets or sets the application revision.
		/// </summary>
		/// <value>The application revision.</value>
		[DataMember]
		public string ApplicationRevision { get; internal set; }

		/// <summary>
		/// Gets or sets the user log on.
		/// </summary>
		/// <value>The user log on.</value>
		[DataMember]
		public string UserLogOn { get; internal set; }

		/// <summary>
		/// Gets the copyrights.
		/// </summary>
		/// <value>The copyrights.</value>
		public Collection<string> Copyrights
		{
			// The live collection is returned, so callers can add to it directly and skip the
			// empty-value filter in AddCopyright.
			get { return _copyrights; }
		}

		/// <summary>
		/// Gets the application additional informations.
		/// </summary>
		/// <value>The application additional informations.</value>
		public System.Collections.Generic.IEnumerable<ApplicationInformationElement> ApplicationAdditionalInformation
		{
			// Exposed as IEnumerable so callers can only add through
			// AddApplicationInformationElement and its filter.
			get { return _applicationAdditionalInformation; }
		}



		#endregion

        /// <summary>
        /// Adds the application information element.
        /// </summary>
        /// <param name="applicationInformationElement">The element.</param>
        public void AddApplicationInformationElement(ApplicationInformationElement applicationInformationElement)
        {
            // Elements that are null or have an empty Info are dropped silently; an empty Label is
            // accepted.
            if (applicationInformationElement != null && !string.IsNullOrEmpty(applicationInformationElement.Info))
            {
                _applicationAdditionalInformation.Add(applicationInformationElement);
            }
        }

        /// <summary>
        /// Adds the copyright.
        /// </summary>
        /// <param name="value">The value.</param>
        public void AddCopyright(string value)
        {
            if(!string.IsNullOrEmpty(value))
            {
                _copyrights.Add(value);
            }
        }
	}

    /// <summary>
    /// ApplicationInformationElement.
    /// </summary>
    public class ApplicationInformationElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationInformationElement"/> class.
        /// </summary>
        public ApplicationInformationElement()
        {
        }

        private string _label;
        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        private string _info;
        public string Info
        {
            get { return _info; }
            set { _info = value; }
        }

	    /// <summary>
	    /// description.
	    /// </summary>
	    /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
	    {
		    // The " : " separator is always written, so a missing label gives " : info" and a
		    // missing info gives "label : ".
		    StringBuilder field = new StringBuilder();
		    if (!string.IsNullOrEmpty(Label))
		    {
			    field.Append(Translate(Label));

		    }
		    field.Append(" : ");
			if (!string.IsNullOrEmpty(Info))
			{
				field.Append(Translate(Info));
			}

	        return field.ToString();
        }

        private static string Translate(string value)
        {
            // Framework resources are tried first; when the lookup returns the input unchanged it
            // counts as not found and application resources are used instead.
            var translationResult = FrameworkResources.Instance.GetStringByLanguage(value, CultureInfo.CurrentUICulture);
            // Ordinal comparison, because an exact match is the only signal that the lookup found
            // nothing.
            if (string.Equals(translationResult, value, StringComparison.Ordinal))
            {
                translationResult = ApplicationResources.Instance.GetStringByLanguage(value, CultureInfo.CurrentUICulture);
            }
            return translationResult;
        }
    }
}

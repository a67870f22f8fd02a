using System;
using Limilabs.Mail.Appointments;
using Limilabs.Mail.Headers;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.MIME
{
    /// <summary>
    /// Represents calendar associated with the message - it is also known as an appontment or
    /// entry. Utilizes the iCalendar standard.
    /// </summary>
    [Serializable]
    public class MimeCalendar : MimeText
    {
        #region Fields (1) 

        private Appointment _appointment;

        #endregion Fields 

        #region Constructors (1) 

        internal MimeCalendar(HeaderCollection headers)
            : base(headers)
        {
            
        }

        #endregion Constructors 

        #region Methods (4) 

        internal Appointment GetAppointment()
        {
            // The appointment is parsed once and cached, so later changes to Text are not
            // reflected in the returned object.
            return _appointment ?? (_appointment = new AppointmentParser(Encoding).Parse(Text));
        }

        internal void SetAppointment(Appointment appointment)
        {
            Argument.IsNotNull(appointment, "appointment");
            _appointment = appointment;

            // Text is regenerated from the appointment so the cached object and the body stay
            // consistent.
            Text = appointment.RenderFinal();
        }

        #endregion Methods 

        #region Properties (2) 

        /// <summary>
        /// Gets or sets the content type method.
        /// Eg. text/calendar; charset="utf-8"; method=REQUEST.
        /// </summary>
        /// <value>The type of the content.</value>
        public string ContentTypeMethod
        {
            get
            {
                // Holds the iCalendar method parameter, for example REQUEST, that clients use to
                // decide how to treat the invitation.
                return ContentTypeHeader["method"];
            }
            set
            {
                ContentTypeHeader["method"] = value;
            }
        }

        protected override void ChooseContentType(string fileName)
        {
            // Always text/calendar, whatever the file name's extension.
            ContentType = ContentType.TextCalendar;
        } 

        #endregion Properties 
    }
}

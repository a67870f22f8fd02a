/*
 * Builds a calendar part from a TNEF meeting message. For an appointment, it fills one event with
 * a UID, start, end, location and summary read from the message's MAPI properties, and chooses the
 * calendar method from the message class. Any other message yields an empty list, so the result is
 * never null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.IO;
using Limilabs.Mail.Appointments;
using Limilabs.Mail.Tnef;
using Limilabs.Mail.Tnef.Attributes;
using Limilabs.Mail.Tnef.Mapi;
using Limilabs.Mail.Tnef.Mapi.Values;

namespace Limilabs.Mail.MIME
{
    class TnefToVCalendarConverter
    {
        readonly TnefMessage _message;

        public TnefToVCalendarConverter(TnefMessage message)
        {
            Argument.IsNotNull(message, "message");
            _message = message;
        }

        public List<MimeCalendar> ExtractAppointments()
        {
            if (!_message.IsAppointment)
                return new List<MimeCalendar>();

            var appointment = new Appointment();
            // Appends " Tnef Converter" to whatever ProductId the new Appointment starts with.
            appointment.ProductId += " Tnef Converter";
            var e = appointment.AddEvent();
            MapiAttribute mapi = _message.GetMapiProps();


            // The UID comes from a binary named property read as a GlobalObjectIdBlob, whose
            // vCalUid text becomes the event UID.
            var uidStream = mapi.FirstValueForProperty<BinaryMapiValue>
                (new Guid("6ed8da90-450b-101b-98da-00aa003f1305"), 3);
            var globalID = new GlobalObjectIdBlob();
            globalID.Read(new BinaryReader(new MemoryStream(uidStream.Data)));

            string uID = globalID.vCalUid;
            e.UID = uID;

            appointment.Method = CreateMethod(_message.MessageClass, e);


            // Start and end are taken from the start and end date properties exactly as stored.
            e.Start = mapi.FirstValueForProperty<SysTimeMapiValue>(
                MapiPropertyID.PR_START_DATE).Value;

            e.End = mapi.FirstValueForProperty<SysTimeMapiValue>(
                MapiPropertyID.PR_END_DATE).Value;


            mapi.FirstValueForProperty<ITextMapiValue>
                (new Guid("6ed8da90-450b-101b-98da-00aa003f1305"), 2);

            // The location is a text named property, decoded with the message's own encoding.
            var location = mapi.FirstValueForProperty<ITextMapiValue>
                (new Guid("00062002-0000-0000-c000-000000000046"), 0x8208);
            e.Location = location.GetText(_message.GetEncoding());

            // The summary is the message's conversation topic.
            e.Summary = _message.GetConversationTopic();

            // Returns exactly one calendar part, created through MimeFactory.
            return new List<MimeCalendar> {new MimeFactory().CreateMimeCalendar(appointment)};
        }

        /// <summary>
        /// This can be the meeting update, response to the update, cancellation 
        /// or some other response.
        /// Once we get a MessageClass which indicates one of those, we will 
        /// look at other meta properties to find out what is this all about 
        /// and based on this is we'll create VEVENT.
        /// URL: http://msdn.microsoft.com/en-us/library/ee202455.aspx
        /// </summary>
        /// <param name="messageClass">MessageClass from tnef</param>
        /// <param name="e">Event</param>
        Method CreateMethod(string messageClass, Event e)
        {
            // The request and cancel classes map directly. The three response classes become
            // Reply, and each sets an accepted, declined or tentative status on the event's
            // participants. Any other class, including null, falls through to Request.
            switch (messageClass)
            {
                case "IPM.Microsoft Schedule.MtgReq":
                    return Method.Request;
                case "IPM.Microsoft Schedule.MtgCncl":
                    return Method.Cancel;
                case "IPM.Microsoft Schedule.MtgRespP":
                    e.Participants.ForEach(x => x.Status = 
                        ParticipationStatus.Accepted);
                    return Method.Reply;
                case "IPM.Microsoft Schedule.MtgRespN":
                    e.Participants.ForEach(x => x.Status = 
                        ParticipationStatus.Declined);
                    return Method.Reply;
                case "IPM.Microsoft Schedule.MtgRespA":
                    e.Participants.ForEach(x => x.Status = 
                        ParticipationStatus.Tentative);
                    return Method.Reply;
            }
            return Method.Request;
        }
    }
}

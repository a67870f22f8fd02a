/*
 * Represents a calendar object holding events and time zones, and builds the follow-up calendars
 * for cancelling, updating, countering, accepting or declining. Rendering writes the calendar
 * headers, then every time zone, then every event; parsing reads the same headers and extracts
 * nested VEVENT and VTIMEZONE blocks into new child objects. Cancel, Update and Counter build
 * fresh calendars that reuse this calendar's time-zone objects and transform each event, while
 * Accept and Decline start from a copy made by the copy constructor.
 */
using System;
using System.Collections.Generic;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.Appointments
{
    [Serializable]
    public class Appointment : BasePdiEntity
    {
        // Vcalendar
        public Method Method { get; set; }
        public string ProductId { get; set; }
        public string Version { get; set; }
        public List<Event> Events { get; private set; }
        public List<VTimeZone> TimeZones { get; private set; }

        /// <summary>
        /// First event, or null when the list is empty; TimeZone below works the same way.
        /// </summary>
        public Event Event { get { return Events.Count == 0 ? null : Events[0]; } }
        public VTimeZone TimeZone { get { return TimeZones.Count == 0 ? null : TimeZones[0]; } }

        /// <summary>
        /// A new calendar is a request with empty event and time-zone lists.
        /// </summary>
        public Appointment() : base("VCALENDAR")
        {
            Events = new List<Event>();
            TimeZones = new List<VTimeZone>();
            Method = Method.Request;
            ProductId = "Mail.dll";
            Version = "2.0";
        }

        /// <summary>
        /// Copies Method and builds a new VTimeZone and Event from each source child; ProductId and
        /// Version keep the defaults set by this().
        /// </summary>
        internal Appointment(Appointment source) : this()
        {
            Method = source.Method;
            source.TimeZones.ForEach(x => AddTimeZone(new VTimeZone(x)));
            source.Events.ForEach(x => AddEvent(new Event(x)));
        }

        internal override void RenderContent(List<string> writer)
        {
            base.RenderContent(writer);
            TimeZones.ForEach(x => x.RenderOn(writer));
            Events.ForEach(x => x.RenderOn(writer));
        }

        internal override void RenderOn(List<PdiHeader> headers)
        {
            if (Method != null)
                headers.Add(new PdiHeader("METHOD", Method.Name));
            
            headers.Add(new PdiHeader("PRODID", ProductId));
            headers.Add(new PdiHeader("VERSION", Version));
        }

        internal override void ParseInternal(List<PdiHeader> headers)
        {
            PdiHeaderListWrapper pdiHeaders = new PdiHeaderListWrapper(headers);
            PdiHeader method = pdiHeaders.GetHeader("METHOD");
            // A missing METHOD header leaves Method null, and RenderOn then omits that header.
            Method = method == null ? null : new Method(method.Value);
            ProductId = pdiHeaders.GetValue("PRODID");
            Version = pdiHeaders.GetValue("VERSION");

            // Extracted events and zones are appended to the existing lists, so parsing into a
            // calendar that already has children adds to them.
            CreateEvents(pdiHeaders);
            CreateTimeZones(pdiHeaders);
        }

        private void CreateEvents(PdiHeaderListWrapper pdiHeaders)
        {
            List<List<PdiHeader>> events = pdiHeaders.Extract("VEVENT");
            foreach(List<PdiHeader> eventHeaders in events)
            {
                Event newEvent = AddEvent();
                newEvent.Parse(eventHeaders);
            }
        }

        private void CreateTimeZones(PdiHeaderListWrapper pdiHeaders)
        {
            List<List<PdiHeader>> timeZones = pdiHeaders.Extract("VTIMEZONE");
            foreach(List<PdiHeader> zoneHeaders in timeZones)
            {
                VTimeZone newTimeZone = AddTimeZone();
                newTimeZone.Parse(zoneHeaders);
            }
        }

        /// <summary>
        /// Creates an empty event, appends it to Events and returns it for the caller to fill in.
        /// </summary>
        public Event AddEvent()
        {
            Event newEvent = new Event();
            AddEvent(newEvent);
            return newEvent;
        }

        public void AddEvent(Event newEvent)
        {
            Events.Add(newEvent);
        }

        public VTimeZone AddTimeZone()
        {
            VTimeZone newTimeZone = new VTimeZone();
            AddTimeZone(newTimeZone);
            return newTimeZone;
        }

        public void AddTimeZone(VTimeZone timeZone)
        {
            TimeZones.Add(timeZone);
        }

        /// <summary>
        /// The cancellation holds the same VTimeZone instances as this calendar, so a change to a
        /// zone shows in both; each event is replaced by the result of its Cancel.
        /// </summary>
        public Appointment Cancel()
        {
            Appointment cancel = new Appointment();
            cancel.Method = Method.Cancel;
            TimeZones.ForEach(cancel.AddTimeZone);
            Events.ForEach(x => cancel.AddEvent(x.Cancel()));
            return cancel;
        }

        public Appointment Update()
        {
            Appointment update = new Appointment();
            update.Method = Method.Request;
            TimeZones.ForEach(update.AddTimeZone);
            Events.ForEach(x => update.AddEvent(x.Update()));
            return update;
        }

        /// <summary>
        /// Same as Update except the method is Method.Counter; events are still transformed with
        /// Update.
        /// </summary>
        public Appointment Counter()
        {
            Appointment update = new Appointment();
            update.Method = Method.Counter;
            TimeZones.ForEach(update.AddTimeZone);
            Events.ForEach(x => update.AddEvent(x.Update()));
            return update;
        }

        /// <summary>
        /// Works on a copy marked as a reply, so Decline is called on the copied Event objects
        /// rather than on this calendar's own ones.
        /// </summary>
        public Appointment Decline(string email)
        {
            Appointment decline = new Appointment(this);
            decline.Method = Method.Reply;
            decline.Events.ForEach(x => x.Decline(email));
            return decline;
        }

        /// <summary>
        /// Mirror of Decline, with each copied event recording an acceptance for the given address.
        /// </summary>
        public Appointment Accept(string email)
        {
            Appointment accept = new Appointment(this);
            accept.Method = Method.Reply;
            accept.Events.ForEach(x => x.Accept(email));
            return accept;
        }
    }
}

/*
 * Models a calendar alarm component whose trigger is either an exact moment or a signed offset
 * from the start or end of the owning event. ExactlyAt, BeforeStart and BeforeEnd each leave
 * exactly one of AlarmTime and AlarmOffset set, and RenderOn picks the TRIGGER format from
 * whichever is present. ParseInternal resets action and trigger from the parsed headers, so a
 * parsed alarm replaces the constructor defaults instead of merging with them.
 */
using System;
using System.Collections.Generic;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.Appointments
{
    [Serializable]
    public class Alarm : BasePdiEntity
    {
        /// <summary>
        /// Set, together with RelativeTo and AlarmOffset, only by the three trigger methods or by
        /// parsing.
        /// </summary>
        public DateTime? AlarmTime { get; private set; }
        public RelativeTo RelativeTo { get; private set; }
        public TimeSpan? AlarmOffset { get; private set; }

        public AlarmAction Action { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// A new alarm displays "REMINDER" ten minutes before the start.
        /// </summary>
        public Alarm() : base("VALARM")
        {
            Action = AlarmAction.Display;
            Description = "REMINDER";
            BeforeStart(TimeSpan.FromMinutes(10));
        }

        /// <summary>
        /// this() runs first and applies the defaults, which the copied values then overwrite.
        /// </summary>
        internal Alarm(Alarm source) : this()
        {
            AlarmTime = source.AlarmTime;
            RelativeTo = source.RelativeTo;
            AlarmOffset = source.AlarmOffset;

            Action = source.Action;
            Description = source.Description;
        }

        internal override void RenderOn(List<PdiHeader> headers)
        {
            headers.Add(new PdiHeader("ACTION", Action.Name));
            headers.Add(new PdiHeader("DESCRIPTION", Description));
            headers.Add(CreateTriggerHeader());
        }

        private PdiHeader CreateTriggerHeader()
        {
            PdiHeader header = new PdiHeader("TRIGGER");
            if (AlarmTime != null)
            {
                // An absolute trigger is converted with ToUniversalTime before rendering.
                header.RawValue = VDateTime.RenderDateTime(AlarmTime.Value.ToUniversalTime());
            }
            else
            {
                // A relative trigger carries a RELATED parameter naming start or end, followed by
                // the signed offset.
                header.KeyParameters.Add(new KeyValues("RELATED", RelativeTo.Name));
                header.RawValue = CalendarTime.RenderTimeSpan(AlarmOffset);
            }
            return header;
        }

        public void ExactlyAt(DateTime alarmTime)
        {
            RelativeTo = null;
            AlarmOffset = null;
            AlarmTime = alarmTime;
        }

        public void BeforeStart(TimeSpan timeSpan)
        {
            RelativeTo = Appointments.RelativeTo.Start;
            // The offset is stored negated, so BeforeStart(TimeSpan.FromMinutes(10)) keeps
            // -00:10:00, ten minutes earlier; a negative argument therefore places the alarm after
            // the start.
            AlarmOffset = - timeSpan;
            AlarmTime = null;
        }

        public void BeforeEnd(TimeSpan timeSpan)
        {
            RelativeTo = Appointments.RelativeTo.End;
            AlarmOffset = - timeSpan;
            AlarmTime = null;
        }

        /// <summary>
        /// Description, action and trigger are each read independently from the same header
        /// wrapper.
        /// </summary>
        internal override void ParseInternal(List<PdiHeader> headers)
        {
            PdiHeaderListWrapper pdiHeaders = new PdiHeaderListWrapper(headers);
            Description = pdiHeaders.GetValue("DESCRIPTION");

            ParseAction(pdiHeaders);
            ParseTrigger(pdiHeaders);
        }

        private void ParseAction(PdiHeaderListWrapper pdiHeaders)
        {
            // Cleared first, so an alarm without an ACTION header ends with a null Action instead
            // of the default.
            Action = null;
            PdiHeader actionHeader = pdiHeaders.GetHeader("ACTION");
            if(actionHeader!=null)
            {
                Action = new AlarmAction(actionHeader.Value);
            }
        }

        private void ParseTrigger(PdiHeaderListWrapper pdiHeaders)
        {
            // All three trigger fields are cleared so none of the defaults survive; with no
            // TRIGGER header they stay null.
            RelativeTo = null;
            AlarmOffset = null;
            AlarmTime = null;

            PdiHeader triggerHeader = pdiHeaders.GetHeader("TRIGGER");
            if(triggerHeader != null)
            {
                string relatedValue = triggerHeader.GetKeyParameter("RELATED");
                // A missing RELATED parameter means the start, and RelativeTo is set even when the
                // trigger turns out to be an absolute time.
                RelativeTo = relatedValue == null ? RelativeTo.Start : new RelativeTo(relatedValue);
                // The value's format chooses the branch: a duration becomes AlarmOffset, anything
                // else is parsed as a date-time.
                if(CalendarTime.IsTimeSpan(triggerHeader.Value))
                {
                    AlarmOffset = CalendarTime.ParseTimeSpan(triggerHeader.Value);
                }
                else    // VDateTime
                {
                    AlarmTime = VDateTime.ParseDateTime(triggerHeader.Value);
                }
            }
        }
    }
}

using System;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.Appointments
{
  /// <summary>
  ///   Participant roles are defined by RFC 2446.
  /// </summary>
  [Serializable]
  public class ParticipationRole : BasicConstant
  {
    /// <summary>
    /// Internal so callers use the static instances, while Parse can still wrap any role text read
    /// from a header.
    /// </summary>
    internal ParticipationRole(string name) : base(name)
    {
    }

    /// <summary>The controlling principal for the iCalendar object.</summary>
    public static ParticipationRole Chair = new ParticipationRole("CHAIR");

    /// <summary>The participant is an intended attendee of the iCalendar object.</summary>
    public static ParticipationRole Required = new ParticipationRole("REQ-PARTICIPANT");

    /// <summary>The participant is an optional attendee of the iCalendar object.</summary>
    public static ParticipationRole Optional = new ParticipationRole("OPT-PARTICIPANT");

    /// <summary>The participant is copied for information purposes only.</summary>
    public static ParticipationRole NonParticipant = new ParticipationRole("NON-PARTICIPANT");
  }

  /// <summary>
  ///   Participation status are defined by RFC 2446.
  /// </summary>
  [Serializable]
  public class ParticipationStatus : BasicConstant
  {
    /// <summary>
    /// Internal for the same reason as ParticipationRole: Parse builds instances from arbitrary
    /// PARTSTAT text.
    /// </summary>
    internal ParticipationStatus(string name) : base(name)
    {
    }

    /// <summary>Indicates the event request is in the process of being negotiated.</summary>
    public static ParticipationStatus NeedsAction = new ParticipationStatus("NEEDS-ACTION");

    /// <summary>Indicates the event is definite.</summary>
    public static ParticipationStatus Accepted = new ParticipationStatus("ACCEPTED");

    /// <summary>Indicates the event was declined.</summary>
    public static ParticipationStatus Declined = new ParticipationStatus("DECLINED");

    /// <summary>Indicates the event request was accepted, but its attendance is tentative.</summary>
    public static ParticipationStatus Tentative = new ParticipationStatus("TENTATIVE");

    /// <summary>Indicates the event request was delegated.</summary>
    public static ParticipationStatus Delegated = new ParticipationStatus("DELEGATED");

    /// <summary>Indicates the event request has been completed.</summary>
    public static ParticipationStatus Completed = new ParticipationStatus("COMPLETED");

    /// <summary>Indicates the event is currently taking place.</summary>
    public static ParticipationStatus InProcess = new ParticipationStatus("IN-PROCESS");
  }

  /// <summary>
  ///   Reference to Start / End
  /// </summary>
  [Serializable]
  public class RelativeTo : BasicConstant
  {
    internal RelativeTo(string name) : base(name)
    {
    }

    ///<summary>Start</summary>
    public static RelativeTo Start = new RelativeTo("START");

    ///<summary>End</summary>
    public static RelativeTo End = new RelativeTo("END");
  }

  /// <summary>
  ///   Participant.
  /// </summary>
  [Serializable]
  public class Participant : Person
  {
    /// <summary>
    ///   Create a new participant.
    /// </summary>
    /// <param name="cn">Participant's friendly name.</param>
    /// <param name="email">Email address used to send them the event.</param>
    public Participant(string cn, string email) : this(cn, email, ParticipationRole.Required, true)
    {
    }

    /// <summary>
    ///   Create a new participant.
    /// </summary>
    /// <param name="cn">Participant's friendly name.</param>
    /// <param name="email">Email address used to send them the event.</param>
    /// <param name="role">Participant's role.</param>
    /// <param name="responseRequired">Whether they are required to respond to the event.</param>
    public Participant(string cn, string email, ParticipationRole role, bool responseRequired) : base(cn, email)
    {
      // A new participant always starts as NEEDS-ACTION; only Parse or a setter changes the
      // status.
      Role = role;
      Status = ParticipationStatus.NeedsAction;
      ResponseRequired = responseRequired;
    }

    /// <summary>
    /// Copies the role and status references; ParticipationRole and ParticipationStatus are shared
    /// constant objects, so sharing them is intended.
    /// </summary>
    internal Participant(Participant original) : base(original)
    {
      ResponseRequired = original.ResponseRequired;
      Role = original.Role;
      Status = original.Status;
    }

    /// <summary>
    /// Used before Parse, which fills every property itself.
    /// </summary>
    internal Participant()
    {
    }


    /// <summary>
    ///   Participant role e.g. CHAIR, REQ-PARTICIPANT etc. Defined by RFC 2446, see ParticipationRole class for details.
    /// </summary>
    public ParticipationRole Role { get; set; }

    /// <summary>
    ///   Whether the participant is required to send a response to the iCalendar object.
    /// </summary>
    public bool ResponseRequired { get; set; }

    /// <summary>
    ///   Participant status e.g. NEEDS-ACTION, ACCEPTED etc. Defined by RFC 2446, see ParticipationStatus class for details.
    /// </summary>
    public ParticipationStatus Status { get; set; }

    /// <summary>Renders.</summary>
    public override void Render(PdiHeader header)
    {
      // Base parameters are added first, so ROLE, PARTSTAT and RSVP follow them in the header.
      base.Render(header);

      // A null role writes no ROLE parameter rather than an empty one.
      if (Role != null)
      {
        header.KeyParameters.Add(new KeyValues("ROLE", Role.Name));
      }

      if (Status != null)
      {
        header.KeyParameters.Add(new KeyValues("PARTSTAT", Status.Name));
      }

      // bool.ToString gives "True" or "False"; upper-casing yields "TRUE" or "FALSE", which
      // bool.Parse in Parse reads back.
      header.KeyParameters.Add(new KeyValues("RSVP", ResponseRequired.ToString().ToUpper()));
    }

    ///<summary>Parses.</summary>
    public override void Parse(PdiHeader header)
    {
      // Resets every field first so values from an earlier parse never survive when a parameter is
      // absent.
      Role = null;
      Status = null;
      ResponseRequired = false;

      string role = header.GetKeyParameter("ROLE");
      // Builds a new instance instead of matching a static one, so a parsed role may not be the
      // same object as ParticipationRole.Chair.
      Role = role == null ? null : new ParticipationRole(role);

      string status = header.GetKeyParameter("PARTSTAT");
      Status = status == null ? null : new ParticipationStatus(status);

      string rsvp = header.GetKeyParameter("RSVP");
      // A missing RSVP means false; a value other than true or false makes bool.Parse throw.
      ResponseRequired = rsvp != null && bool.Parse(rsvp);

      base.Parse(header);
    }
  }
}

/*
 * Holds a setup choice as a data contract: the setup description, notification flag, launch timing
 * and resulting action are data members, plus a check-box compliance flag kept outside the
 * contract.
 */
using System.Runtime.Serialization;
using Lanlavik.Progiciel.Deployment;
using Lanlavik.Data.Deployment;

namespace Lanlavik.Progiciel.Windows.Deployment
{
	[DataContract]
	public class SetupChoiceParameter
	{
		private SetupDescription _setupDescription;
		private bool _notificationEnabled;
		private LaunchTiming _timing;
		private SetupAction _resultAction;
		/// <summary>
		/// Starts true for instances built with new; MustComplyByCheckBox has no DataMember, so
		/// this value is not carried through the data contract.
		/// </summary>
		private bool _mustComplyWithCheckBox = true;

		[DataMember]
		public SetupDescription SetupDescription
		{
			get { return _setupDescription; }
			set { _setupDescription = value; }
		}

		[DataMember]
		public bool NotificationEnabled
		{
			get { return _notificationEnabled; }
			set { _notificationEnabled = value; }
		}

		[DataMember]
		public LaunchTiming Timing
		{
			get { return _timing; }
			set { _timing = value; }
		}

		[DataMember]
		public SetupAction ResultAction
		{
			get { return _resultAction; }
			set { _resultAction = value; }
		}

		/// <summary>
		/// Get or set flag to tell if we must comply with check box in window.
		/// </summary>
		public bool MustComplyByCheckBox
		{
			get { return _mustComplyWithCheckBox; }
			set { _mustComplyWithCheckBox = value; }
		}
	}
}

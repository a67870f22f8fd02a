namespace Lanlavik.Progiciel.Data.Licence
{
	using System;
	
	/// <summary>
	/// Helper class to configure the licence management.
	/// </summary>
	public static class LicenceConfiguration
	{
		/// <summary>
		/// Gets or sets the online helper URL.
		/// </summary>
		/// <value>
		/// The online helper URL.
		/// </value>
		public static Uri OnlineLicenceHelpUrl { get; set; }

		private static string _versionExpiredDialogLinkCaption;

		/// <summary>
		/// Gets or sets the version expired dialog link text.
		/// </summary>
		/// <value>
		/// The version expired dialog link text.
		/// </value>
		public static string VersionExpiredDialogLinkCaption
		{
			get
			{
				// The default caption is loaded lazily, so assigning null restores the resource
				// default on the next read.
				if (_versionExpiredDialogLinkCaption == null)
				{
					_versionExpiredDialogLinkCaption = FrameworkResources.Instance.GetString("Licence.Licence.DefaultVersionExpiredDialogLinkCaption");
				}
				return _versionExpiredDialogLinkCaption;
			}
			set { _versionExpiredDialogLinkCaption = value; }
		}

		/// <summary>
		/// Gets or sets the version expired dialog link URL.
		/// </summary>
		/// <value>
		/// The version expired dialog link URL.
		/// </value>
		public static Uri VersionExpiredDialogLinkUrl { get; set; }

		/// <summary>
		/// Occurs when Version Expired dialog need link.
		/// </summary>
		public static event EventHandler<VersionExpiredEventArgs> NeedVersionExpiredDialogLink;

		/// <summary>
		/// Called when Version Expired dialog need link.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="VersionExpiredEventArgs" /> instance containing the event data.</param>
		internal static void OnNeedVersionExpiredDialogLink(object sender, VersionExpiredEventArgs e)
		{
			// With no subscriber nothing happens, and e.DialogLink stays as the caller set it.
			if (NeedVersionExpiredDialogLink != null)
				NeedVersionExpiredDialogLink(sender, e);
		}
	}

	/// <summary>
	/// Used for NeedVersionExpiredDialogLink event.
	/// </summary>
	public class VersionExpiredEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets the dialog link.
		/// </summary>
		public string DialogLink { get; set; }
	}
}

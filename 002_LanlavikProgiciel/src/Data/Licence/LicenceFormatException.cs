namespace Lanlavik.Progiciel.Data.Licence
{
	using System;
	using System.Runtime.Serialization;
	
	/// <summary>
	/// This exception is thrown when the format of the file doesn't respect the format awaited.
	/// </summary>
	[Serializable]
	public class LicenceFormatException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LicenceFormatException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		public LicenceFormatException(string message, Exception innerException)
			: base(message, innerException)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenceFormatException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public LicenceFormatException(string message)
			: base(message)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenceFormatException"/> class.
		/// </summary>
		public LicenceFormatException()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenceFormatException"/> class.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected LicenceFormatException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}
}

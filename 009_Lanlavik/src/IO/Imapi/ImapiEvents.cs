/*
 * Declares the IMAPI2FS progress item interfaces and the handler delegates for image events. It
 * also defines providers that connect .NET handlers to a COM source's connection point. Adding a
 * handler to an event wraps it in a new sink object, and Advise registers that sink. The returned
 * cookie is stored under the handler. Remove and Dispose later pass that cookie to Unadvise, so a
 * handler must be removed with the same delegate that was added.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Lanlavik.IO.Imapi
{
	/// <summary>One item of a result image: the blocks that a file or folder takes.</summary>
	public interface IProgressItem
	{
		string Description { get; }

		uint FirstBlock { get; }

		uint LastBlock { get; }

		uint BlockCount { get; }
	}

	/// <summary>Enumerates the items of <see cref="IProgressItems"/>.</summary>
	public interface IEnumProgressItems
	{
		void Next(uint celt, out IProgressItem rgelt, out uint pceltFetched);

		void Skip(uint celt);

		void Reset();

		void Clone(out IEnumProgressItems ppEnum);
	}

	/// <summary>
	/// Arguments of an image update: the file being added, and the sectors copied so far out of the
	/// total.
	/// </summary>
	public delegate void DFileSystemImage_EventHandler([In][MarshalAs(UnmanagedType.IDispatch)] object sender, string currentFile, [In] int copiedSectors, [In] int totalSectors);

	public delegate void DFileSystemImageImport_EventHandler([In][MarshalAs(UnmanagedType.IDispatch)] object sender, FsiFileSystems fileSystem, string currentItem, int importedDirectoryItems, int totalDirectoryItems, int importedFileItems, int totalFileItems);

	/// <summary>Connects handlers to the connection point of a COM event source (one sink a handler).</summary>
	internal abstract class ComEventProviderBase<THandler> : IDisposable where THandler : class
	{
		private readonly IConnectionPoint _connectionPoint;
		/// <summary>
		/// Keyed by handler: adding the same handler twice overwrites the first cookie, and the
		/// first sink stays connected until nothing can unadvise it.
		/// </summary>
		private readonly Dictionary<THandler, int> _cookies = new Dictionary<THandler, int>();

		/// <summary>
		/// The source must implement IConnectionPointContainer, or the cast throws; the event
		/// interface's GUID selects the connection point.
		/// </summary>
		protected ComEventProviderBase(object source, Guid eventInterface)
		{
			((IConnectionPointContainer)source).FindConnectionPoint(ref eventInterface, out _connectionPoint);
		}

		protected void Add(THandler handler, object sink)
		{
			// The lock keeps Advise and the cookie store together against a concurrent Remove or
			// Dispose.
			lock (_cookies)
			{
				_connectionPoint.Advise(sink, out int cookie);
				_cookies[handler] = cookie;
			}
		}

		protected void Remove(THandler handler)
		{
			lock (_cookies)
			{
				// Removing a handler that was never added does nothing.
				if (_cookies.TryGetValue(handler, out int cookie))
				{
					_connectionPoint.Unadvise(cookie);
					_cookies.Remove(handler);
				}
			}
		}

		public void Dispose()
		{
			lock (_cookies)
			{
				// Dispose unadvises every stored sink and empties the map, so later Remove calls
				// find nothing.
				foreach (int cookie in _cookies.Values)
				{
					_connectionPoint.Unadvise(cookie);
				}
				_cookies.Clear();
			}
		}
	}

	/// <summary>Event provider of <see cref="DFileSystemImage_Event"/>.</summary>
	internal sealed class DFileSystemImage_EventProvider : ComEventProviderBase<DFileSystemImage_EventHandler>, DFileSystemImage_Event
	{
		/// <summary>
		/// The GUID of DFileSystemImageEvents picks the connection point for image update events.
		/// </summary>
		public DFileSystemImage_EventProvider(object source)
			: base(source, typeof(DFileSystemImageEvents).GUID)
		{
		}

		public event DFileSystemImage_EventHandler Update
		{
			// Each add makes a new sink around the handler; the handler itself is the key that
			// remove looks up.
			add { Add(value, new Sink(value)); }
			remove { Remove(value); }
		}

		/// <summary>
		/// ClassInterfaceType.None exposes to COM only the event interface the sink implements.
		/// </summary>
		[ClassInterface(ClassInterfaceType.None)]
		private sealed class Sink : DFileSystemImageEvents
		{
			private readonly DFileSystemImage_EventHandler _handler;

			public Sink(DFileSystemImage_EventHandler handler) { _handler = handler; }

			public void Update(object sender, string currentFile, int copiedSectors, int totalSectors)
			{
				_handler(sender, currentFile, copiedSectors, totalSectors);
			}
		}
	}

	/// <summary>Event provider of <see cref="DFileSystemImageImport_Event"/>.</summary>
	internal sealed class DFileSystemImageImport_EventProvider : ComEventProviderBase<DFileSystemImageImport_EventHandler>, DFileSystemImageImport_Event
	{
		/// <summary>
		/// The GUID of DFileSystemImageImportEvents picks the connection point for import progress
		/// events.
		/// </summary>
		public DFileSystemImageImport_EventProvider(object source)
			: base(source, typeof(DFileSystemImageImportEvents).GUID)
		{
		}

		public event DFileSystemImageImport_EventHandler UpdateImport
		{
			add { Add(value, new Sink(value)); }
			remove { Remove(value); }
		}

		[ClassInterface(ClassInterfaceType.None)]
		private sealed class Sink : DFileSystemImageImportEvents
		{
			private readonly DFileSystemImageImport_EventHandler _handler;

			public Sink(DFileSystemImageImport_EventHandler handler) { _handler = handler; }

			public void UpdateImport(object sender, FsiFileSystems fileSystem, string currentItem, int importedDirectoryItems, int totalDirectoryItems, int importedFileItems, int totalFileItems)
			{
				// Forwards every argument of the COM callback unchanged to the wrapped handler.
				_handler(sender, fileSystem, currentItem, importedDirectoryItems, totalDirectoryItems, importedFileItems, totalFileItems);
			}
		}
	}
}

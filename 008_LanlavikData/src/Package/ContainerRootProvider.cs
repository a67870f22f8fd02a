using System;
using System.Globalization;

using Lanlavik.Data;
using Lanlavik.Data.Backup;

namespace Lanlavik.Data.Package
{
	/// <summary>
	/// Fournisseur de conteneur racine.
	/// </summary>
	[BackupRegister("E423AF7C-FC2D-11d2-B126-00805FC73204")]
	public sealed class ContainerRootProvider : ContainerProviderBase
	{
		/// <summary>Serialiseur associé au conteneur.</summary>
		private ContainerRootSerializer _serializer;

		/// <summary>
		/// Le serialiseur associé au conteneur.
		/// </summary>
		internal ContainerRootSerializer Serializer
		{
			set { _serializer = value; }
			get { return _serializer; }
		}
	
		/// <summary>
		/// Instancie un conteneur.
		/// </summary>
		/// <param name="containerDescription">Description du conteneur.</param>
		/// <returns>Le conteneur instancié.</returns>
		protected override Container CreateContainer(ContainerDescription containerDescription)
		{
			// Every root container starts at the V1Convergence version and shares the provider's
			// serializer, which may still be null.
			ContainerRoot container = new ContainerRoot(new Version(ContainerRootHelper.V1Convergence),
			                                            containerDescription as ContainerRootDescription);

			// This check never fires, since a constructor result is never null.
			if(container == null)
				throw new PackageException(string.Format(CultureInfo.InvariantCulture, "The root-container, linked to provider {0}, was not created.", containerDescription.IdProvider.ToString()));
			container.Serializer = Serializer;
			return container;
		}

		/// <summary>
		/// Crée les éléments du conteneur ; le conteneur racine n'en crée aucun.
		/// </summary>
		/// <param name="containerGenerated">Conteneur configuré.</param>
		protected override void CreateElementOfContainer(Container containerGenerated)
		{
		}

		/// <summary>
		/// Restaure les éléments du conteneur ; le conteneur racine n'en restaure aucun.
		/// </summary>
		/// <param name="containerParent">Conteneur parent.</param>
		protected override void RestoreElementOfContainer(Container containerParent)
		{
		}
	}
}

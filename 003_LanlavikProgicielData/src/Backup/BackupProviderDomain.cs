/*
 * Container provider registered under a fixed identifier whose only work is completing
 * sub-descriptions. It requires a current base name and a domain id among the business infos,
 * throwing PackageException otherwise. It then builds a file description under the chosen provider
 * id and copies the business infos into it; creating and restoring elements do nothing.
 */
using System;
using Lanlavik.Data.Backup;
using Lanlavik.Data.Package;
using Lanlavik.Progiciel.Data.SqlClient;

namespace Lanlavik.Progiciel.Data.Backup
{
    [BackupRegisterAttribute("A732D109-6216-4002-8123-10C1CA6703B9")]
    internal class BackupProviderDomain : ContainerProvider
    {
		protected override void CompleteSubDescriptions(ContainerDescription containerDescription)
        {
            if (containerDescription == null)
            {
                throw new ArgumentNullException("containerDescription", "The container can not be generated from any description.");
            }

			var baseName = BackupProviderTechnicHelper.GetCurrentBaseName();
			if (string.IsNullOrEmpty(baseName))
			{
				throw new PackageException("The base's name wasn't found.");
			}

			string domainId = "-1";
            foreach (var item in containerDescription.BusinessInfos)
            {
				// Guid.ToString() yields lowercase hex, hence the case-insensitive match against
				// the uppercase identifier. If several items match, the last one's value is kept.
				if (item.Id.ToString().Equals("3C9707B2-73F2-4E05-9990-CD8FCB526112", StringComparison.InvariantCultureIgnoreCase))
                {
                    domainId = item.Value;
                }
            }

            if (string.IsNullOrEmpty(domainId) || string.Equals(domainId, "-1", StringComparison.Ordinal))
            {
                throw new PackageException("The identification of domain wasn't found.");
            }

			Guid? idContainerProvider = null;
			// A default provider id set on BackupRegisterAttribute takes precedence over the
			// helper's id.
			if (string.IsNullOrEmpty(BackupRegisterAttribute.IdDefaultProvider))
			{
				idContainerProvider = BackupProviderTechnicHelper.IdProviderForDescription;
			}
			else
			{
				idContainerProvider = new Guid(BackupRegisterAttribute.IdDefaultProvider);
			}

			ContainerDescription fileDescription = new ContainerDescription(idContainerProvider, containerDescription);

			foreach (var item in containerDescription.BusinessInfos)
			{
				fileDescription.AddBusinessInfo(item);
			}
        }

		protected override void CreateElementOfContainer(Container containerGenerated)
        {
            return;
        }

		protected override void RestoreElementOfContainer(Container containerParent)
        {
            return;
        }
    }
}

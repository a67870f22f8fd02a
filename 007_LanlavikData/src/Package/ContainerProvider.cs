using System;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Fournisseur de container référencé sous le <see cref="System.Guid"/> 163B908F-F10A-4502-B660-46D7AEF5898F.
    /// </summary>
    [Backup.BackupRegister("163B908F-F10A-4502-B660-46D7AEF5898F")]
    public class ContainerProvider : ContainerProviderBase
    {
        #region OVERRIDE
        /// <summary>
        /// Generate result container on package.
        /// </summary>
        /// <param name="containerDescription">The data description container.</param>
        /// <returns>Data description container.</returns>
        protected sealed override Container CreateContainer(ContainerDescription containerDescription)
        {
            // Null is refused here so the container never gets built without a description.
            if (containerDescription == null)
                throw new ArgumentNullException("containerDescription", "The container can not be generated from any provider, any description.");

            // Description is set through the property so the container type check in
            // UpdateDescription applies.
            return new Container() { ContainerDescription = containerDescription };
        }

        /// <summary>
        /// Generate items on the container before fill it.
        /// </summary>
        /// <param name="containerGenerated">Container parent.</param>
        protected override void CreateElementOfContainer(Container containerGenerated)
        { }

        /// <summary>
        /// Update the container to process with its children before restore it.
        /// </summary>
        /// <param name="containerParent">Container to process with composite data keys.</param>
        protected override void RestoreElementOfContainer(Container containerParent)
        { }
        #endregion
    }
}

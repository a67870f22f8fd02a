#region Directives
using System;
using System.IO; 
#endregion
namespace Lanlavik.Data.Package
{
    /// <summary>
    /// The object containing data only.
    /// </summary>
    public class Element : ElementBase
    {
        /// <summary>
        /// The description from the provider for build the <see cref="Element"/>.
        /// </summary>
        public ElementDescription ElementDescription
        {
            // Null when the description is not an ElementDescription.
            get
            {
                return Description as ElementDescription;
            }
            set
            {
                Description = value;
            }
        }

        /// <summary>
        /// Gets the data attached.
        /// </summary>
        /// <param name="streamOfData">The data-flow.</param>
        public void GetData(Stream streamOfData) 
        {
            if (streamOfData == null)
            {
                throw new ArgumentNullException("streamOfData", "The data-flow can be done with a non-zero stream.");
            }

            if(!streamOfData.CanWrite)
            {
                throw new PackageException("The data-flow will authorize to write.");
            }

            // Only elements that have already been saved with an id can be read back.
            if(ElementDescription == null || string.IsNullOrEmpty(ElementDescription.IdData))
            {
                throw new PackageException("The identity of data-flow is void.");
            }

            ContainerRootSerializerBase serializer = null;
            if(this.Parent != null)
            {
                // The serializer is reached only through the parent, so a detached element cannot
                // read its data.
                serializer = this.Parent.GetSerializer();             
            }

            if(serializer != null)
            {
                // Writes the stored data into the stream and rewinds it; an empty result throws.
                serializer.LoadDataElement(this, streamOfData);
            }
            else
            {
                throw new PackageException("The helper of paquet was not received.");
            }
        }

        /// <summary>
        /// Sets the data attached.
        /// </summary>
        /// <param name="streamOfData">The data-flow.</param>
        public void SetData(Stream streamOfData)
        {
            if (streamOfData == null)
            {
                throw new ArgumentNullException("streamOfData", "The data-flow can be done with a non-zero stream.");
            }

            if (!streamOfData.CanRead)
            {
                throw new PackageException("The data-flow will authorize to read.");
            }

            ContainerRootSerializerBase serializer = null;
            if (this.Parent != null)
            {
                serializer = this.Parent.GetSerializer();
            }

            // An element must already be attached under a root that has a serializer.
            if(serializer != null)
            {
                serializer.SaveDataElement(this, streamOfData);

                // The serializer assigns a generated id when the element had none, so a missing id
                // here means the save did not complete.
                if(ElementDescription == null || string.IsNullOrEmpty(ElementDescription.IdData))
                {
                    throw new PackageException("The identity of data-flow was not generated.");
                }
            }
            else
            {
                throw new PackageException("The helper of paquet was not received.");
            }
        }

        /// <summary>
        /// Overload of method that retrieve a description as a parameter and replace by description parameters for the given element.
        /// The description parameter must be a <see cref="ElementDescription"/> object.
        /// </summary>
        /// <param name="description">The new description of the element.</param>
        protected override void UpdateDescription(ElementBaseDescription description)
        {
            // Null also fails this test, so a null description throws PackageException here rather
            // than ArgumentNullException.
            if (!(description is ElementDescription))
            {
                throw new PackageException("The description of a element will be a 'ElementDescription' type.");
            }

            base.UpdateDescription(description);
        }
    }
}

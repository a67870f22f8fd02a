using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Authentication;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// IRequestDomainContext
    /// </summary>
    public interface IRequestDomainContext
    {
        /// <summary>
        /// Gets or sets the dataset label.
        /// </summary>
        /// <value>The dataset label.</value>
        string DataSetLabel { get; set; }
        /// <summary>
        /// Gets or sets the domain id.
        /// </summary>
        /// <value>The domain id.</value>
        int DomainId { get; set; }
    }
}

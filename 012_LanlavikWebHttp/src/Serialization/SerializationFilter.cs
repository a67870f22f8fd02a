using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace Lanlavik.Web.Http.Serialization
{
    /// <summary>
    /// Represents a filter for serialization, used by <see cref="JsonProperty"/>.
    /// </summary>
    /// <remarks>
    /// This class is designed to chain, several behaviors of filtering.
    /// </remarks>
    public class SerializationFilter
    {
        #region Next property

        /// <summary>
        /// Gets or sets the next filter in the chain.
        /// </summary>
        public SerializationFilter Next { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Filter a <see cref="JsonProperty"/> to handles the <see cref="JsonProperty.ShouldSerialize"/> behavior.
        /// </summary>
        /// <param name="member">The <see cref="T:System.Reflection.MemberInfo"/> to create a <see cref="T:JsonProperty"/> for.</param>
        /// <param name="jProperty">The <see cref="T:System.Reflection.MemberInfo"/> to create a <see cref="T:JsonProperty"/> for.</param>
        /// <returns>
        /// A filtered create <see cref="T:JsonProperty"/> for the given <see cref="T:System.Reflection.MemberInfo"/>.
        /// </returns>
        public virtual JsonProperty Filter(MemberInfo member, JsonProperty jProperty)
        {
            // Passes the property down the chain. The last filter returns it unchanged.
            if (Next != null)
            {
                return Next.Filter(member, jProperty);
            }
            else
                return jProperty;
        }


        /// <summary>
        /// Appends at the tail recursively, so filters run in the order they were added.
        /// </summary>
        internal void AddToEnd(SerializationFilter filter)
        {
            if (Next == null)
            {
                Next = filter;
            }
            else
            {
                Next.AddToEnd(filter);
            }
        }

        #endregion
    }
}

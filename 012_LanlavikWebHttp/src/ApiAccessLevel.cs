namespace Lanlavik.Web.Http
{
    /// <summary>
    /// Represents the possible access level of an Api.
    /// </summary>
    /// <remarks><para>For more informations about complementary access check, please refer to the federation configuration documentation.</para></remarks>
    public enum ApiAccessLevel
    {
        /// <summary>
        /// Restricted access to all users from internal networks or with a restricted access authentication.
        /// </summary>
        /// <remarks><para>If the internal network authentication is enabled, the access is granted to network users only.</para></remarks>
        Private = 0,

        /// <summary>
        /// Restricted access to all users from internal networks or with "Partner, & Private access" level rights.
        /// </summary>
        /// <remarks><para>If the internal network authentication is enabled, the access will be granted to network users only.</para></remarks>
        Partner = 1,

        /// <summary>
        /// Unrestricted access.
        /// </summary>
        /// <remarks><para>The settings should not be active if the internal network authentication is enabled and must be defined on the basis "all access granted".</para>
        /// <para>This setting does not make any exceptions and must not be used to create exceptions to less permissive access allocations. For more details about this kind of operation please refer to the federation configuration documentation.</para></remarks>
        Public = 2,
    }
}

/*
 * Separator characters: a comma between properties, and braces that open and close a sub-entity's
 * property list.
 */
namespace Lanlavik.Web.Http.Serialization
{
    internal static class SerializationConstants
    {
        #region Constant Fields

        internal const char PropertySeparator = ',';
        internal const char SubEntityPropsBeginSeparator = '{';
        internal const char SubEntityPropsEndSeparator = '}';

        #endregion
    }
}

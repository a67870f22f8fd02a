namespace Lanlavik.Rights
{
    /// <summary>
    /// The kind of right a function gives.
    /// </summary>
    public enum RightType
    {
        None = 0,
        Read,
        Access,
        Action,
        Domain,
        HAccessByRoles,
        RightManagement,
        StandAlone,
    }

    /// <summary>
    /// A function of the application that rights are granted on.
    /// </summary>
    public class Function
    {
        public string Id { get; set; }

        public string Label { get; set; }

        public RightType RightType { get; set; }
    }
}

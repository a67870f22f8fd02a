namespace Lanlavik
{
    /// <summary>
    /// The application family a domain or a backup belongs to (its name starts the database names).
    /// </summary>
    public enum RadicalApplication
    {
        Unknow = 0,
        IP = 1,
        IW = 2,
    }
}

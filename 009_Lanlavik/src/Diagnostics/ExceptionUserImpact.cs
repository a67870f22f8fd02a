namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// What a traced exception meant for the user.
    /// </summary>
    public enum ExceptionUserImpact
    {
        None = 0,
        Unknown = 1,
        Minor = 2,
        OperationAborted = 3,
    }
}

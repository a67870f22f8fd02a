namespace Lanlavik
{
    /// <summary>
    /// Reads a value from an instance (a compiled property getter).
    /// </summary>
    public delegate TResult ExtractValueHandler<T, TResult>(T instance);
}

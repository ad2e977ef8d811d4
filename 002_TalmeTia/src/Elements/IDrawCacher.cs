namespace TalmeTia.Elements
{
    /// <summary>
    /// Any element that implements this interface must have a cache of draw instructions and a way to reset that cache
    /// </summary>
    public interface IDrawCacher
    {
        /// <summary>
        /// Clears the drawing cache.
        /// </summary>
        void ResetDrawCache();
    }
}

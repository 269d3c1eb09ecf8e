using JetBrains.Annotations;

namespace Plugins.Downloader
{
    /// <summary>
    /// This is the most important class to be implemented if you want to build your
    /// custom download interface.
    /// </summary>
    public interface IDeserializator<T>
    {
        /// <summary>
        /// Must accept an empty string and null bytes, since failed results can still be passed in.
        /// </summary>
        [CanBeNull]
        T Deserialize([CanBeNull] string textData, [CanBeNull] byte[] data);
    }
}

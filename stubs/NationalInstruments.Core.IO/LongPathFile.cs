// Stand-in for the host's long-path file helpers (NationalInstruments.Core.IO.LongPathFile): forwards to System.IO.File.
using System.IO;

namespace NationalInstruments.Core.IO
{
    /// <summary>
    /// File operations on paths of any length.
    /// </summary>
    public static class LongPathFile
    {
        /// <summary>
        /// Opens a file.
        /// </summary>
        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share) => File.Open(path, mode, access, share);

        /// <summary>
        /// Gets whether the file exists (false for null or empty paths).
        /// </summary>
        public static bool Exists(string path) => File.Exists(path);

        /// <summary>
        /// Deletes a file.
        /// </summary>
        public static void Delete(string path) => File.Delete(path);
    }
}

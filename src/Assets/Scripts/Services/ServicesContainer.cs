/*
 * Exposes one file service and one compression service, created by the static constructor before
 * first use.
 */
using Drameren.SystemProxy;

namespace Drameren.WindowsPlugin
{
    public static class ServicesContainer
    {
        public static IFile File { get; private set; }
        public static ICompression Compression { get; private set; }

        static ServicesContainer()
        {
            File = new File();
            Compression = new Compression();
        }
    }
}

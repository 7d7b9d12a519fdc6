/*
 * Root climbs from the test binaries' folder to the first ancestor holding an example folder.
 * Project builds a firmware sample path under it, and NewFolder creates a temp folder on each
 * call.
 */
using System;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Paths of the checkout's sample data, and fresh folders for files a test writes.
    /// </summary>
    public static class TestFiles
    {
        public static string Root
        {
            get
            {
                DirectoryInfo folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // If no ancestor has an example folder, Parent becomes null at the root and the
                // loop throws.
                while (!Directory.Exists(Path.Combine(folder.FullName, "example")))
                {
                    folder = folder.Parent;
                }
                return folder.FullName;
            }
        }

        public static string Project(int firmware)
        {
            return Path.Combine(Root, "example", "firmware-" + firmware, "VelnefenSt.xml");
        }

        public static string NewFolder()
        {
            // The GUID in N format is 32 hex digits, so every call gets a new empty folder, and
            // nothing removes it afterwards.
            string folder = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}

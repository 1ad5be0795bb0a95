/*
 * Tests ulHelper's error messages and checks against a fresh temporary library. NewLibrary sets
 * UL_LIBRARY_ROOT for the whole process, so each test must call it before creating the helper that
 * should use that folder.
 */
namespace ULUploader.Tests
{
    using System;
    using System.IO;
    using Xunit;

    public class ulHelperTests
    {
        /// <summary>
        /// Points the accessor at a new, empty library folder and returns its path.
        /// </summary>
        internal static string NewLibrary()
        {
            string strRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(strRoot);
            // The variable is process-wide, which is one reason why parallel runs are turned off
            // for this assembly.
            Environment.SetEnvironmentVariable("UL_LIBRARY_ROOT", strRoot);
            return strRoot;
        }

        private static ulHelper NewHelper()
        {
            NewLibrary();
            ulHelper helper = new ulHelper();
            helper.initUL();
            return helper;
        }

        [Fact]
        public void PutFileIntoAMissingFolderGivesTheFormattedError()
        {
            ulHelper helper = NewHelper();
            string strSource = Path.GetTempFileName();
            string errorMsg;

            // The Missing folder is never created, so the upload fails and the test expects the
            // message to name the source file and the code NotFound.
            Assert.False(helper.PutFile(strSource, "Missing\\report.txt", out errorMsg));
            Assert.Contains("ERROR: Failed to upload file " + Path.GetFileName(strSource) + ". - NotFound : ", errorMsg);
        }

        [Fact]
        public void DeleteFileOfAMissingFileGivesAMessage()
        {
            string errorMsg;
            NewHelper().DeleteFile("absent.txt", out errorMsg);

            Assert.Contains("ERROR:", errorMsg);
        }

        [Fact]
        public void BadInputIsRefused()
        {
            ulHelper helper = NewHelper();
            string strRoot = Environment.GetEnvironmentVariable("UL_LIBRARY_ROOT");
            Directory.CreateDirectory(Path.Combine(strRoot, "Docs"));

            // An empty path and a folder that does not exist are both refused; only the existing
            // Docs folder is accepted.
            Assert.False(helper.IsWritableFolder(""));
            Assert.False(helper.IsWritableFolder("Missing"));
            Assert.True(helper.IsWritableFolder("Docs"));
            // A missing local folder gives null, which btnUpload_Click reports as not found.
            Assert.Null(new WinFileWalker().GetDirectoryInfo(Path.Combine(strRoot, "Missing")));
        }
    }
}

/*
 * Tests the file logger's output and the operating-system part of UserAgentHelper's string.
 * Parallel test runs are turned off for the whole assembly because these tests and the others in
 * it change process-wide state: the static Logger.Log, the UL_LIBRARY_ROOT environment variable,
 * registry values, and open forms.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ULUploader.Tests
{
    using System;
    using System.IO;
    using KWSClasses.Logging;
    using Microsoft.Win32;
    using Xunit;

    public class StartTests
    {
        [Fact]
        public void LogInfoWritesBasicLinesToTheNamedFileInANewFolder()
        {
            // A fresh GUID folder plus a Logs folder that does not exist yet, so the test shows
            // the logger creates the folder itself.
            string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "Logs");
            Logger.Log = new FileLogger(strDir, "ULUploader.log", LoggingLevel.Verbose, LoggingFormat.Basic);
            try
            {
                Logger.LogInfo("first");
                Logger.LogInfo("second");
            }
            finally
            {
                // Reset in finally so that later tests never write into this temporary log.
                Logger.Log = null;
            }

            string[] lines = File.ReadAllLines(Path.Combine(strDir, "ULUploader.log"));
            Assert.Equal(2, lines.Length);
            // Each basic line holds a date and a time with milliseconds, a bracketed field, the
            // level and the message.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} \[.*\] Info first$", lines[0]);
            Assert.EndsWith("Info second", lines[1]);
        }

        [Fact]
        public void UserAgentTakesTheOSTagFromTheRegistry()
        {
            const string strKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            string[] names = { "CurrentMajorVersionNumber", "CurrentMinorVersionNumber", "CurrentVersion" };
            // CreateSubKey opens the key under HKEY_LOCAL_MACHINE for writing, so this test needs
            // rights to change that key.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(strKey))
            {
                // The current values are saved first so that the finally block can put the machine
                // back as it was.
                object[] saved = Array.ConvertAll(names, n => key.GetValue(n));
                try
                {
                    key.SetValue(names[0], 10, RegistryValueKind.DWord);
                    key.SetValue(names[1], 0, RegistryValueKind.DWord);
                    string strBits = Environment.Is64BitOperatingSystem ? "64Bit" : "32Bit";
                    // Major version 10 with minor version 0 gives the tag Win10.
                    Assert.Equal("Win|Win10|" + strBits + "|ULUploader|22.11|web|0", UserAgentHelper.UserAgentString);

                    key.DeleteValue(names[0]);
                    key.DeleteValue(names[1]);
                    key.SetValue(names[2], "6.1");
                    // With the major and minor numbers deleted, the tag comes from CurrentVersion
                    // instead; 6.1 gives Win7.
                    Assert.Equal("Win|Win7|" + strBits + "|ULUploader|22.11|web|0", UserAgentHelper.UserAgentString);
                }
                finally
                {
                    for (int i = 0; i < names.Length; i++)
                    {
                        // A value that did not exist before is deleted again; the false argument
                        // keeps DeleteValue from throwing if it is already gone.
                        if (saved[i] == null)
                            key.DeleteValue(names[i], false);
                        else
                            key.SetValue(names[i], saved[i]);
                    }
                }
            }
        }
    }
}

/*
 * Starts a Windows Forms uploader with a verbose file log and supplies helpers for moving files
 * into a remote library through CLTSAccessor. IFileWalker hides directory traversal behind opaque
 * directory objects: WinFileWalker hands out DirectoryInfo objects for the local disk, while
 * U2FileWalker uses path strings and forwards its listings to a ulHelper. A ulHelper needs initUL
 * before its public file operations, because they use the accessor without a null check. It also
 * counts failed uploads so that SetErrorAlertIfNeeded can show one warning after a batch.
 */
namespace ULUploader
{
    using System;
    using System.Threading;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using System.IO;
    using KWSClasses.Logging;
    using DALNELIO.CLTSAccessor;
    using DALNELIO.Common;

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Thread.CurrentThread.Name = "ULUploader";
            // The logger is set before the first LogInfo so that the start banner lands in
            // ULUploader.log.
            Logger.Log = new FileLogger(Logger.DefaultLogDirectory, "ULUploader.log", LoggingLevel.Verbose, LoggingFormat.Basic);

            Logger.LogInfo("------------------ ULUploader Start ------------------");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Application.Run blocks until the main form closes, so the End banner is logged only
            // after the UI exits.
            Application.Run(new frmMain());
            Logger.LogInfo("------------------ ULUploader End ------------------");
        }
    }

    /// <summary>
    /// Directory objects are opaque and their real type depends on the implementation, so only
    /// objects from the same walker may be passed back into it.
    /// </summary>
    public interface IFileWalker
    {
        object GetDirectoryInfo(string path);
        object[] GetDirectories(object objDir);
        string GetPath(object objDir);
        string [] GetFiles(object objDir);
    }

    class WinFileWalker : IFileWalker
    {
        public object GetDirectoryInfo(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(path);

            // A missing folder yields null instead of a DirectoryInfo, so callers must test for
            // null before walking.
            if (null != dir && dir.Exists)
                return dir;
            else
                return null;
        }

        public object[] GetDirectories(object objDir)
        {
            // Each element is a DirectoryInfo that can be passed straight back into GetPath,
            // GetFiles or GetDirectories.
            return ((DirectoryInfo)objDir).GetDirectories();
        }

        public string GetPath(object objDir)
        {
            // Name holds only the last path segment, not the full path.
            return ((DirectoryInfo)objDir).Name;
        }

        public string[] GetFiles(object objDir)
        {
            FileInfo[] finfo = ((DirectoryInfo)objDir).GetFiles();
            // The result holds bare file names in the order GetFiles returned them, without
            // directory parts.
            string[] files = new string [finfo.Length];
            int i = 0;
            foreach(FileInfo fi in finfo)
                files[i++] = fi.Name;

            return files;
        }

    }

    /// <summary>
    /// Here directory handles are path strings, and ulHelp must be set before GetDirectories or
    /// GetFiles are called.
    /// </summary>
    class U2FileWalker : IFileWalker
    {
        public ulHelper ulHelp { set { this._ulh = value; } }

        ulHelper _ulh = null;

        public object GetDirectoryInfo(string path)
        {
            // Returns an empty string for any path without checking it, so the result is never
            // null.
            return "";
        }

        public object [] GetDirectories(object objDir)
        {
            string strPath = (string) objDir;

            // This can return null when the library listing fails.
            return _ulh.GetDirectories(strPath);
        }

        public string GetPath(object objDir)
        {
            string path = (string) objDir;

            // Path.GetFileName gives the last segment, so "a\\b\\c" becomes "c".
            return Path.GetFileName(path);
        }

        public string [] GetFiles(object objDir)
        {
            string strPath = (string) objDir;

            return _ulh.GetFiles(strPath);
        }

    }

    public class ulHelper
    {
        private CLTSAccessor _ULAccessor = null;
        public const string USER_CANCELLED_CODE = "UserCancel";
        /// <summary>
        /// Reset by initUL and raised by failed uploads that were not cancelled;
        /// SetErrorAlertIfNeeded reads it.
        /// </summary>
        private int _errorCount;

        public bool IsInitialized()
        {
            return (_ULAccessor != null);
        }

        public bool initUL()
        {
            // Calling initUL again replaces the accessor and clears the error count.
            _ULAccessor = new CLTSAccessor(SiteName.UpdateUserID);
            _ULAccessor.msgCancel = "Cancel";
            _ULAccessor.msgTitle = "Universal Library Status";
            _ULAccessor.msgGetStatus = "Loading...";
            _ULAccessor.msgPutStatus = "Saving...";
            _ULAccessor.msgCopyStatus = "Copying...";
            _ULAccessor.msgCutStatus = "Cutting...";
            _ULAccessor.msgRenameStatus = "Renaming...";
            _ULAccessor.msgZipStatus = "Compressing...";
            _ULAccessor.msgUnzipStatus = "Expanding...";
            _errorCount = 0;
            return true;
        }

        public bool Exists(string strPath)
        {
            return _ULAccessor.Exists(strPath);
        }

        public bool CreateDirectory(string strPath)
        {
            return _ULAccessor.CreateDirectory(strPath);
        }

        // out string indicates an error message if one exists, empty if no error
        public void DeleteFile(string ulPath, out string errorMsg)
        {
            errorMsg = String.Empty;

            if (!_ULAccessor.DeleteFile(ulPath))
            {
                // FormatErrorMessage adds the accessor's last server error code and detail to this
                // text.
                errorMsg = FormatErrorMessage("Failed to delete file " + Path.GetFileName(ulPath) + ".");
            }
        }

        // Return value of true indicates success, display error to uploader
        public bool PutFile(string sourcePath, string destinationPath, out string errorMsg)
        {
            errorMsg = String.Empty;

            if (!_ULAccessor.PutFile(sourcePath, destinationPath))
            {
                string errorCode = null;
                string errorDetail = null;
                // The error code separates a user cancel from a real failure.
                _ULAccessor.GetErrorMsg(ref errorCode, ref errorDetail);

                if( errorCode == USER_CANCELLED_CODE )
                {
                    // errorMsg is still empty at this point, so a cancel sets errorMsg to
                    // USER_CANCELLED_CODE and leaves the error count unchanged.
                    if( String.IsNullOrEmpty(errorMsg) )
                    {
                        errorMsg = USER_CANCELLED_CODE;
                    }
                    else
                    {
                        ++_errorCount;
                    }
                }
                else
                {
                    errorMsg = FormatErrorMessage("Failed to upload file " + Path.GetFileName(sourcePath) + ".");
                    ++_errorCount;
                }
                // Both failure paths return false, so callers tell a cancel apart by errorMsg
                // being "UserCancel".
                return false;
            }
            return true;
        }

        public void SetErrorAlertIfNeeded()
        {
            if (_errorCount > 0)
            {
                MessageBox.Show("There were errors during your file upload - please check the upload status text for details.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private string FormatErrorMessage(string message)
        {
            if (_ULAccessor == null)
                return "ERROR - UL Accessor is null.";

            string errorCode = null;
            string errorDetail = null;
            _ULAccessor.GetErrorMsg(ref errorCode, ref errorDetail);
            // A server error is shown only when both code and detail are non-empty; otherwise a
            // fixed placeholder is used.
            string serverError = (String.IsNullOrEmpty(errorCode) || String.IsNullOrEmpty(errorDetail)) ? "NO server error message." : String.Format("- {0} : {1}", errorCode, errorDetail);

            // For message "Failed to upload file a.txt.", code "E1" and detail "Denied", the
            // result is a newline, then "ERROR: Failed to upload file a.txt. - E1 : Denied", then
            // a newline and a space.
            return String.Format("{0}ERROR: {1} {2}{0} ", Environment.NewLine, message, serverError);
        }

        private void postULErr(string message)
        {
            if (_ULAccessor != null)
            {
                string code = null, detail = null;
                _ULAccessor.GetErrorMsg(ref code, ref detail);
                // Code and detail are appended only when detail is non-empty, even if code alone
                // is set.
                if (!String.IsNullOrEmpty(detail))
                    message += " - " + code + ": " + detail;
            }
            MessageBox.Show(message);
        }

        public string[] GetDirectories(string strPath)
        {
            string[] sourceDirs = null;
            // Any non-zero status from the accessor is treated as failure and reported as null.
            if (_ULAccessor.GetDirectories(strPath, ref sourceDirs) != 0)
                return null;

            return sourceDirs;
        }

        public string[] GetFiles(string strPath)
        {
            string[] sourceFiles = null;
            if (_ULAccessor.GetFiles(strPath, ref sourceFiles) != 0)
                return null;

            return sourceFiles;
        }

        public bool IsWritableFolder(string strPath)
        {
            // An empty path is rejected up front.
            if (strPath.Length == 0)
                return false;

            // Adding a trailing backslash makes the GUID text a file name inside the folder, so
            // "X:\\Docs" gains "\\" before the GUID.
            if (strPath[strPath.Length - 1] != '\\')
                strPath += "\\";
            strPath += Guid.Empty.ToString(); //Doesn't matter the GUID - this file won't exist.

            return _ULAccessor.CanWriteToPath(strPath);
        }

        public string[] GetSupportedFileTypes()
        {
            string[] fileTypes = null;
            // A false result from the accessor becomes null, so callers cannot tell an empty list
            // from a failure.
            if (!_ULAccessor.GetSupportedFileTypes(ref fileTypes))
                return null;

            return fileTypes;
        }
    }
}

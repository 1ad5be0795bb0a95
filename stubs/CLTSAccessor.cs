// Stand-in for the accessor of the Universal Library service, which can't be had here. It keeps
// the library in a local folder: UL_LIBRARY_ROOT, else UniversalLibrary under the user's local
// application data. The supported file types come from UL_FILE_TYPES (';' between them).
namespace DALNELIO.CLTSAccessor
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using DALNELIO.Common;

    /// <summary>
    /// Carries out library file operations on local disk by turning a backslash-separated library
    /// path into a path under the root folder, and runs most calls through Run, which clears the
    /// last error first and, on an exception, stores NotFound or IOError with the exception's
    /// message for GetErrorMsg to read afterwards. GetDirectories and GetFiles return 0 on success
    /// and 1 on failure, giving a null array when listing fails. PutFile copies in 64 KB chunks and
    /// calls Application.DoEvents after each chunk, so the progress bar updates and a Cancel click
    /// is seen. A cancelled copy deletes the partial target and reports UserCancel.
    /// </summary>
    public class CLTSAccessor
    {
        public string msgCancel;
        public string msgTitle;
        public string msgGetStatus;
        public string msgPutStatus;
        public string msgCopyStatus;
        public string msgCutStatus;
        public string msgRenameStatus;
        public string msgZipStatus;
        public string msgUnzipStatus;

        private readonly string _strRoot;
        private string _errorCode;
        private string _errorDetail;

        public CLTSAccessor(SiteName site)
        {
            _strRoot = Environment.GetEnvironmentVariable("UL_LIBRARY_ROOT");
            if (String.IsNullOrEmpty(_strRoot))
                _strRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UniversalLibrary");
            Directory.CreateDirectory(_strRoot);
        }

        public bool Exists(string strPath)
        {
            string strLocal = ToLocal(strPath);
            return Run(() => File.Exists(strLocal) || Directory.Exists(strLocal));
        }

        public bool CreateDirectory(string strPath)
        {
            return Run(() => Directory.CreateDirectory(ToLocal(strPath)).Exists);
        }

        public bool DeleteFile(string strPath)
        {
            string strLocal = ToLocal(strPath);
            return Run(() =>
            {
                if (!File.Exists(strLocal))
                    throw new FileNotFoundException("The file " + strPath + " is not in the library.");
                File.Delete(strLocal);
                return true;
            });
        }

        /// <summary>
        /// Copies the file in chunks while a progress window shows; its Cancel button stops the copy.
        /// </summary>
        public bool PutFile(string sourcePath, string destinationPath)
        {
            string strLocal = ToLocal(destinationPath);
            bool bCancelled = false;
            return Run(() =>
            {
                using (FileStream source = File.OpenRead(sourcePath))
                using (FileStream target = new FileStream(strLocal, FileMode.Create))
                using (Form frmProgress = new Form())
                {
                    ProgressBar bar = new ProgressBar { Dock = DockStyle.Top };
                    Button btnCancel = new Button { Text = msgCancel, Dock = DockStyle.Bottom };
                    btnCancel.Click += (sender, e) => bCancelled = true;
                    frmProgress.Text = msgTitle;
                    frmProgress.ClientSize = new System.Drawing.Size(320, 80);
                    frmProgress.FormBorderStyle = FormBorderStyle.FixedDialog;
                    frmProgress.StartPosition = FormStartPosition.CenterScreen;
                    frmProgress.Controls.Add(new Label { Text = msgPutStatus + " " + Path.GetFileName(sourcePath), Dock = DockStyle.Fill });
                    frmProgress.Controls.Add(bar);
                    frmProgress.Controls.Add(btnCancel);
                    frmProgress.Show();

                    byte[] buffer = new byte[65536];
                    int nRead;
                    while (!bCancelled && (nRead = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        target.Write(buffer, 0, nRead);
                        bar.Value = (int)(100 * source.Position / source.Length);
                        Application.DoEvents();
                    }
                }
                if (bCancelled)
                {
                    File.Delete(strLocal);
                    _errorCode = "UserCancel";
                    _errorDetail = "The upload was cancelled.";
                }
                return !bCancelled;
            });
        }

        public void GetErrorMsg(ref string code, ref string detail)
        {
            code = _errorCode;
            detail = _errorDetail;
        }

        public int GetDirectories(string strPath, ref string[] dirs)
        {
            return List(strPath, Directory.GetDirectories, name => strPath.Length == 0 ? name : strPath + "\\" + name, ref dirs);
        }

        public int GetFiles(string strPath, ref string[] files)
        {
            return List(strPath, Directory.GetFiles, name => name, ref files);
        }

        /// <summary>
        /// Lists the library folder with list and gives each entry's name through toResult; 0 on success.
        /// </summary>
        private int List(string strPath, Func<string, string[]> list, Func<string, string> toResult, ref string[] result)
        {
            string[] found = null;
            bool bDone = Run(() =>
            {
                found = list(ToLocal(strPath)).Select(p => toResult(Path.GetFileName(p))).ToArray();
                return true;
            });
            result = found;
            return bDone ? 0 : 1;
        }

        /// <summary>
        /// True when the folder part of strPath is a library folder that exists and can be written.
        /// </summary>
        public bool CanWriteToPath(string strPath)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(ToLocal(strPath)));
            return Run(() => dir.Exists && (dir.Attributes & FileAttributes.ReadOnly) == 0);
        }

        public bool GetSupportedFileTypes(ref string[] types)
        {
            string strTypes = Environment.GetEnvironmentVariable("UL_FILE_TYPES");
            if (String.IsNullOrEmpty(strTypes))
                strTypes = ".pdf;.doc;.docx;.xls;.xlsx;.ppt;.pptx;.txt;.rtf;.jpg;.jpeg;.png;.gif;.bmp;.tif;.tiff";
            types = strTypes.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            return true;
        }

        private string ToLocal(string strPath)
        {
            return Path.Combine(_strRoot, strPath.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Clears the last error, then runs the call; a failure sets a short code and the exception's message.
        /// </summary>
        private bool Run(Func<bool> call)
        {
            _errorCode = null;
            _errorDetail = null;
            try
            {
                return call();
            }
            catch (Exception ex)
            {
                _errorCode = (ex is FileNotFoundException || ex is DirectoryNotFoundException) ? "NotFound" : "IOError";
                _errorDetail = ex.Message;
                return false;
            }
        }
    }
}

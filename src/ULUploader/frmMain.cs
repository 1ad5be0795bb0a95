/*
 * Fills a tree view with the library's folders and files, and uploads a local folder tree into the
 * library folder picked in that tree. On load the shared ulHelper is initialized if needed and the
 * tree is built through U2FileWalker. Upload walks the local folder with WinFileWalker and
 * recurses depth-first, handling a folder's files before its sub-folders and recreating each local
 * folder under the chosen library folder. A cancel in any file's upload returns false up through
 * every level and stops the whole run. Each outcome is appended as a line to txtStatus, and the
 * tree is rebuilt afterwards so the new files show.
 */
namespace ULUploader
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using KWSClasses.Logging;

    /// <summary>
    /// The main window: shows the library and uploads a local folder tree into a chosen library folder.
    /// </summary>
    public class frmMain : Form
    {
        private TextBox txtLocalFolder;
        private Button btnBrowse;
        private TreeView tvLibrary;
        private Button btnUpload;
        private TextBox txtStatus;
        /// <summary>
        /// One helper is used both to build the library tree and to upload, so any state set by
        /// initUL carries over between the two.
        /// </summary>
        private ulHelper _ulHelper = new ulHelper();

        public frmMain()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            txtLocalFolder = new TextBox { Name = "txtLocalFolder", Location = new Point(12, 12), Width = 460 };
            btnBrowse = new Button { Name = "btnBrowse", Text = "Browse...", Location = new Point(480, 10), Width = 90 };
            tvLibrary = new TreeView { Name = "tvLibrary", Location = new Point(12, 44), Size = new Size(558, 260), HideSelection = false };
            btnUpload = new Button { Name = "btnUpload", Text = "Upload", Location = new Point(480, 312), Width = 90 };
            txtStatus = new TextBox { Name = "txtStatus", Location = new Point(12, 344), Size = new Size(558, 150), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            btnBrowse.Click += btnBrowse_Click;
            btnUpload.Click += btnUpload_Click;
            Load += frmMain_Load;
            Controls.AddRange(new Control[] { txtLocalFolder, btnBrowse, tvLibrary, btnUpload, txtStatus });
            ClientSize = new Size(582, 506);
            Text = "ULUploader";
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            // initUL runs here only when the helper reports it is not yet initialized.
            if (!_ulHelper.IsInitialized())
                _ulHelper.initUL();
            FillLibraryView();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txtLocalFolder.Text = dlg.SelectedPath;
            }
        }

        private void FillLibraryView()
        {
            U2FileWalker walker = new U2FileWalker();
            walker.ulHelp = _ulHelper;
            // Cleared first so that the rebuild after an upload does not add the nodes a second
            // time.
            tvLibrary.Nodes.Clear();
            // The tree starts from what GetDirectoryInfo gives for an empty path; the tests expect
            // library folders such as Docs at the top level of this tree.
            AddNodes(walker, walker.GetDirectoryInfo(""), tvLibrary.Nodes);
        }

        /// <summary>
        /// Adds a node for each sub-folder, its Tag the folder object, and one for each file.
        /// </summary>
        private void AddNodes(IFileWalker walker, object objDir, TreeNodeCollection nodes)
        {
            // A null list from the walker adds no nodes instead of throwing. Sub-folders are added
            // before files, so within each level folders come first, as in Sub before one.txt.
            foreach (object objSub in walker.GetDirectories(objDir) ?? new object[0])
            {
                TreeNode node = nodes.Add(walker.GetPath(objSub));
                // Only folder nodes get a Tag; btnUpload_Click reads it as the target path, so a
                // file node yields no path.
                node.Tag = objSub;
                AddNodes(walker, objSub, node.Nodes);
            }
            foreach (string strFile in walker.GetFiles(objDir) ?? new string[0])
                nodes.Add(strFile);
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            WinFileWalker walker = new WinFileWalker();
            // A null result means the local folder does not exist; the tests show WinFileWalker
            // gives null for a missing path.
            object objDir = walker.GetDirectoryInfo(txtLocalFolder.Text);
            if (objDir == null)
            {
                MessageBox.Show("The folder " + txtLocalFolder.Text + " was not found.", Text);
                return;
            }

            TreeNode node = tvLibrary.SelectedNode;
            // No selection, or a node whose Tag is not a string such as a file node, gives an
            // empty path, which IsWritableFolder refuses in the tests.
            string strLibraryPath = (node == null ? null : node.Tag as string) ?? "";
            if (!_ulHelper.IsWritableFolder(strLibraryPath))
            {
                MessageBox.Show("Please choose a library folder that you can write to.", Text);
                return;
            }

            // initUL is called again before every upload, even when the form's load has already
            // run it.
            _ulHelper.initUL();
            Logger.LogInfo(String.Format("Uploading {0} to {1} as {2}", txtLocalFolder.Text, strLibraryPath, UserAgentHelper.UserAgentString));
            string[] fileTypes = _ulHelper.GetSupportedFileTypes();
            // Without the type list nothing is uploaded and no library folder is created.
            if (fileTypes == null)
            {
                AddStatus("ERROR: Could not get the supported file types.");
                return;
            }

            UploadFolder(walker, objDir, txtLocalFolder.Text, strLibraryPath, fileTypes);
            _ulHelper.SetErrorAlertIfNeeded();
            // Rebuilds the tree so that folders and files created by the upload appear.
            FillLibraryView();
        }

        /// <summary>
        /// Uploads the folder and its tree into strParent; false when the user cancelled.
        /// </summary>
        private bool UploadFolder(IFileWalker walker, object objDir, string strLocalPath, string strParent, string[] fileTypes)
        {
            // The library folder is the parent plus the local folder's name as GetPath gives it;
            // selecting Docs and uploading a local folder Tree gives Docs\Tree, and its sub-folder
            // Sub then gives Docs\Tree\Sub.
            string strFolder = strParent + "\\" + walker.GetPath(objDir);
            // An existing folder is reused. A folder that cannot be created is reported and true
            // is returned, so the caller goes on to the sibling folders; only a cancel stops the
            // run.
            if (!_ulHelper.Exists(strFolder) && !_ulHelper.CreateDirectory(strFolder))
            {
                AddStatus("ERROR: Could not create the library folder " + strFolder);
                return true;
            }

            foreach (string strFile in walker.GetFiles(objDir))
            {
                string strTarget = strFolder + "\\" + strFile;
                string errorMsg;
                // Path.GetExtension keeps the leading dot and the match ignores case, so ".pdf" in
                // the list accepts Report.PDF, while a file with no extension gives an empty
                // string and matches no listed type.
                if (Array.FindIndex(fileTypes, t => String.Equals(t, Path.GetExtension(strFile), StringComparison.OrdinalIgnoreCase)) < 0)
                {
                    AddStatus("Skipped " + strFile + ": not a supported file type");
                    continue;
                }
                // An existing library file is deleted first so that the upload replaces it; if the
                // delete reports an error, that file is skipped and the loop moves on.
                if (_ulHelper.Exists(strTarget))
                {
                    _ulHelper.DeleteFile(strTarget, out errorMsg);
                    if (errorMsg.Length > 0)
                    {
                        AddStatus(errorMsg);
                        continue;
                    }
                }
                // strFile is a bare file name, so the source path is the current local folder
                // joined with it.
                if (_ulHelper.PutFile(Path.Combine(strLocalPath, strFile), strTarget, out errorMsg))
                    AddStatus("Uploaded " + strTarget);
                else if (errorMsg == ulHelper.USER_CANCELLED_CODE)
                {
                    AddStatus("Upload cancelled.");
                    return false;
                }
                else
                    AddStatus(errorMsg);
            }

            // Sub-folders are handled only after every file of this folder; each gets its own
            // local path and has this folder as its library parent.
            foreach (object objSub in walker.GetDirectories(objDir))
            {
                if (!UploadFolder(walker, objSub, Path.Combine(strLocalPath, walker.GetPath(objSub)), strFolder, fileTypes))
                    return false;
            }
            return true;
        }

        private void AddStatus(string message)
        {
            txtStatus.AppendText(message + Environment.NewLine);
        }
    }
}

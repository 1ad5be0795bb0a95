/*
 * Drives frmMain through its named controls against a fresh library folder made by
 * ulHelperTests.NewLibrary. Upload creates the form, selects the top-level Docs node, fills in the
 * local path and clicks Upload. PerformClick runs the whole upload before it returns, so the tests
 * can check the library folder and txtStatus right afterwards. Docs must exist in the library
 * before Upload is called, because the tree is built when the form loads.
 */
namespace ULUploader.Tests
{
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    public class frmMainTests
    {
        private static string NewLocalTree()
        {
            // The random folder keeps runs apart, and the last part, Tree, becomes the name of the
            // folder created in the library.
            string strLocal = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Tree");
            Directory.CreateDirectory(Path.Combine(strLocal, "Sub"));
            File.WriteAllText(Path.Combine(strLocal, "Sub", "two.pdf"), "pdf");
            return strLocal;
        }

        /// <summary>
        /// Shows the main window, selects the library folder Docs and presses Upload.
        /// </summary>
        private static frmMain Upload(string strLocal)
        {
            frmMain frm = new frmMain();
            frm.Show();
            TreeView tvLibrary = (TreeView)frm.Controls["tvLibrary"];
            // Single throws unless the library tree has exactly one top-level node named Docs.
            tvLibrary.SelectedNode = tvLibrary.Nodes.Cast<TreeNode>().Single(n => n.Text == "Docs");
            frm.Controls["txtLocalFolder"].Text = strLocal;
            ((Button)frm.Controls["btnUpload"]).PerformClick();
            return frm;
        }

        [Fact]
        public void UploadPutsTheSupportedFilesOfTheTreeIntoTheLibraryAndShowsThem()
        {
            string strLibrary = ulHelperTests.NewLibrary();
            Directory.CreateDirectory(Path.Combine(strLibrary, "Docs", "Tree"));
            // An older one.txt already in the target lets the test check that the upload replaces
            // it.
            File.WriteAllText(Path.Combine(strLibrary, "Docs", "Tree", "one.txt"), "old");
            string strLocal = NewLocalTree();
            File.WriteAllText(Path.Combine(strLocal, "one.txt"), "new");
            // The .exe extension is not among the file types this test run supports, so this file
            // must be skipped.
            File.WriteAllText(Path.Combine(strLocal, "skip.exe"), "exe");

            using (frmMain frm = Upload(strLocal))
            {
                Assert.Equal("new", File.ReadAllText(Path.Combine(strLibrary, "Docs", "Tree", "one.txt")));
                Assert.Equal("pdf", File.ReadAllText(Path.Combine(strLibrary, "Docs", "Tree", "Sub", "two.pdf")));
                Assert.False(File.Exists(Path.Combine(strLibrary, "Docs", "Tree", "skip.exe")));
                string strStatus = frm.Controls["txtStatus"].Text;
                Assert.Contains("Uploaded Docs\\Tree\\one.txt", strStatus);
                Assert.Contains("Uploaded Docs\\Tree\\Sub\\two.pdf", strStatus);
                Assert.Contains("Skipped skip.exe", strStatus);

                // Nodes[0] is Docs, and its first child is the Tree folder made by the upload.
                TreeNode tree = ((TreeView)frm.Controls["tvLibrary"]).Nodes[0].Nodes[0];
                Assert.Equal("Tree", tree.Text);
                // Folders are listed before files, so Sub comes before one.txt.
                Assert.Equal(new[] { "Sub", "one.txt" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal("two.pdf", tree.Nodes[0].Nodes[0].Text);
            }
        }

        [Fact]
        public void CancelInTheProgressWindowStopsTheUpload()
        {
            string strLibrary = ulHelperTests.NewLibrary();
            Directory.CreateDirectory(Path.Combine(strLibrary, "Docs"));
            string strLocal = NewLocalTree();
            // 4 << 20 is 4,194,304 bytes, so the file is copied in many chunks, which gives the
            // timer time to fire during the copy.
            File.WriteAllBytes(Path.Combine(strLocal, "big.txt"), new byte[4 << 20]);

            // A Windows Forms timer ticks on the UI thread, so its Tick runs only while the copy
            // loop lets window messages run through Application.DoEvents.
            using (Timer timer = new Timer { Interval = 1 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Waits for an open window titled Universal Library Status, then clicks the
                    // only button it has.
                    Form frmProgress = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Universal Library Status");
                    if (frmProgress != null)
                    {
                        timer.Stop();
                        frmProgress.Controls.OfType<Button>().Single().PerformClick();
                    }
                };
                timer.Start();
                using (frmMain frm = Upload(strLocal))
                {
                    Assert.Contains("Upload cancelled.", frm.Controls["txtStatus"].Text);
                }
            }
            // The cancelled big.txt is removed, and because a folder's files go before its
            // sub-folders, Sub\two.pdf is never uploaded.
            Assert.False(File.Exists(Path.Combine(strLibrary, "Docs", "Tree", "big.txt")));
            Assert.False(File.Exists(Path.Combine(strLibrary, "Docs", "Tree", "Sub", "two.pdf")));
        }
    }
}

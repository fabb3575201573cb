/*
 * UI tests for the program's main window, driven through its private event handlers with the
 * Private and Ui helpers. xUnit builds a new instance for each test, so each test gets a fresh
 * window and a fresh temporary folder; Dispose removes both. A typical test writes an archive and
 * opens it through the file dialog, then waits for the tree worker. Next it selects a tree node
 * and waits for the load thread that the selection starts. Finally it checks the tree, the grid,
 * the preview labels or the message-box texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    /// <summary>
    /// The main window's tasks, through its own handlers.
    /// </summary>
    public class WizardTests : IDisposable
    {
        /// <summary>
        /// A folder of this test's own, for the archives it writes and for exports.
        /// </summary>
        readonly string folder = Mail.NewFolder();
        readonly Wizard wizard = new Wizard();

        public WizardTests()
        {
            // Showing the window and handling the pending messages creates its controls and runs
            // its load code before the test starts.
            wizard.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            // The window is disposed before the folder is deleted, with all of the folder's
            // contents.
            wizard.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// "Foftable", answering the file dialog with the given archives.
        /// </summary>
        List<string> OpenArchives(params string[] archives)
        {
            // The handler opens the file dialog modally. The answer callback ignores the form it
            // is given and fills in the wizard's own fileDialog field instead, and the action then
            // waits for treeWorker to finish building the tree. The message-box texts seen during
            // the load are returned.
            return Ui.Run(delegate
            {
                Private.Call(wizard, "OnOpenArchivesClick", null, EventArgs.Empty);
                BackgroundWorker worker = Private.Get<BackgroundWorker>(wizard, "treeWorker");
                Ui.Pump(() => !worker.IsBusy);
            }, dialog => Ui.Open(Private.Get<OpenFileDialog>(wizard, "fileDialog"), archives));
        }

        TreeNode Root
        {
            // After a load, the first tree node stands for the chosen folder, and archives and
            // their folders sit below it.
            get { return wizard.treeViewLeftMenu.Nodes[0]; }
        }

        static string[] Texts(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        void Select(TreeNode node)
        {
            // Setting SelectedNode starts the wizard's folder load. loadThread is read only after
            // that, so the wait covers the thread this selection started.
            wizard.treeViewLeftMenu.SelectedNode = node;
            Thread loader = Private.Get<Thread>(wizard, "loadThread");
            Ui.Pump(() => !loader.IsAlive);
        }

        DataGridView Grid
        {
            get { return Private.Get<DataGridView>(wizard, "contentGrid"); }
        }

        string[] Subjects()
        {
            // Reads the Subject cell of each grid row, in row order.
            return Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Subject"].Value).ToArray();
        }

        string Label(string name)
        {
            return Private.Get<Label>(wizard, name).Text;
        }

        string[] Attachments()
        {
            return Private.Get<ListBox>(wizard, "fileList").Items.Cast<string>().ToArray();
        }

        [Fact]
        public void WindowIsCreatedWithItsControls()
        {
            // The expected texts follow the order of the top panel's Controls collection.
            Assert.Equal(new[] { "Url -> Html", "Url -> table", "Join", "Tbl1->folio", "-Folio", "Foftable" },
                Private.Get<Panel>(wizard, "topPanel").Controls.OfType<Button>().Select(b => b.Text).ToArray());
            Assert.Equal(21, wizard.treeViewLeftMenu.ImageList.Images.Count);
        }

        [Fact]
        public void Foftable_ShowsTheArchiveAndItsFolders()
        {
            OpenArchives(Mail.Archive(folder, "box.zip"));

            Assert.Equal(folder, Root.Text);
            // The expected tree is the folder, then the archive, then its top-level folders, then
            // their subfolders.
            Assert.Equal(new[] { "box.zip" }, Texts(Root.Nodes));
            Assert.Equal(new[] { "Inbox", "Sent" }, Texts(Root.Nodes[0].Nodes));
            Assert.Equal(new[] { "Sub" }, Texts(Root.Nodes[0].Nodes[0].Nodes));
            // The progress box is hidden again once the load has ended.
            Assert.False(Private.Get<GroupBox>(wizard, "progressGroup").Visible);
        }

        [Fact]
        public void Foftable_EvaluationListsOneArchiveOnly()
        {
            // Two archives are chosen, but only the first is listed, and a single message box is
            // shown.
            List<string> messages = OpenArchives(Mail.Archive(folder, "a.zip"), Mail.Archive(folder, "b.zip"));

            Assert.StartsWith("Evaluation period permits limited functionality.", Assert.Single(messages));
            Assert.Equal(new[] { "a.zip" }, Texts(Root.Nodes));
        }

        [Fact]
        public void Foftable_ADocxEntryGivesTheNextEntryItsPath()
        {
            OpenArchives(Mail.Archive(folder, "box.zip", new Dictionary<string, string>
            {
                { "Inbox/", null },
                { "path.docx", "Renamed/1.docx" },
                { "Sent/", null },
            }));

            // Here the .docx entry's content names a path. The folder list shows Renamed where
            // Sent would otherwise appear.
            Assert.Equal(new[] { "Inbox", "Renamed" }, Texts(Root.Nodes[0].Nodes));
        }

        [Fact]
        public void Foftable_AFileThatIsNoArchiveStillEndsTheLoad()
        {
            string broken = Path.Combine(folder, "broken.zip");
            File.WriteAllText(broken, "not an archive");

            OpenArchives(broken);

            // An unreadable file still gets its own node, and the load still ends with the
            // progress box hidden.
            Assert.Equal(new[] { "broken.zip" }, Texts(Root.Nodes));
            Assert.False(Private.Get<GroupBox>(wizard, "progressGroup").Visible);
        }

        [Fact]
        public void Foftable_ANestedHeaderPlacesItsFolderByItsQuotedSubject()
        {
            OpenArchives(Mail.Archive(folder, "box.zip", new Dictionary<string, string>
            {
                { "Inbox/", null },
                { "Inbox/nested.rar", "<subject>#8>\r\nSubject hex:#\"/Mail>Old/Sub/item\">\r\n" },
            }));

            // The path in the quoted subject, /Mail>Old/Sub/item, gives the folder Mail>Old with
            // Sub below it. The leading empty part and the final item add no folder.
            Assert.Equal(new[] { "Inbox", "Mail>Old" }, Texts(Root.Nodes[0].Nodes));
            Assert.Equal(new[] { "Sub" }, Texts(Root.Nodes[0].Nodes[1].Nodes));
        }

        [Fact]
        public void UrlToHtml_ListsTheRarArchivesOfAFolder()
        {
            // Only the sub folder holds an archive; the other folder holds just a text file.
            string scanned = Path.Combine(folder, "scan");
            Directory.CreateDirectory(Path.Combine(scanned, "sub"));
            Directory.CreateDirectory(Path.Combine(scanned, "other"));
            File.WriteAllText(Path.Combine(scanned, "other", "note.txt"), "no archive here");
            Mail.Archive(Path.Combine(scanned, "sub"), "box.rar");
            // The folder browser's path is set in advance, so the test only has to press OK.
            Private.Get<FolderBrowserDialog>(wizard, "folderBrowseDialog").SelectedPath = scanned;

            Ui.Run(delegate
            {
                Private.Call(wizard, "btnUrl2localhtml_Click", null, EventArgs.Empty);
                BackgroundWorker worker = Private.Get<BackgroundWorker>(wizard, "treeWorker");
                Ui.Pump(() => !worker.IsBusy);
            }, dialog => Ui.Press(dialog, "OK"));

            Assert.Equal(scanned, Root.Text);
            // Only folders that contain a .rar archive appear, so other is missing from the tree.
            Assert.Equal(new[] { "sub" }, Texts(Root.Nodes));
            Assert.Equal(new[] { "box.rar" }, Texts(Root.Nodes[0].Nodes));
            Assert.Equal(new[] { "Inbox", "Sent" }, Texts(Root.Nodes[0].Nodes[0].Nodes));

            Select(Root.Nodes[0].Nodes[0].Nodes[0]);

            // Inbox lists its own two messages, without the one in Inbox/Sub.
            Assert.Equal(new[] { "Hello Bob", "Second mail" }, Subjects());
        }

        [Fact]
        public void SelectingAFolder_ListsItsOwnMessagesAndTheCount()
        {
            OpenArchives(Mail.Archive(folder, "box.zip"));

            Select(Root.Nodes[0].Nodes[0]);

            // The grid has three columns: attachment, number and subject.
            Assert.Equal(new[] { "Att", "No", "Subject" }, Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToArray());
            Assert.Equal(new[] { "Hello Bob", "Second mail" }, Subjects());
            // Row numbers are strings counted from 1, so the second row holds "2".
            Assert.Equal("2", Grid.Rows[1].Cells["No"].Value);
            Assert.Equal("2 Messages", Private.Get<TextBox>(wizard, "inputBox").Text);
        }

        /// <summary>
        /// An activity item (its name ends in the stand-in's number for the item extension).
        /// </summary>
        static string Activity(string subject, string start, string due, bool propertyBlock)
        {
            // A null subject leaves out the subject line, and propertyBlock adds one closing
            // property line. Start and due dates go in unchanged, so a test can vary their format.
            return "<Summary>#IPM.Activity>\r\n" + (subject == null ? "" : "<WI D=\"0036\">#\"" + subject + "\">\r\n")
                + "<WI D=\"0041\">#8>" + start + "\r\n<WI D=\"0042\">#8>" + due + "\r\n" + (propertyBlock ? "<PV P=\"0029002F\">#end\r\n" : "");
        }

        [Fact]
        public void SelectingAFolder_ListsItsActivitiesAfterItsMails()
        {
            OpenArchives(Mail.Archive(folder, "box.zip", new Dictionary<string, string>
            {
                { "Inbox/", null },
                { "Inbox/mail.eml", Mail.Message("Hello Bob", "alice@example.com", "bob@example.com", null, "Body", null) },
                { "Inbox/call10143", Activity("Call Bob", "20240115", "20240116", true) },
                { "Inbox/visit10143", Activity("Visit Ann", "2024/1/5", "2024/1/9", false) },
                { "Inbox/note10143", Activity(null, "20240117", "20240118", true) },
            }));

            Select(Root.Nodes[0].Nodes[0]);

            // One mail and three activities make four rows, numbered 1 to 4. These include the
            // activity without a subject, the one with slash-separated dates and the one without a
            // property block.
            Assert.Equal(new[] { "1", "2", "3", "4" }, Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["No"].Value).ToArray());
        }

        [Fact]
        public void SelectingAFolderNamedLikeAMessage_ListsItsMessages()
        {
            OpenArchives(Mail.Archive(folder, "box.zip", new Dictionary<string, string>
            {
                { "Saved.eml/", null },
                { "Saved.eml/kept.eml", Mail.Message("Kept mail", "a@example.com", "b@example.com", null, "Body", null) },
            }));

            Select(Root.Nodes[0].Nodes[0]);

            // A folder whose name ends in .eml is still listed as a folder with its own messages.
            Assert.Equal(new[] { "Att", "No", "Subject" }, Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToArray());
            Assert.Equal(new[] { "Kept mail" }, Subjects());
        }

        [Fact]
        public void ClickingARow_PreviewsItsMessage()
        {
            OpenArchives(Mail.Archive(folder, "box.zip"));
            Select(Root.Nodes[0].Nodes[0]);

            // The first row is previewed as soon as the folder loads, without a click.
            Assert.Equal("Hello Bob", Label("subjectLabel"));
            // To and Cc show only the display name, while From shows the bare address.
            Assert.Equal("Bob", Label("toLabel"));
            Assert.Equal("alice@example.com", Label("fromLabel"));
            Assert.Equal("Carol", Label("ccLabel"));
            Assert.Equal(new[] { "notes.txt" }, Attachments());

            // Cell (2, 1) is the Subject column of the second row, so the second message is
            // previewed.
            Private.Call(wizard, "HandleGridCellClick", Grid, new DataGridViewCellEventArgs(2, 1));

            Assert.Equal("Second mail", Label("subjectLabel"));
            Assert.Equal("dave@example.com", Label("fromLabel"));
            // A message without attachments leaves the attachment list empty.
            Assert.Empty(Attachments());
        }

        [Fact]
        public void AnotherFolder_PreviewsItsOwnFirstMessage()
        {
            OpenArchives(Mail.Archive(folder, "box.zip"));
            Select(Root.Nodes[0].Nodes[0]);

            Select(Root.Nodes[0].Nodes[1]);

            Assert.Equal(new[] { "Sent item" }, Subjects());
            // After a switch of folder, the preview shows the new folder's first message, not the
            // row still shown from the previous folder.
            Assert.Equal("Sent item", Label("subjectLabel"));
            Private.Call(wizard, "HandleGridCellClick", Grid, new DataGridViewCellEventArgs(2, 0));
            Assert.Equal("Sent item", Label("subjectLabel"));
        }

        [Fact]
        public void Folio_OpensTheAboutDialog()
        {
            Form shown = null;
            Ui.Run(() => Private.Call(wizard, "OnAboutClick", null, EventArgs.Empty), dialog =>
            {
                shown = dialog;
                // The dialog is closed from within the callback, so the handler's modal call
                // returns.
                dialog.Close();
            });

            Assert.IsType<About>(shown);
        }

        [Fact]
        public void Join_OpensTheConverterOnTheCheckedArchives()
        {
            OpenArchives(Mail.Archive(folder, "box.zip"));
            // Checking the root also checks everything below it, so the archive is among the
            // checked files handed to the converter.
            Root.Checked = true;
            frmMainControl converter = null;

            Ui.Run(() => Private.Call(wizard, "btnCombineToOne_Click", null, EventArgs.Empty), dialog =>
            {
                converter = (frmMainControl)dialog;
                dialog.Close();
            });

            // The converter receives the archive's full path, along with the wizard itself and
            // evaluation-mode flags.
            Assert.Equal(new[] { folder + "\\box.zip" }, converter.srcMboxFiles.Cast<string>().ToArray());
            Assert.Same(wizard, converter.WizardForm);
            Assert.True(converter.blDemo);
            Assert.False(converter.blProfessionalEd);
            using (frmMainControl created = new frmMainControl())
            {
                // The title and caption it is given equal the Text of a newly created converter.
                Assert.Equal(created.Text, converter.strApplicationTitle);
                Assert.Equal(created.Text, converter.strMessageBoxCaption);
            }
        }

        [Fact]
        public void CheckingANode_ChecksEverythingBelowIt()
        {
            OpenArchives(Mail.Archive(folder, "box.zip"));

            Root.Nodes[0].Checked = true;

            Assert.True(Root.Nodes[0].Nodes[0].Nodes[0].Checked);
            Assert.True(Root.Nodes[0].Nodes[1].Checked);
            // Checking goes only downward: the root above the checked node stays unchecked.
            Assert.False(Root.Checked);
        }

        [Fact]
        public void UrlToTable_ReloadsTheSelectedFolder()
        {
            OpenArchives(Mail.Archive(folder, "box.zip"));
            Select(Root.Nodes[0].Nodes[1]);
            // The rows are cleared first, so the later subjects can only come from the reload.
            Grid.Rows.Clear();

            Private.Call(wizard, "btnUrlTabulation_Click", null, EventArgs.Empty);
            Thread loader = Private.Get<Thread>(wizard, "loadThread");
            Ui.Pump(() => !loader.IsAlive);

            Assert.Equal(new[] { "Sent item" }, Subjects());

            wizard.treeViewLeftMenu.SelectedNode = null;
            // With no node selected, the handler shows exactly one message box instead of loading.
            Assert.Single(Ui.Run(() => Private.Call(wizard, "btnUrlTabulation_Click", null, EventArgs.Empty)));
        }

        [Fact]
        public void TableToFolio_CopiesTheSelectedItemToAChosenFolder()
        {
            OpenArchives(Mail.Archive(folder, "box.zip"));
            Select(Root.Nodes[0].Nodes[0]);
            string target = Directory.CreateDirectory(Path.Combine(folder, "copies")).FullName;
            Private.Get<FolderBrowserDialog>(wizard, "exportFolderDialog").SelectedPath = target;
            // The current cell selects the second message as the one to copy.
            Grid.CurrentCell = Grid.Rows[1].Cells[2];

            // The export folder browser's path is set in advance, so pressing OK exports into the
            // target folder.
            Ui.Run(() => Private.Call(wizard, "btnImportTableLayout_Click", null, EventArgs.Empty), dialog => Ui.Press(dialog, "OK"));

            string copied = Assert.Single(Directory.GetFiles(target));
            // The copied file holds the second message's raw text, its Subject header included.
            Assert.Contains("Subject: Second mail", File.ReadAllText(copied));
        }

        [Fact]
        public void Max_GrowsTheGridOverThePreviewAndBack()
        {
            DataGridView grid = Grid;
            int top = grid.Top, height = grid.Height;
            SplitContainer split = Private.Get<SplitContainer>(wizard, "splitContainer");

            Private.Call(wizard, "btnMaxRow_Click", null, EventArgs.Empty);
            Application.DoEvents();
            // Maximized, the grid keeps its top and reaches down to the bottom of the split
            // container's second panel, and the preview panel is hidden.
            Assert.Equal(new[] { top, split.Panel2.Height }, new[] { grid.Top, grid.Bottom });
            Assert.False(Private.Get<Panel>(wizard, "previewPanel").Visible);

            Private.Call(wizard, "btnMaxRow_Click", null, EventArgs.Empty);
            Application.DoEvents();
            // The second call restores the grid's first position and size and shows the preview
            // again.
            Assert.Equal(new[] { top, height }, new[] { grid.Top, grid.Height });
            Assert.True(Private.Get<Panel>(wizard, "previewPanel").Visible);
        }

        [Fact]
        public void Closing_AsksRunningLoadsToStop()
        {
            wizard.Close();

            // Closing the window sets the flag that running loads check in order to stop.
            Assert.True(Private.Get<bool>(wizard, "CancelRequested"));
        }
    }
}

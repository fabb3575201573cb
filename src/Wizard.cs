/*
 * Runs the main window, which shows a mailbox file as a folder tree on the left and a grid of
 * items on the right. OnOpenArchivesClick clears the folder records and the tree, then starts
 * treeWorker. AddNode and AddTreeNode grow the tree, and AddNode also records each folder name
 * with its parent path in folderInfos. The Add...Row methods and SetProgressText may be called
 * from any thread: off the UI thread they re-run themselves through Invoke, so every control
 * update happens on the form's thread. Each row method takes an iTotal status code that sets the
 * text above the grid, and it appends one grid row when an item is given.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using Aspose.Email;
using Aspose.Email.Outlook.Pst;
using Aspose.Email.Outlook;
using System.Collections;
using System.Drawing.Imaging;

using SharpCompress.Writers;
using SharpCompress.Common;
using NReco.PdfGenerator;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Microsoft.Win32;
using GridPainting;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        #region Variables

        bool folderHasTasks;
        int FileCount;
        TreeNode pstRootNode;
        /// <summary>
        /// Set by AddTreeNode to the node it just added, whether that node is the root or a child.
        /// </summary>
        TreeNode LastTreeNode;
        bool AllowMultiple;
        bool FileLimitDisabled;
        public int iTotalCalendars;
        /// <summary>
        /// Set to true by OnOpenArchivesClick when the file dialog is not cancelled.
        /// </summary>
        bool UseFileDialog;
        bool IgnoreFileLimits;
        string RootPath;
        string currentFolderName;
        Thread loadThread;
        Thread exportThread;
        bool FileSelected;
        bool CancelRequested;
        Icon wizardIcon;
        int gridViewWidth;
        int itemTotal;
        int calendarCount;
        int browserWidth;
        int inboxCount;
        int listBoxWidth;
        int noteCount;
        int journalCount;
        int attachmentCount;
        int deletedCount;
        int errorCount;
        List<MapiTask> mapiTasks = new List<MapiTask>();
        int selectedImageIndex = -1;
        string inputPath = string.Empty;
        string outputPath = string.Empty;
        string registryPath = string.Empty;
        string currentState = string.Empty;
        List<string> folderNames = new List<string>();
        List<string> fileNames = new List<string>();
        List<int> folderIds = new List<int>();
        ArrayList entries = new ArrayList();
        /// <summary>
        /// Holds the Att value of the most recent item passed to AddInboxRow and is overwritten on
        /// every row.
        /// </summary>
        string attachmentName = string.Empty;
        string archivePath = string.Empty;
        /// <summary>
        /// Holds one record per folder name added by AddNode, with the parent's full path; it is
        /// cleared at the start of each OnOpenArchivesClick, before the dialog opens.
        /// </summary>
        List<FolderInfoClass> folderInfos = new List<FolderInfoClass>();

        #endregion

        #region Controls

        IContainer components;
        Button openArchivesButton;
        OpenFileDialog fileDialog;
        FolderBrowserDialog folderBrowseDialog;
        Button aboutButton;
        Panel topPanel;
        Button copyItemButton;
        Label licenseLabel;
        Button converterButton;
        SplitContainer splitContainer;
        public TreeView treeViewLeftMenu;
        Button maximizeGridButton;
        DataGridView contentGrid;
        TextBox inputBox;
        Panel previewPanel;
        Label subjectLabel;
        Label ccLabel;
        Label toLabel;
        Label fromLabel;
        Label noteLabel;
        Label journalLabel;
        Label folderLabel;
        Label attachmentLabel;
        Panel mainPanel;
        TabControl contentTabs;
        TabPage contentTab;
        TextBox detailsTextBox;
        WebBrowser pageBrowser;
        TabPage logTab;
        ListBox fileList;
        TextBox searchTextBox;
        ImageList treeImages;
        Button refreshButton;
        PictureBox logoPictureBox;
        PictureBox spinnerPictureBox;
        PictureBox progressPictureBox;
        Button scanFolderButton;
        GroupBox progressGroup;
        ProgressBar progressBar;
        Label statusLabel;
        BackgroundWorker treeWorker;
        TextBox progressTextBox;
        FolderBrowserDialog exportFolderDialog;

        #endregion

        public Wizard()
        {
            InitializeComponent();

            // Closing the window goes through Wizard_FormClosing, which is subscribed once for
            // each form instance.
            FormClosing += new FormClosingEventHandler(Wizard_FormClosing);
        }

        /// <summary>
        /// Appends one child to nodes, with ParentFolder as the node key and value as its text,
        /// then picks an icon from the folder name and records the folder in folderInfos. An empty
        /// value adds nothing. Any exception is caught and discarded, so a null folderInfo leaves
        /// the node in the tree without a matching folderInfos record.
        /// </summary>
        public void AddNode(string ParentFolder, TreeNodeCollection nodes, string value, FolderInfo folderInfo)
        {
            try
            {
                if (value.Length > 0)
                {
                    nodes.Add(ParentFolder, value);

                    #region Set icons for folder

                    // The name is lower-cased and trimmed, then tested against lookup strings in a
                    // fixed order, and the first containment match sets the icon of the node just
                    // added (the last one in nodes). For example, a name containing both the first
                    // and second lookup strings gets image 3, not 4. A name that matches none
                    // keeps the tree view's default image.
                    if (value.ToLower().Trim().Contains(StringTable.GetString(362)))
                        nodes[nodes.Count - 1].ImageIndex = 3;
                    else if (value.ToLower().Trim().Contains(StringTable.GetString(139)))
                        nodes[nodes.Count - 1].ImageIndex = 4;
                    else if (value.ToLower().Trim().Contains(StringTable.GetString(269)))
                        nodes[nodes.Count - 1].ImageIndex = 5;
                    else if (value.ToLower().Trim().Contains(StringTable.GetString(201)))
                        nodes[nodes.Count - 1].ImageIndex = 8;
                    else if (value.ToLower().Trim().Contains(StringTable.GetString(410)))
                        nodes[nodes.Count - 1].ImageIndex = 2;
                    else if (value.ToLower().Trim().Contains(StringTable.GetString(233)))
                        nodes[nodes.Count - 1].ImageIndex = 14;

                    else if (value.ToLower().Trim().Contains(StringTable.GetString(301)))
                        nodes[nodes.Count - 1].ImageIndex = 17;

                    else if (value.ToLower().Trim().Contains(StringTable.GetString(440)))
                        nodes[nodes.Count - 1].ImageIndex = 18;
                    else if (value.ToLower().Trim().Contains(StringTable.GetString(25604)))
                        nodes[nodes.Count - 1].ImageIndex = 9;
                    else if (value.ToLower().Trim().Contains(StringTable.GetString(462)))
                        nodes[nodes.Count - 1].ImageIndex = 13;
                    else if (value.ToLower().Trim().Contains(StringTable.GetString(25619)))
                        nodes[nodes.Count - 1].ImageIndex = 6;

                    // The folder is recorded whether or not an icon matched; Parent is the full
                    // path reported by folderInfo, not anything read from the tree.
                    folderInfos.Add(new FolderInfoClass { FolderName = value, Parent = folderInfo.RetrieveFullPath() });
                    #endregion
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Updates the status text above the grid from iTotal and, when CC is non-null, appends one
        /// calendar row. iTotal is a code: 0 and 1 show loading text, -1 shows the grid's current
        /// row count, -2 clears the text, and any other value is shown as a count.
        /// </summary>
        private void AddCalendarRow(CalendarClass CC, int iTotal)
        {
            try
            {

                if (contentGrid.InvokeRequired == false)
                {
                    // Values 0 and 1 act as status codes, so they never appear as a count; iTotal
                    // 25 gives "25 Messages".
                    if (iTotal == 0)
                        inputBox.Text = "Loading Messages....";
                    else if (iTotal == 1)
                        inputBox.Text = "Loading Details....";
                    else if (iTotal == -1)
                    {
                        // For -1 the count comes from the grid itself: with 3 rows the text
                        // becomes "3 Messages", and with no rows it is cleared.
                        if (contentGrid.Rows.Count <= 0)
                            inputBox.Text = string.Empty;
                        else
                            inputBox.Text = contentGrid.Rows.Count.ToString() + " Messages";
                    }
                    else if (iTotal != -2)
                        inputBox.Text = iTotal.ToString() + " Messages";
                    else
                        inputBox.Text = string.Empty;

                    if (CC != null)
                    {
                        // The new row is the last one, so Rows.Count - 1 addresses it. Cells are
                        // found by column name, so the grid must already have columns named No,
                        // Starting Date and Subject; otherwise the lookup throws and the exception
                        // is discarded, leaving the row partly filled.
                        contentGrid.Rows.Add();
                        int rowIndex_GLBL = contentGrid.Rows.Count;
                        contentGrid.Rows[rowIndex_GLBL - 1].Cells["No"].Value = CC.Serial;
                        contentGrid.Rows[rowIndex_GLBL - 1].Cells["Starting Date"].Value = CC.StartingDate;
                        contentGrid.Rows[rowIndex_GLBL - 1].Cells["Subject"].Value = CC.Subject;
                    }
                }
                else
                {
                    // When called from a worker thread, the method re-runs itself on the form's
                    // thread. Invoke is synchronous, so the worker waits until the row has been
                    // added.
                    CalendarCountHandler t = new CalendarCountHandler(AddCalendarRow);
                    this.Invoke(t, new object[] { CC, iTotal });
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Uses the same status codes as AddCalendarRow, but the appended row carries a contact's
        /// name, company, email, job title, web page, addresses, and phone and fax numbers.
        /// </summary>
        private void AddContactRow(ContactsClass CC, int iTotal)
        {
            try
            {

                if (contentGrid.InvokeRequired == false)
                {
                    if (iTotal == 0)
                        inputBox.Text = "Loading Messages....";
                    else if (iTotal == 1)
                        inputBox.Text = "Loading Details....";
                    else if (iTotal == -1)
                    {
                        if (contentGrid.Rows.Count <= 0)
                            inputBox.Text = string.Empty;
                        else
                            inputBox.Text = contentGrid.Rows.Count.ToString() + " Messages";
                    }
                    else if (iTotal != -2)
                        inputBox.Text = iTotal.ToString() + " Messages";
                    else
                        inputBox.Text = string.Empty;

                    if (CC != null)
                    {
                        // Each cell is looked up by column name, so the grid must hold all twelve
                        // contact columns. A missing column stops the fill at that cell, and the
                        // exception is discarded.
                        int rowIndex = contentGrid.Rows.Add();
                        int rowIndex2 = contentGrid.Rows.Count;
                        contentGrid.Rows[rowIndex2 - 1].Cells["No"].Value = CC.SNo;
                        contentGrid.Rows[rowIndex2 - 1].Cells["Full Name"].Value = CC.FullName;
                        contentGrid.Rows[rowIndex2 - 1].Cells["Company"].Value = CC.Company;
                        contentGrid.Rows[rowIndex2 - 1].Cells["Email"].Value = CC.Email;
                        contentGrid.Rows[rowIndex2 - 1].Cells["Job Title"].Value = CC.JobTitle;
                        contentGrid.Rows[rowIndex2 - 1].Cells["Web Page"].Value = CC.WebPageAddress;
                        contentGrid.Rows[rowIndex2 - 1].Cells["Business Address"].Value = CC.BusinessAddress;
                        contentGrid.Rows[rowIndex2 - 1].Cells["Business Phone"].Value = CC.BusinessPhoneNo;
                        contentGrid.Rows[rowIndex2 - 1].Cells["Home Phone"].Value = CC.HomePhoneNo;
                        contentGrid.Rows[rowIndex2 - 1].Cells["Business Fax"].Value = CC.BusinessFaxNo;
                        contentGrid.Rows[rowIndex2 - 1].Cells["Mobile Phone"].Value = CC.MobilePhoneNo;
                        contentGrid.Rows[rowIndex2 - 1].Cells["Home Address"].Value = CC.HomeAddress;

                    }
                }
                else
                {
                    // Marshals to the UI thread in the same way as AddCalendarRow, blocking the
                    // caller until the row exists.
                    ContactRowHandler t = new ContactRowHandler(AddContactRow);
                    this.Invoke(t, new object[] { CC, iTotal });
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes a progress message into progressTextBox. Values 0 and 1 give fixed loading and
        /// filtering text, and any other value is shown against a fixed total of two, so 2 gives "2
        /// out of 2 records."
        /// </summary>
        private void SetProgressText(int iTotal)
        {
            try
            {
                // The thread check is made on contentGrid rather than on progressTextBox, so it
                // relies on both controls having been created on the same thread.
                if (contentGrid.InvokeRequired == false)
                {
                    if (iTotal == 0)
                        progressTextBox.Text = "Loading Messages....";
                    else if (iTotal == 1)
                        progressTextBox.Text = "Filtering Dataset....";
                    else
                        progressTextBox.Text = iTotal.ToString() + " out of 2 records.";
                }
                else
                {
                    CounterUpdateHandler t = new CounterUpdateHandler(SetProgressText);
                    this.Invoke(t, new object[] { iTotal });
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Uses the same iTotal handling as AddCalendarRow; a non-null item adds an inbox row with
        /// a serial, a subject and an attachment marker.
        /// </summary>
        private void AddInboxRow(InBoxClass CC, int iTotal)
        {
            try
            {

                if (contentGrid.InvokeRequired == false)
                {
                    if (iTotal == 0)
                        inputBox.Text = "Loading Messages....";
                    else if (iTotal == 1)
                        inputBox.Text = "Loading Details....";
                    else if (iTotal == -1)
                    {
                        if (contentGrid.Rows.Count <= 0)
                            inputBox.Text = string.Empty;
                        else
                            inputBox.Text = contentGrid.Rows.Count.ToString() + " Messages";
                    }
                    else if (iTotal != -2)
                        inputBox.Text = iTotal.ToString() + " Messages";
                    else
                        inputBox.Text = string.Empty;

                    if (CC != null)
                    {
                        // attachmentName keeps the Att of the latest item shown and is overwritten
                        // on every call with an item, even when Att is not "Yes".
                        attachmentName = CC.Att;
                        int rowIndex = contentGrid.Rows.Add();
                        int rowIndex_GLBL = contentGrid.Rows.Count;

                        // The comparison is exact and case-sensitive: only "Yes" fills the Att
                        // cell, using a lookup string, while "yes" or any other value leaves the
                        // cell empty.
                        if (CC.Att == "Yes")
                            contentGrid.Rows[rowIndex_GLBL - 1].Cells["Att"].Value = StringTable.GetString(26102);

                        contentGrid.Rows[rowIndex_GLBL - 1].Cells["No"].Value = CC.Serial;
                        contentGrid.Rows[rowIndex_GLBL - 1].Cells["Subject"].Value = CC.Subject;
                    }
                }
                else
                {
                    InBoxCountHandler t = new InBoxCountHandler(AddInboxRow);
                    this.Invoke(t, new object[] { CC, iTotal });
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Uses the same status handling as AddCalendarRow, except that code 1 shows a
        /// record-number loading text; a non-null task adds its serial, sender name and subject.
        /// </summary>
        private void AddTaskRow(TasksClass CC, int iTotal)
        {
            try
            {

                if (contentGrid.InvokeRequired == false)
                {
                    if (iTotal == 0)
                        inputBox.Text = "Loading Messages....";
                    else if (iTotal == 1)
                        inputBox.Text = "Loading Details - Record No.... ";
                    else if (iTotal == -1)
                    {
                        if (contentGrid.Rows.Count <= 0)
                            inputBox.Text = string.Empty;
                        else
                            inputBox.Text = contentGrid.Rows.Count.ToString() + " Messages";
                    }
                    else if (iTotal != -2)
                        inputBox.Text = iTotal.ToString() + " Messages";
                    else
                        inputBox.Text = string.Empty;

                    if (CC != null)
                    {
                        // Columns No, Sender Name and Subject must exist in the grid for the fill
                        // to complete; a missing one stops it and the exception is discarded.
                        contentGrid.Rows.Add();
                        int rowIndex_GLBL = contentGrid.Rows.Count;
                        contentGrid.Rows[rowIndex_GLBL - 1].Cells["No"].Value = CC.Serial;
                        contentGrid.Rows[rowIndex_GLBL - 1].Cells["Sender Name"].Value = CC.SenderName;
                        contentGrid.Rows[rowIndex_GLBL - 1].Cells["Subject"].Value = CC.Subject;
                    }
                }
                else
                {
                    TaskRowHandler t = new TaskRowHandler(AddTaskRow);
                    this.Invoke(t, new object[] { CC, iTotal });
                }
            }
            catch
            {

            }
        }

        private void OnAboutClick(object sender, EventArgs e)
        {
            // ShowDialog is modal, so this form takes no input until the About window closes.
            DialogResult result5 = new About().ShowDialog();
        }

        #region Folder Level Tree View

        /// <summary>
        /// Adds a node whose key and text are both strSource, with iImage as its image and yImage
        /// as its selected image. When the tree is empty, the node becomes the root, is selected
        /// and gets focus, and treeNodes is not used, so it may be null on that first call. Later
        /// calls add the node under treeNodes.
        /// </summary>
        public void AddTreeNode(TreeNode treeNodes, string strSource, int iImage, int yImage)
        {

            // statusLabel always names the latest source added, whether root or child.
            statusLabel.Text = strSource + " Contents";

            if (treeViewLeftMenu.Nodes.Count == 0)
            {
                LastTreeNode = treeViewLeftMenu.Nodes.Add(strSource, strSource, iImage, yImage);
                treeViewLeftMenu.SelectedNode = treeViewLeftMenu.Nodes[0];
                treeViewLeftMenu.Focus();
            }
            else
                LastTreeNode = treeNodes.Nodes.Add(strSource, strSource, iImage, yImage);
            // Every call expands the whole tree, so children added later are visible without the
            // user opening their parents.
            treeViewLeftMenu.ExpandAll();
        }

        #endregion

        #region Menu Items

        /// <summary>
        /// Opens a mailbox file and starts reading it on treeWorker.
        /// </summary>
        private void OnOpenArchivesClick(object sender, EventArgs e)
        {
            // Any exception lands in the catch, which hides the progress group; this includes the
            // InvalidOperationException from RunWorkerAsync when treeWorker is still busy.
            try
            {
                // Folder records are cleared before the dialog opens, so even a cancelled dialog
                // leaves folderInfos empty.
                folderInfos.Clear();
                progressPictureBox.Visible = false;
                DialogResult result2 = fileDialog.ShowDialog();
                // Only Cancel stops the load; any other result goes ahead with the selected file.
                if (result2 != DialogResult.Cancel)
                {
                    progressGroup.Visible = true;
                    
                    inputBox.Text = "Reading PST File....";

                    UseFileDialog = true;
                    progressPictureBox.Visible = false;

                    
                    // The tree is emptied before the worker starts, so AddTreeNode's empty-tree
                    // branch makes the first node added the new root.
                    treeViewLeftMenu.Nodes.Clear();

                    maximizeGridButton.Visible = true;
                    // RunWorkerAsync returns at once and the reading continues on a background
                    // thread, so this click handler does not wait for it.
                    treeWorker.RunWorkerAsync();
                }
            }
            catch
            {
                progressGroup.Visible = false;
            }
        }

        #endregion
    }
}

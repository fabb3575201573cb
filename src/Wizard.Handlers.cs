using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        #region Calendar Tags

        // The tag names that CreateCalendarIcsFile looks for in an exported calendar item.
        // Nothing in the program sets them, so no tag that needs one is matched.
        string sFilename, sfilename, sdata, sfilelen00, sfilelen01, sDATA, sFILENAME01, sFILENAME, sBase64, sFilelen00;
        string sndPayloadTag, sdnParameter, sAttendeeEmail, sOEmail, sCNName, sACName, sCategories, sCLASS, sLM;
        string sOutputDirectoryFolderName;

        #endregion

        int gridTop;
        bool gridMaximized;

        #region Tree

        /// <summary>
        /// Adds each folder of an archive path, e.g. "Inbox/Sub/", under the archive's node,
        /// once: folders already in the tree are walked through, not added again.
        /// </summary>
        private void AfterSplit(string path, TreeNode parent, int type)
        {
            if (treeViewLeftMenu.InvokeRequired)
            {
                treeViewLeftMenu.Invoke(new MethodInvoker(delegate { AfterSplit(path, parent, type); }));
                return;
            }
            TreeNode node = parent;
            foreach (string folder in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                TreeNode child = null;
                foreach (TreeNode existing in node.Nodes)
                {
                    if (existing.Text == folder)
                        child = existing;
                }
                if (child == null)
                {
                    AddNode(node.Text, node.Nodes, folder, null);
                    child = node.Nodes[node.Nodes.Count - 1];
                }
                node = child;
            }
        }

        /// <summary>
        /// Ends a tree load: the progress group goes and the whole tree is shown.
        /// </summary>
        private void OnTreeFilled()
        {
            if (treeViewLeftMenu.InvokeRequired)
            {
                treeViewLeftMenu.Invoke(new FillTreeHandler(OnTreeFilled));
                return;
            }
            progressGroup.Visible = false;
            inputBox.Text = string.Empty;
            treeViewLeftMenu.ExpandAll();
        }

        private void treeViewLeftMenu_AfterSelect(object sender, TreeViewEventArgs e)
        {
            RefreshSelectedFolder();
        }

        /// <summary>
        /// Children follow their node's check mark; each child's own AfterCheck passes it on.
        /// </summary>
        private void treeViewLeftMenu_AfterCheck(object sender, TreeViewEventArgs e)
        {
            foreach (TreeNode child in e.Node.Nodes)
                child.Checked = e.Node.Checked;
        }

        private void AddCheckedArchives(TreeNodeCollection nodes, ArrayList files)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Checked && File.Exists(node.FullPath))
                    files.Add(node.FullPath);
                AddCheckedArchives(node.Nodes, files);
            }
        }

        #endregion

        #region Grid

        private void ShowInboxData()
        {
            contentGrid.Columns.Add("Att", "Att");
            contentGrid.Columns.Add("No", "No");
            contentGrid.Columns.Add("Subject", "Subject");
            contentGrid.Columns["Att"].Width = 40;
            contentGrid.Columns["No"].Width = 50;
            contentGrid.Columns["Subject"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        private void ShowCalendar()
        {
            contentGrid.Columns.Add("No", "No");
            contentGrid.Columns.Add("Starting Date", "Starting Date");
            contentGrid.Columns.Add("Subject", "Subject");
            contentGrid.Columns["No"].Width = 50;
            contentGrid.Columns["Starting Date"].Width = 160;
            contentGrid.Columns["Subject"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        /// <summary>
        /// Selects a grid row and previews its item; called from the loading thread as well.
        /// </summary>
        private void UpdateGridRow(int index, int entryIndex, int gridRow)
        {
            if (contentGrid.InvokeRequired)
            {
                contentGrid.Invoke(new GridRowHandler(UpdateGridRow), new object[] { index, entryIndex, gridRow });
                return;
            }
            if (gridRow < contentGrid.Rows.Count)
                contentGrid.Rows[gridRow].Selected = true;
            RenderMessage(index, entryIndex, gridRow);
        }

        /// <summary>
        /// Previews the clicked row. folderIds holds each row's item number, which counts from 1.
        /// </summary>
        private void HandleGridCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= folderIds.Count)
                return;
            RenderMessage(e.RowIndex, folderIds[e.RowIndex] - 1, e.RowIndex);
        }

        /// <summary>
        /// Keeps a preview label on one line.
        /// </summary>
        private void clear(ref Label label)
        {
            label.Text = label.Text.Replace("\r", string.Empty).Replace("\n", " ");
        }

        private void CompleteImport()
        {
            if (contentGrid.InvokeRequired)
            {
                contentGrid.Invoke(new SimpleHandler(CompleteImport));
                return;
            }
            progressTextBox.Text = string.Empty;
        }

        #endregion

        #region Form

        private void Wizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            CancelRequested = true;
        }

        /// <summary>
        /// Keeps the grid's distance from the top of the pane, the strip that the top panel covers.
        /// </summary>
        private void SaveLayoutSizes(object sender, EventArgs e)
        {
            gridTop = contentGrid.Top;
        }

        /// <summary>
        /// The grid keeps its top edge below the top panel when the pane changes height.
        /// </summary>
        private void Wizard_Resize(object sender, EventArgs e)
        {
            if (gridTop > 0)
                contentGrid.Height = splitContainer.Panel2.Height - gridTop - (gridMaximized ? 0 : previewPanel.Height);
        }

        #endregion

        #region Buttons

        /// <summary>
        /// Lists the .rar archives of a chosen folder and its subfolders in the tree.
        /// </summary>
        private void btnUrl2localhtml_Click(object sender, EventArgs e)
        {
            try
            {
                folderInfos.Clear();
                progressPictureBox.Visible = false;
                if (folderBrowseDialog.ShowDialog() == DialogResult.OK)
                {
                    progressGroup.Visible = true;
                    UseFileDialog = false;
                    RootPath = folderBrowseDialog.SelectedPath;
                    treeViewLeftMenu.Nodes.Clear();
                    maximizeGridButton.Visible = true;
                    treeWorker.RunWorkerAsync();
                }
            }
            catch
            {
                progressGroup.Visible = false;
            }
        }

        /// <summary>
        /// Opens the converter on the checked archives. Nothing licenses this build, so the
        /// converter runs as the demo edition.
        /// </summary>
        private void btnCombineToOne_Click(object sender, EventArgs e)
        {
            frmMainControl converter = new frmMainControl();
            converter.WizardForm = this;
            AddCheckedArchives(treeViewLeftMenu.Nodes, converter.srcMboxFiles);
            converter.strApplicationTitle = converter.Text;
            converter.strMessageBoxCaption = converter.Text;
            converter.blDemo = true;
            converter.ShowDialog(this);
        }

        private void btnUrlTabulation_Click(object sender, EventArgs e)
        {
            RefreshSelectedFolder();
        }

        /// <summary>
        /// Copies the selected row's item file into a chosen folder.
        /// </summary>
        private void btnImportTableLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (contentGrid.CurrentRow == null || contentGrid.CurrentRow.Index >= fileNames.Count)
                    return;
                string itemFile = fileNames[contentGrid.CurrentRow.Index];
                if (exportFolderDialog.ShowDialog() == DialogResult.OK)
                    File.Copy(itemFile, exportFolderDialog.SelectedPath + "\\" + Path.GetFileName(itemFile), true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Grows the grid over the preview panel below it, and back.
        /// </summary>
        private void btnMaxRow_Click(object sender, EventArgs e)
        {
            gridMaximized = !gridMaximized;
            previewPanel.Visible = !gridMaximized;
            Wizard_Resize(sender, e);
        }

        #endregion
    }
}

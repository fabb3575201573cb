/*
 * Builds the folder tree of a mail archive and prepares the content grid for the folder the user
 * picks. MakeTreeViewMenu walks a PersonalStorage folder recursively and adds one node per folder,
 * using the shared currentFolderName field to pass the parent's name to AddNode.
 * RefreshSelectedFolder traces the selected node back to the archive file on disk and stores the
 * folder path inside that file in inputPath. It then resets the grid columns for a message,
 * calendar or contact view and starts RefreshView on a new thread.
 */
using Aspose.Email.Outlook.Pst;
using Aspose.Email.Mapi;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Aspose.Email;
using System.IO;
using System.Text;
using System.Threading;


namespace QuadeRio
{
    public partial class Wizard : Form
    {

        #region Methods

        /// <summary>
        /// Adds each contact column only when no column of that name exists, so repeated calls
        /// never duplicate columns.
        /// </summary>
        public void MakeContactDatatable()
        {
            try
            {
                {
                    if (!contentGrid.Columns.Contains("sNo"))
                    {
                        contentGrid.Columns.Add("sNo", "sNo");
                    }
                    if (!contentGrid.Columns.Contains("FirstName"))
                    {
                        contentGrid.Columns.Add("FirstName", "FirstName");
                    }
                    if (!contentGrid.Columns.Contains("MiddleName"))
                    {
                        contentGrid.Columns.Add("MiddleName", "MiddleName");
                    }
                    if (!contentGrid.Columns.Contains("LastName"))
                    {
                        contentGrid.Columns.Add("LastName", "LastName");
                    }
                    if (!contentGrid.Columns.Contains("Gender"))
                    {
                        contentGrid.Columns.Add("Gender", "Gender");
                    }
                    if (!contentGrid.Columns.Contains("Profession"))
                    {
                        contentGrid.Columns.Add("Profession", "Profession");
                    }

                    if (!contentGrid.Columns.Contains("FatherName"))
                    {
                        contentGrid.Columns.Add("FatherName", "FatherName");
                    }
                    if (!contentGrid.Columns.Contains("MotherName"))
                    {
                        contentGrid.Columns.Add("MotherName", "MotherName");
                    }
                    if (!contentGrid.Columns.Contains("EmailId"))
                        contentGrid.Columns.Add("EmailId", "EmailId");

                    if (!contentGrid.Columns.Contains("EmailId2"))
                    {
                        contentGrid.Columns.Add("EmailId2", "EmailId2");
                    }

                    if (!contentGrid.Columns.Contains("EmailId3"))
                    {
                        contentGrid.Columns.Add("EmailId3", "EmailId3");
                    }

                    if (!contentGrid.Columns.Contains("EmailId4"))
                    {
                        contentGrid.Columns.Add("EmailId4", "EmailId4");
                    }
                    
                    // Widths are set by position, so they land on sNo through Gender only when the
                    // grid was empty before the adds; any exception here, such as having too few
                    // columns, is swallowed by the empty catch.
                    contentGrid.Columns[0].Width = 50;
                    contentGrid.Columns[1].Width = 260;
                    contentGrid.Columns[2].Width = 200;
                    contentGrid.Columns[3].Width = 260;
                    contentGrid.Columns[4].Width = 260;
                }
            }
            catch { }
        }

        // Make tree view menu 
        public void MakeTreeViewMenu(FolderInfo folderInfo, PersonalStorage pst, TreeNodeCollection node, int nodepos)
        {
            // Probes indexes 0 to 29. The first index that throws sets nodepos to the index before
            // it and ends the loop. With three nodes, i=3 fails and nodepos becomes 2. If all 30
            // indexes exist, the nodepos passed in is kept.
            int i = 0;
            for (i = 0; i < 30; i++)
            {
                try
                {
                    string s = node[i].Text;
                }
                catch
                {
                    nodepos = i - 1;
                    i = 100;
                }
            }

            string currentfoldername = this.currentFolderName;

            TreeNodeCollection subnode = node[nodepos].Nodes;

            // The label joins the name, a dot and the item count: Inbox with 12 items gives
            // "Inbox.12", and an empty display name gives "Unknown.12".
            object[] parms = new object[] { folderInfo.DisplayName, ".", folderInfo.ContentCount, "" };
            if (folderInfo.DisplayName.Length == 0)
            {
                parms = new object[] { "Unknown", ".", folderInfo.ContentCount, "" };
            }
            
            AddNode(currentfoldername, subnode, string.Concat(parms), folderInfo);

            if (folderInfo.HasSubFolders)
            {
                // currentFolderName is set before recursing so AddNode receives the parent's
                // name, and restored afterwards, so a later sibling sees its own parent's name.
                this.currentFolderName = folderInfo.DisplayName;
                // When the display name equals this literal, the children get an empty parent name
                // instead.
                if (this.currentFolderName == "WelviTecProjects150") this.currentFolderName = string.Empty;
                foreach (FolderInfo folder in folderInfo.GetSubFolders())
                {
                    // Each child goes under the node chosen above, and the probe in the recursive
                    // call then picks the last child in that collection.
                    MakeTreeViewMenu(folder, pst, node[nodepos].Nodes, nodepos);
                }
            }
            this.currentFolderName = currentfoldername;

        }

        /// <summary>
        /// Encodes the license text as UTF-8 and hands it to SetLicense through an in-memory
        /// stream.
        /// </summary>
        private void ApplyLicense()
        { 
            Aspose.Email.License license = new Aspose.Email.License();

            string licenseText = "ASPOSE_EMAIL_LICENSE_XML";
            byte[] byteArray = Encoding.UTF8.GetBytes(licenseText);
            MemoryStream stream = new MemoryStream(byteArray);
            license.SetLicense(stream);
        }

        private void RefreshSelectedFolder()
        {          
            try
            {
                {
                    // Nothing happens until an archive path has been set.
                    if (archivePath == string.Empty)
                    {
                        return;
                    }
                    folderNames.Clear();
                    // Collects node names from the selected node up to the root, so the root's
                    // name is last in folderNames.
                    folderNames.Add(treeViewLeftMenu.SelectedNode.Name);
                    TreeNode tnParent = treeViewLeftMenu.SelectedNode.Parent;
                    while (tnParent != null)
                    {
                        folderNames.Add(tnParent.Name);
                        tnParent = tnParent.Parent;
                    }
                    string mm = string.Empty;
                    string containterpath = string.Empty;
                    // Rebuilds a disk path from the root downward, joining names with backslashes,
                    // and stops at the first prefix that is an existing file. For the names C:,
                    // mail, a.pst and Inbox, the prefix C:\mail\a.pst becomes archivePath. If no
                    // prefix is a file, the method returns with the grid untouched.
                    for (int c = (folderNames.Count - 1); c >= 0; c--)
                    {
                        string cp = folderNames[c];
                        mm += cp;

                        if (System.IO.File.Exists(mm))
                        {
                            containterpath = mm;
                            break;
                        }
                        if (c != 0) mm += "\\";
                    }
                    if (containterpath.Length > 0) archivePath = containterpath; else return;
                    // Removes the archive prefix and a leading backslash from the node's full path
                    // and turns backslashes into slashes, so ...\a.pst\Inbox\Sub gives Inbox/Sub.
                    string path = treeViewLeftMenu.SelectedNode.FullPath;
                    path = path.Replace(archivePath, string.Empty);
                    if (path.StartsWith("\\")) path = path.Remove(0, 1);
                    path = path.Replace("\\", "/");

                    inputPath = path;
                    selectedImageIndex = treeViewLeftMenu.SelectedNode.ImageIndex;

                    // Remove all preexisting columns of data grid
                    contentGrid.Columns.Clear();

                    // Each pass removes the first row; with a new row present the last removal
                    // throws and the outer catch reports it and ends the method.
                    foreach (DataGridViewRow item in contentGrid.Rows)
                    {
                        contentGrid.Rows.RemoveAt(0);
                    }

                    // The view is picked by file extension or by the node's image index; index 2
                    // gets the calendar columns that ImportInput fills for it, index 3 and contact
                    // extensions get the contact columns, and .eml folders the message columns.
                    if (inputPath.ToLower().EndsWith(".msg") || selectedImageIndex == 18)
                        ShowCalendar();
                    else if (inputPath.ToLower().EndsWith(".eml") || selectedImageIndex == 2)
                    {
                        if (selectedImageIndex == 2) ShowCalendar(); else ShowInboxData();
                    }
                    else if (inputPath.ToLower().EndsWith(".vcf") || inputPath.ToLower().EndsWith(".vcard") || inputPath.ToLower().EndsWith(".sedectxbx")|| selectedImageIndex == 3)
                        MakeContactDatatable();
                    else
                        ShowInboxData();

                    // inputPath, selectedImageIndex and the grid columns are all set before
                    // RefreshView starts on its own thread, and loadThread holds the most recently
                    // started thread.
                    maximizeGridButton.Visible = true;
                    loadThread = new System.Threading.Thread(
                    new System.Threading.ThreadStart(RefreshView)
                    );
                    loadThread.Start();

                }
            }
            catch (Exception ex)
            {
                // Any failure above, including having no selected node, is shown as a message box
                // with the exception text.
                MessageBox.Show(ex.Message);
            }

        }

        #endregion Methods
    }
}

/*
 * Builds the archive tree in treeViewLeftMenu, either from a chosen folder or from files picked in
 * fileDialog. FillTree resets a scratch folder under the system temp path and adds a root node. It
 * then either calls ScanFolder, which recurses into subfolders holding .rar files, or walks the
 * selected files itself. For each archive, SharpCompress reads the entries one at a time, and
 * directory paths and the folder paths of nested .rar entries go to AfterSplit under that
 * archive's node. Nodes are created on the UI thread through Invoke, and each new node is read
 * from the shared LastTreeNode before the next Invoke; FileCount and the limit flags cap how many
 * archives are added, and CancelRequested ends the loops early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Readers;
using SharpCompress.Writers;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Shape of AddTreeNode: a parent node (null for the root), the node text and two image
        /// indices. This file passes 0 and 0 for the root, 19 and 20 for archives, and 6 and 6 for
        /// folders.
        /// </summary>
        public delegate void AddTreeNodeHandler(TreeNode treeNodes, string strSource, int iImage, int yImage);

        /// <summary>
        /// Adds a node under tr for each .rar in the top level of sDir and fills it from that
        /// archive's entries. It then adds a node for each subfolder that has a .rar anywhere below
        /// it and recurses into it. FileCount is shared across the recursion, so the limit counts
        /// archives over the whole tree, not per folder. Any exception that escapes the inner
        /// handlers ends this call silently.
        /// </summary>
        private void ScanFolder(string sDir, TreeNode tr)
        {

            try
            {

                // Built the same way as in FillTree, so both methods use the one scratch folder.
                String sTempFolder = Path.GetTempPath();
                sTempFolder = sTempFolder + @"UsgForSearchInSubFolder\";
                
                String sDir2 = String.Empty;
                // Only direct files are listed here; deeper files are reached through the
                // recursion below.
                String[] sFiles = Directory.GetFiles(sDir, "*.*", SearchOption.TopDirectoryOnly);
                for (int ijd = 0; ijd < sFiles.Length; ijd++)
                {
                    // A cancel stops this file loop, but the subfolder loop below still starts and
                    // checks CancelRequested itself.
                    if (CancelRequested)
                    {
                        break;
                    }
                    sDir2 = sFiles[ijd];
                    // The ToLower makes the test case-insensitive, so .RAR and .Rar match too;
                    // other files are neither counted nor shown.
                    if ((sDir2.ToLower().EndsWith(".rar")))
                    {
                        FileCount++;

                        if (IgnoreFileLimits)
                        {
                        }
                        else
                        {
                            // With AllowMultiple off, the second archive found (FileCount 2) shows
                            // the message and returns; with AllowMultiple on and FileLimitDisabled
                            // off, the 101st does. The return leaves only this call and skips its
                            // subfolders. A parent call then resumes, and because FileCount stays
                            // above the limit, its next archive returns as well.
                            if ((!AllowMultiple) && (FileCount > 1))     // case-1
                            {
                                string x = "Evaluation period permits limited functionality.\nThis section of the program is disabled. If you have not yet purchased this software, please download the PERSONAL edition of our powerful software to support Word, Excel, PowerPoint and MBOX extraction.";
                                TopMostMessageBox.Show(x, currentState);
                                return;
                            }
                            else
                            {
                                if ((!IgnoreFileLimits) && (AllowMultiple) && (!FileLimitDisabled) && (FileCount > 100))   // case-2
                                {
                                    string x = "Evaluation period permits limited functionality.\nThis section of the program is disabled. If you have not yet purchased this software, please download the PERSONAL edition of our powerful software to support Word, Excel, PowerPoint and MBOX extraction.";
                                    TopMostMessageBox.Show(x, currentState);
                                    return;
                                }
                            }
                        }

                        String filter = string.Empty;
                        // The node label is the text after the last separator, e.g. C:\d\b.rar
                        // gives b.rar; with no separator the label stays empty.
                        int nLastIndexOfBackSlash = sDir2.ToString().LastIndexOfAny(new char[] { '\\', Path.DirectorySeparatorChar });
                        if (nLastIndexOfBackSlash != -1)
                            filter = sDir2.ToString().Substring(nLastIndexOfBackSlash + 1);

                        // AddTreeNode runs on the UI thread and stores the node it creates in
                        // LastTreeNode, which is read right after. Invoke is synchronous, so the
                        // value is ready when it returns.
                        treeViewLeftMenu.Invoke(new AddTreeNodeHandler(AddTreeNode), new object[] { tr, filter, 19, 20 });

                        // Every folder path taken from this archive's entries is attached under
                        // this node.
                        TreeNode tnParent = LastTreeNode;

                        try
                        {
                            using (FileStream fs = File.OpenRead(sDir2))
                            {
                                try
                                {
                                    // LeaveStreamOpen leaves fs for the using block and the
                                    // finally below to close.
                                    IReader reader = ReaderFactory.Open(fs, new ReaderOptions { LeaveStreamOpen = true });

                                    // These two carry a .docx entry's text over to the next entry,
                                    // whose path is then replaced by that text.
                                    bool bOneDocReadinDocx = false;
                                    string sContOfOneDocReadinDocx = string.Empty;
                                    // Counts the entries read so far; it is used only to build a
                                    // fallback temp name for nested archives.
                                    int iThreadTimeOutCounter = 0;
                                    while (reader.MoveToNextEntry())
                                    {
                                        iThreadTimeOutCounter++;

                                        if (CancelRequested)
                                        {
                                            break;
                                        }

                                        try
                                        {
                                            if (reader.Entry.Key.ToLower().EndsWith(".docx"))
                                            {
                                                // Every .docx entry goes to the same file. The old
                                                // copy is deleted first, so a stale copy is not read
                                                // if this extraction fails.
                                                String sDOCX = sTempFolder + @"temp\" + @"d.DOCX";
                                                if (File.Exists(sDOCX))
                                                    File.Delete(sDOCX);

                                                // This writes into the temp subfolder that FillTree
                                                // creates. If the write still fails, the catch
                                                // swallows it, and the entry falls through to normal
                                                // handling.
                                                reader.WriteEntryToFile(sDOCX, new ExtractionOptions { Overwrite = true });

                                                if (File.Exists(sDOCX))
                                                {
                                                    bOneDocReadinDocx = true;
                                                    Byte[] btax = File.ReadAllBytes(sDOCX);
                                                    // The whole file is decoded as UTF-8 and every
                                                    // occurrence of 1.docx is removed; the result
                                                    // becomes the next entry's path.
                                                    sContOfOneDocReadinDocx = Encoding.UTF8.GetString(btax);
                                                    sContOfOneDocReadinDocx = sContOfOneDocReadinDocx.Replace("1.docx", "");
                                                }
                                                // Skips the path handling below, so a .docx entry
                                                // adds no node of its own.
                                                continue;
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        try
                                        {
                                            String FullPath = reader.Entry.Key;
                                            // The saved text is used once and the flag is cleared,
                                            // so only the entry right after a .docx takes it.
                                            if (bOneDocReadinDocx)
                                            {
                                                bOneDocReadinDocx = false;
                                                FullPath = sContOfOneDocReadinDocx;
                                            }

                                            // Directory entries go to AfterSplit with type -1.
                                            // File entries other than .rar add nothing.
                                            if (reader.Entry.IsDirectory)
                                                AfterSplit(FullPath, tnParent, -1);
                                            else
                                                if (FullPath.EndsWith(".RAR", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    int RARType = -1;
                                                    String RARPath = String.Empty;
                                                    String sTempFileName = String.Empty;

                                                    try
                                                    {
                                                        // The first temp name is fixed. If the old copy
                                                        // can't be deleted, the entry count goes into the
                                                        // name, e.g. entry 7 gives btg7m.RAR. If that delete
                                                        // also throws, the outer catch for this entry takes
                                                        // it and the entry is skipped.
                                                        sTempFileName = sTempFolder + @"btg" + @"m.RAR";
                                                        if (File.Exists(sTempFileName))
                                                            File.Delete(sTempFileName);
                                                    }
                                                    catch
                                                    {
                                                        sTempFileName = sTempFolder + @"btg" + iThreadTimeOutCounter.ToString() + @"m.RAR";

                                                        if (File.Exists(sTempFileName))
                                                            File.Delete(sTempFileName);
                                                    }
                                                    try
                                                    {
                                                        if (sTempFileName.Length > 0)
                                                        {
                                                            reader.WriteEntryToFile(sTempFileName, new ExtractionOptions { Overwrite = true });
                                                            // ReadFileHeader reads the extracted copy and
                                                            // returns a type code, and a path through ref; only
                                                            // type 8 has its path trimmed. A throw before it
                                                            // returns leaves RARType at -1 and RARPath empty.
                                                            RARType = ReadFileHeader(sTempFileName, ref RARPath);
                                                            if (RARType == 8)
                                                            {
                                                                // Drops a leading slash and the last segment, e.g.
                                                                // /a/b/c gives a/b.
                                                                if (RARPath[0] == '/')
                                                                    RARPath = RARPath.Remove(0, 1);
                                                                int LastIndexOfBackSlashForward = RARPath.LastIndexOf('/');
                                                                if (LastIndexOfBackSlashForward != -1)
                                                                    RARPath = RARPath.Substring(0, LastIndexOfBackSlashForward);
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    // The entry key is cut to its folder and then before
                                                    // the last '!', e.g. x/y!z/in.rar gives x/y!z and
                                                    // then x/y. A key with no '/' adds nothing, even
                                                    // when RARPath is set.
                                                    int LastIndexOfBackSlash = FullPath.LastIndexOf('/');
                                                    if (LastIndexOfBackSlash != -1)
                                                    {
                                                        FullPath = FullPath.Substring(0, LastIndexOfBackSlash);

                                                        LastIndexOfBackSlash = FullPath.LastIndexOf('!');
                                                        if (LastIndexOfBackSlash != -1)
                                                            FullPath = FullPath.Substring(0, LastIndexOfBackSlash);

                                                        // A non-empty header path replaces the path taken
                                                        // from the key, and RARType is passed along with it.
                                                        if (RARPath.Length > 0)
                                                            FullPath = RARPath;

                                                        AfterSplit(FullPath, tnParent, RARType);
                                                    }

                                                }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                finally
                                {
                                    // Closes the file even when the entry loop throws; the using
                                    // block disposing it again has no further effect.
                                    fs.Dispose();
                                }

                            }
                        }
                        catch
                        {
                        }

                    }
                }
                // -------------------------------------------
                // Nested folders
                // -------------------------------------------
                sDir2 = String.Empty;
                // A subfolder is added only if a .rar exists somewhere under it, found by a full
                // recursive listing, so folders with none never appear in the tree.
                foreach (String d in Directory.GetDirectories(sDir, "*.*", SearchOption.TopDirectoryOnly))
                {
                    if (CancelRequested)
                    {
                        break;
                    }
                    sDir2 = d;
                    
                    // Same label rule as for files: the last path segment is the folder's name.
                    String filter = String.Empty;
                    int LastIndexOfBackSlash = sDir2.ToString().LastIndexOfAny(new char[] { '\\', Path.DirectorySeparatorChar });
                    if (LastIndexOfBackSlash != -1)
                        filter = sDir2.ToString().Substring(LastIndexOfBackSlash + 1);

                    // A subfolder that cannot be searched is skipped; its siblings are still scanned.
                    string[] sFilesNested;
                    try
                    {
                        sFilesNested = Directory.GetFiles(sDir2, "*.*", SearchOption.AllDirectories);
                    }
                    catch
                    {
                        continue;
                    }
                    if (sFilesNested.Length > 0)
                    {
                        // Becomes true at the first .rar found at any depth, and the search stops
                        // there.
                        bool bFoundAllRar = false;
                        for (int i = 0; i < sFilesNested.Length; i++)
                        {
                            string thefile = sFilesNested[i];
                            if (thefile.ToLower().EndsWith(".rar"))
                            {
                                bFoundAllRar = true;
                                break;
                            }
                        }
                        if (bFoundAllRar)
                        {
                            // Folder nodes use image 6 for both indices, unlike archive nodes (19
                            // and 20).
                            treeViewLeftMenu.Invoke(new AddTreeNodeHandler(AddTreeNode), new object[] { tr, filter, 6, 6 });

                            TreeNode tnParentForThisSubFolders = LastTreeNode;

                            // The recursion adds this subfolder's own archives and its qualifying
                            // subfolders under the node just made.
                            ScanFolder(sDir2, tnParentForThisSubFolders);
                        }
                    }
                }
                // -------------------------------------------
            }
            catch(Exception ex1)
            {
            }
        }

        /// <summary>
        /// Parameterless shape matching FillTree.
        /// </summary>
        public delegate void FillTreeHandler();
        /// <summary>
        /// Runs the whole tree fill: it clears the scratch folder, builds the tree from either the
        /// browsed folder or the dialog's file list, then calls OnTreeFilled. It runs from
        /// OnDoWork, so every tree change goes through Invoke. All exceptions are swallowed, and a
        /// failure before the end means OnTreeFilled is not called.
        /// </summary>
        public void FillTree()
        {
            String sTempFolder = Path.GetTempPath();
            sTempFolder = sTempFolder + @"UsgForSearchInSubFolder\";
            try
            {
            
               // The scratch folder is removed with its contents and recreated on each fill, so
               // files from an earlier run are gone. The temp subfolder holds extracted .docx
               // entries. A failure here is ignored and the scan still runs.
               if (!Directory.Exists(sTempFolder))
                {
                    DirectoryInfo objDirInfo = Directory.CreateDirectory(sTempFolder);
                }
               else
               {
                   Directory.Delete(sTempFolder, true);
                   DirectoryInfo objDirInfo = Directory.CreateDirectory(sTempFolder);
               }
               Directory.CreateDirectory(sTempFolder + @"temp\");
            }
            catch
            {
            }

            try
            {
                // Folder mode resets FileCount so the archive limit counts from zero on each fill;
                // file mode below neither resets nor raises FileCount.
                if (!UseFileDialog)
                {
                    FileCount = 0;

                    // The root node has no parent and shows RootPath, while the scan itself starts
                    // at folderBrowseDialog.SelectedPath.
                    treeViewLeftMenu.Invoke(new AddTreeNodeHandler(AddTreeNode), new object[] { null, RootPath, 0, 0 });
                    TreeNode tr = LastTreeNode;
                    ScanFolder(folderBrowseDialog.SelectedPath, tr);
                    archivePath = folderBrowseDialog.SelectedPath;
                    OnTreeFilled();
                }
                else
                {
                    string sDir = String.Empty;
                    string[] files = fileDialog.FileNames;
                    // How many of the selected files are read; the limits below can lower it.
                    int loopto = files.Length;

                    if (IgnoreFileLimits)
                    {
                    }
                    else
                    {
                        // Here the limits shorten the list instead of stopping: with AllowMultiple
                        // off, 5 files give loopto 1; with AllowMultiple on and FileLimitDisabled
                        // off, 150 files give loopto 100.
                        if ((!IgnoreFileLimits) && (!AllowMultiple)  && (files.Length > 1))     // case-1
                        {
                            string x = "Evaluation period permits limited functionality.\nThis section of the program is disabled. If you have not yet purchased this software, please download the PERSONAL edition of our powerful software to support Word, Excel, PowerPoint and MBOX extraction.";
                            TopMostMessageBox.Show(x, currentState);
                            loopto = 1;
                        }
                        else
                        {
                            if ((!IgnoreFileLimits) && (AllowMultiple) && (!FileLimitDisabled) && (files.Length > 100))   // case-2
                            {
                                string x = "Evaluation period permits limited functionality.\nThis section of the program is disabled. If you have not yet purchased this software, please download the PERSONAL edition of our powerful software to support Word, Excel, PowerPoint and MBOX extraction.";
                                DialogResult xr = TopMostMessageBox.Show(x, currentState);
                                loopto = 100;
                            }
                        }
                    }

                    // An empty selection adds nothing and does not call OnTreeFilled.
                    if (files.Length > 0)
                    {
                        string filter = String.Empty;
                        int nLastIndexOfBackSlash = files[0].ToString().LastIndexOfAny(new char[] { '\\', Path.DirectorySeparatorChar });
                        if (nLastIndexOfBackSlash != -1)
                        {
                            string f = files[0].ToString().Substring(0, nLastIndexOfBackSlash + 1);
                            // RootPath is the first file's folder without the trailing separator,
                            // e.g. C:\d\a.rar gives C:\d, and all selected files go under this one
                            // root. If the first path has no separator, no nodes are added, but
                            // the code after the loop still runs.
                            RootPath = files[0].ToString().Substring(0, nLastIndexOfBackSlash);
                            treeViewLeftMenu.Invoke(new AddTreeNodeHandler(AddTreeNode), new object[] { null, RootPath, 0, 0 });
                            TreeNode tr = LastTreeNode;

                            for (int h = 0; h < loopto; h++)
                            {
                                sDir = files[h];

                                string filter1 = String.Empty;
                                int nLastIndexOfBackSlash1 = sDir.ToString().LastIndexOfAny(new char[] { '\\', Path.DirectorySeparatorChar });

                                if (nLastIndexOfBackSlash1 != -1)
                                    filter1 = sDir.ToString().Substring(nLastIndexOfBackSlash1 + 1);

                                // A name ending in .EDIT loses it, so a.rar.EDIT shows as a.rar.
                                // The check is case-sensitive, and Replace removes every .EDIT in
                                // the name, not just the last one.
                                if (filter1.Length > 5)
                                {
                                    String filter2 = filter1.Substring(filter1.Length - 5, 5);
                                    if (filter2 == ".EDIT")
                                        filter1 = filter1.Replace(".EDIT", "");

                                }

                                treeViewLeftMenu.Invoke(new AddTreeNodeHandler(AddTreeNode), new object[] { tr, filter1, 19, 20 });

                                TreeNode tnParent1 = LastTreeNode;

                                // Each file is read in its own try, so a file that fails to open or
                                // read adds no folders, and the later files are still added.
                                try
                                {
                                    // Each selected file is opened as an archive whatever its
                                    // extension, unlike ScanFolder, which only takes .rar files.
                                    using (Stream stream = File.OpenRead(sDir))
                                    {
                                        // From here the entries are handled as in ScanFolder,
                                        // including the .docx path handoff, the nested .rar header
                                        // read and the folder trimming.
                                        IReader reader = ReaderFactory.Open(stream, new ReaderOptions { LeaveStreamOpen = true });

                                        bool bOneDocReadinDocx = false;
                                        string sContOfOneDocReadinDocx = string.Empty;
                                        int iThreadTimeOutCounter = 0;
                                        while (reader.MoveToNextEntry())
                                        {
                                            iThreadTimeOutCounter++;

                                            if (CancelRequested)
                                            {
                                                break;
                                            }

                                            try
                                            {
                                                if (reader.Entry.Key.ToLower().EndsWith(".docx"))
                                                {
                                                    String sDOCX = sTempFolder + @"temp\" + @"d.DOCX";

                                                    if (File.Exists(sDOCX))
                                                        File.Delete(sDOCX);

                                                    reader.WriteEntryToFile(sDOCX, new ExtractionOptions { Overwrite = true });

                                                    if (File.Exists(sDOCX))
                                                    {
                                                        bOneDocReadinDocx = true;
                                                        Byte[] btax = File.ReadAllBytes(sDOCX);
                                                        sContOfOneDocReadinDocx = Encoding.UTF8.GetString(btax);
                                                        sContOfOneDocReadinDocx = sContOfOneDocReadinDocx.Replace("1.docx", "");
                                                    }
                                                    continue;
                                                }
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {

                                                String FullPath = reader.Entry.Key;
                                                if (bOneDocReadinDocx)
                                                {
                                                    bOneDocReadinDocx = false;
                                                    FullPath = sContOfOneDocReadinDocx;
                                                }

                                                if (reader.Entry.IsDirectory)
                                                    AfterSplit(FullPath, tnParent1, -1);
                                                else
                                                    if (FullPath.EndsWith(".RAR", StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        int RARType = -1;
                                                        String RARPath = String.Empty;
                                                        String sTempFileName = String.Empty;

                                                        try
                                                        {
                                                            sTempFileName = sTempFolder + @"btg" + @"m.RAR";
                                                            if (File.Exists(sTempFileName))
                                                                File.Delete(sTempFileName);
                                                        }
                                                        catch
                                                        {
                                                            sTempFileName = sTempFolder + @"btg" + iThreadTimeOutCounter.ToString() + @"m.RAR";

                                                            if (File.Exists(sTempFileName))
                                                                File.Delete(sTempFileName);
                                                        }
                                                        try
                                                        {
                                                            if (sTempFileName.Length > 0)
                                                            {
                                                                reader.WriteEntryToFile(sTempFileName, new ExtractionOptions { Overwrite = true });
                                                                RARType = ReadFileHeader(sTempFileName, ref RARPath);
                                                                if (RARType == 8)
                                                                {
                                                                    if (RARPath[0] == '/')
                                                                        RARPath = RARPath.Remove(0, 1);
                                                                    int LastIndexOfBackSlashForward = RARPath.LastIndexOf('/');
                                                                    if (LastIndexOfBackSlashForward != -1)
                                                                        RARPath = RARPath.Substring(0, LastIndexOfBackSlashForward);
                                                                }
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        int LastIndexOfBackSlash = FullPath.LastIndexOf('/');
                                                        if (LastIndexOfBackSlash != -1)
                                                        {
                                                            FullPath = FullPath.Substring(0, LastIndexOfBackSlash);

                                                            LastIndexOfBackSlash = FullPath.LastIndexOf('!');
                                                            if (LastIndexOfBackSlash != -1)
                                                                FullPath = FullPath.Substring(0, LastIndexOfBackSlash);

                                                            if (RARPath.Length > 0)
                                                                FullPath = RARPath;

                                                            AfterSplit(FullPath, tnParent1, RARType);

                                                        }

                                                    }
                                            }
                                            catch
                                            {
                                            }

                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }

                        // After all files are read, the first file becomes the dialog's file name
                        // and archivePath, and FileSelected is set before OnTreeFilled.
                        fileDialog.FileName = files[0];
                        archivePath = fileDialog.FileName;
                        FileSelected = true;
                        OnTreeFilled();
                    }
                }
            }
            catch
            {
            }
        }

        private delegate void GridRowHandler(Int32 Index, Int32 No, Int32 iGridRow);
        private delegate void ActionHandler();
        private delegate void CounterHandler(Int32 counter);
        private delegate void SimpleHandler();
        /// <summary>
        /// Callback shapes that each take one item object and a running counter.
        /// </summary>
        private delegate void CalendarCountHandler(CalendarClass obj, Int32 counter);
        private delegate void TaskRowHandler(TasksClass obj, Int32 counter);
        private delegate void ContactRowHandler(ContactsClass obj, Int32 counter);
        private delegate void CounterUpdateHandler(Int32 counter);
        private delegate void InBoxCountHandler(InBoxClass obj, Int32 counter);

        /// <summary>
        /// BackgroundWorker DoWork handler that runs FillTree off the UI thread, which is why
        /// FillTree creates its nodes through treeViewLeftMenu.Invoke. Errors are swallowed and no
        /// result is set on e.
        /// </summary>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                FillTree();
            }
            catch
            {
            }
        }

        private void HandleUnusedEvent(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Hands the whole refresh to ImportInput.
        /// </summary>
        private void RefreshView()
        {
            ImportInput();
        }
    }
}

/*
 * Converts the mail items in an archive that SharpCompress can read into a PST, loose message
 * files, an mbox file, or HTML, PDF, RTF or DOC files, and restores the form once a run ends.
 * ReadFolderStructure walks one archive folder at a time. It picks the output extension through
 * OutputExtension, hands each message to WriteMessage, and then recurses into the subfolders it
 * saw. The cancelRequested flag is set when the form closes during a run and is read between items
 * and between subfolders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;
using Aspose.Email.Outlook.Pst;
using Aspose.Email.Storage.Mbox;
using Microsoft.Win32;
using NReco.PdfGenerator;
using SharpCompress.Common;
using SharpCompress.Readers;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        #region Conversion

        /// <summary>
        /// Converts the items of one folder of a source archive ("" is its root), then each of
        /// its subfolders. Mode 0 adds them to pstFolder and its new subfolders; the file modes
        /// write one file per message into destPath, and each subfolder into a folder of destPath.
        /// An item that cannot be read is skipped.
        /// </summary>
        private void ReadFolderStructure(int mode, FolderInfo pstFolder, string destPath, string srcFile, string folderPath)
        {
            // Entry keys are matched against this prefix: for folderPath "Inbox" it is "Inbox/",
            // and at the root it is empty, so every key matches.
            string prefix = folderPath.Length == 0 ? string.Empty : folderPath + "/";
            // One temp file serves every item and each extraction overwrites it, so items are
            // handled strictly one after another.
            string itemFile = Path.Combine(Path.GetTempPath(), "QuadeRio.item");
            string extension = OutputExtension(mode);
            string sourceExtension = GetOutputExtension(srcFile);
            // With the detail option checked, the file modes take the extension GetOutputExtension
            // gives for the source, when it gives one; mode 0 never does.
            if (mode != 0 && detailCheckBox.Checked && sourceExtension.Length > 0)
                extension = sourceExtension;
            // The folder's mbox file sits beside the folder's output folder; the "one MBOX file"
            // choice of the Copy view puts every message into one file in the output folder.
            string mboxFile = destPath + ".mbox";
            if (mode == 2 && FilterIndex == 1 && !cloneRadio.Checked)
            {
                string output = ReturnValidPath(outputFolderBox.Text.Trim());
                // E.g. an output box of "C:\Out\" is trimmed to "C:\Out", and the single file
                // becomes "C:\Out\Out.mbox"; FilterIndex 0 also writes .mbox but keeps one file
                // per folder.
                mboxFile = output + "\\" + output.Substring(output.LastIndexOfAny(new char[] { '\\', '/' }) + 1) + ".mbox";
            }
            // Direct subfolder names, in first-seen order and without duplicates; they are
            // converted only after this folder's own items.
            List<string> subFolders = new List<string>();
            PersonalStorage folderStore = null;
            int index = 0;
            try
            {
                using (Stream stream = File.OpenRead(srcFile))
                {
                    // The reader only moves forward, so each call reads the whole archive again
                    // from the start and keeps only the keys under its prefix; an archive with n
                    // folders is read n times.
                    IReader reader = ReaderFactory.Open(stream, new ReaderOptions { LeaveStreamOpen = true });
                    while (reader.MoveToNextEntry())
                    {
                        if (cancelRequested == true)
                            break;
                        string key = reader.Entry.Key;
                        if (!key.StartsWith(prefix))
                            continue;
                        // E.g. with prefix "Inbox/", key "Inbox/Sub/1.eml" gives "Sub/1.eml", so
                        // "Sub" is recorded and the entry waits for the recursive call; key
                        // "Inbox/1.eml" gives "1.eml", an item of this folder.
                        string name = key.Substring(prefix.Length).TrimEnd('/');
                        int slash = name.IndexOf('/');
                        if (slash != -1 || reader.Entry.IsDirectory)
                        {
                            if (slash != -1)
                                name = name.Substring(0, slash);
                            if (name.Length > 0 && !subFolders.Contains(name))
                                subFolders.Add(name);
                            continue;
                        }
                        try
                        {
                            reader.WriteEntryToFile(itemFile, new ExtractionOptions { Overwrite = true });
                            string subject = string.Empty, startDate = string.Empty, endDate = string.Empty;
                            // The returned kind decides the path: 8 is skipped, 0x0F is a task,
                            // and anything else is read as a mail message.
                            int itemType = LoadTasksFromFile(itemFile, ref subject, ref startDate, ref endDate);
                            if (itemType == 8)
                                continue;
                            if (itemType == 0x0F)
                            {
                                index++;
                                // The task is taken as the last entry of mapiTasks, so it must be
                                // the one LoadTasksFromFile added for this file.
                                MapiTask task = mapiTasks[mapiTasks.Count - 1];
                                // In the file modes a task is always saved as "<index>.msg",
                                // whatever extension the mode chose.
                                if (mode == 0)
                                    pstFolder.AddMapiMessageItem(task);
                                else
                                    task.Save(destPath + "\\" + index.ToString() + ".msg");
                                continue;
                            }
                            MailMessage message = MailMessage.Load(itemFile);
                            // index rises before conversion and writing, so an item that fails
                            // after loading still uses up a number and leaves a gap, e.g. files 1
                            // and 3.
                            index++;
                            MapiMessage mapiMessage = MapiMessage.FromMailMessage(message, MapiConversionOptions.UnicodeFormat);
                            if (mode == 0)
                                pstFolder.AddMessage(mapiMessage);
                            else
                                WriteMessage(message, mapiMessage, destPath, BuildMessageFileName(message, index) + extension, mboxFile, ref folderStore);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            finally
            {
                // Closes the PST that WriteMessage may have created for this folder, even when
                // reading the archive throws; the exception still reaches the caller.
                if (folderStore != null)
                    folderStore.Dispose();
            }

            foreach (string subFolder in subFolders)
            {
                if (cancelRequested == true)
                    break;
                if (mode == 0)
                {
                    // In mode 0 each subfolder becomes a PST subfolder, and destPath is passed on
                    // unchanged.
                    ReadFolderStructure(0, pstFolder.AddSubFolder(subFolder), destPath, srcFile, prefix + subFolder);
                }
                else
                {
                    string subFolderPath = destPath + "\\" + subFolder;
                    // In the file modes the subfolder gets a folder inside destPath, and its .mbox
                    // or .pst file, named from that path, lands beside it.
                    Directory.CreateDirectory(subFolderPath);
                    ReadFolderStructure(mode, null, subFolderPath, srcFile, prefix + subFolder);
                }
            }
        }

        /// <summary>
        /// The extension of the files a mode writes. Mode 2 writes what the category list of the
        /// Copy view names, or RTF in the Clone view.
        /// </summary>
        private string OutputExtension(int mode)
        {
            if (mode == 2)
            {
                if (cloneRadio.Checked)
                    return ".rtf";
                string[] copyExtensions = { ".mbox", ".mbox", ".eml", ".msg", ".html" };
                // FilterIndex must be 0 to 4; 0 and 1 both give .mbox, and 1 differs only by the
                // single-file rule in ReadFolderStructure.
                return copyExtensions[FilterIndex];
            }
            string[] extensions = { ".pst", ".eml", string.Empty, ".msg", ".mbox", ".html", ".pdf", ".rtf", ".doc" };
            // mode must be 0 to 8, e.g. mode 6 gives ".pdf"; the empty entry for mode 2 is never
            // reached because mode 2 returns above.
            return extensions[mode];
        }

        /// <summary>
        /// Writes one message into destPath in the format that the file name's extension names.
        /// </summary>
        private void WriteMessage(MailMessage message, MapiMessage mapiMessage, string destPath, string fileName, string mboxFile, ref PersonalStorage folderStore)
        {
            string file = destPath + "\\" + fileName;
            // Lower-casing lets ".EML" or ".Msg" match; an extension that no branch matches writes
            // nothing and raises no error.
            string extension = Path.GetExtension(fileName).ToLower();
            if (extension == ".eml" || extension == ".emlx")
                message.Save(file);
            else if (extension == ".msg")
                mapiMessage.Save(file);
            else if (extension == ".mbox")
            {
                // A writer is opened on the shared mbox file for each message and disposed before
                // the next.
                using (MboxrdStorageWriter writer = new MboxrdStorageWriter(mboxFile, true))
                    writer.WriteMessage(message);
            }
            else if (extension == ".html")
                File.WriteAllText(file, mapiMessage.BodyHtml);
            else if (extension == ".pdf")
                File.WriteAllBytes(file, new HtmlToPdfConverter().GeneratePdf(mapiMessage.BodyHtml));
            else if (extension == ".rtf" || extension == ".doc")
            {
                // The Word-based converter is created on the first RTF or DOC message and kept in
                // officeApp after that.
                if (officeApp == null)
                {
                    officeApp = new SautinSoft.UseOffice();
                    officeApp.InitWord();
                }
                // The HTML body goes through a fixed temp file that each such message overwrites.
                string page = Path.Combine(Path.GetTempPath(), "QuadeRio.html");
                File.WriteAllText(page, mapiMessage.BodyHtml);
                officeApp.ConvertFile(page, file, extension == ".rtf" ? SautinSoft.UseOffice.eDirection.HTML_to_RTF : SautinSoft.UseOffice.eDirection.HTML_to_DOC);
            }
            else if (extension == ".pst")
            {
                // The store is made on the first message and handed back through folderStore, so
                // all of a folder's messages go into destPath + ".pst" and ReadFolderStructure
                // closes it.
                if (folderStore == null)
                    folderStore = PersonalStorage.Create(destPath + ".pst", FileFormatVersion.Unicode);
                folderStore.RootFolder.AddMessage(mapiMessage);
            }
        }

        /// <summary>
        /// Undoes what StartButtonClick disabled, once a run has ended.
        /// </summary>
        private void EnableButtons()
        {
            // Called from the worker thread, so it runs itself again on the UI thread.
            if (InvokeRequired)
            {
                Invoke(new ActionDelegate(EnableButtons));
                return;
            }
            startButton.Text = "Close";
            browseOutputButton.Enabled = true;
            fullArchiveRadio.Enabled = true;
            copyRadio.Enabled = true;
            cloneRadio.Enabled = true;
            nameLayoutComboBox.Enabled = true;
            formatComboBox.Enabled = true;
            // The combine box is enabled only when more than one source file was given.
            combineCheckBox.Enabled = srcMboxFiles.Count > 1;
            detailCheckBox.Enabled = true;
            detailComboBox.Enabled = detailCheckBox.Checked;
        }

        private string GetPreferredViewer(string path)
        {
            return ReturnValidPath(path);
        }

        /// <summary>
        /// The path without a trailing separator.
        /// </summary>
        private string ReturnValidPath(string path)
        {
            // E.g. "C:\Out\" gives "C:\Out", and "C:\" gives "C:".
            return path.TrimEnd('\\', '/');
        }

        /// <summary>
        /// Keeps the last output folder for the next start.
        /// </summary>
        private void StoreTempDataToRegistry()
        {
            // CreateSubKey opens the key under HKEY_CURRENT_USER and creates it if it is missing;
            // the new value replaces the one saved before.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\QuadeRio"))
                key.SetValue("OutputFolder", outputFolderBox.Text);
        }

        #endregion

        #region Form Events

        private void SetLanguageForControls()
        {
            // A null or empty title leaves the form's own text.
            if (!string.IsNullOrEmpty(strApplicationTitle))
                this.Text = strApplicationTitle;
            SetCenteredTitle();
        }

        private void frmMainControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a running worker is flagged; the loops stop at their next check of
            // cancelRequested, and closing does not wait for them.
            if (worker != null && worker.IsAlive)
                cancelRequested = true;
        }

        /// <summary>
        /// The format list.
        /// </summary>
        private void formatComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ModeChanged(sender, e);
        }

        /// <summary>
        /// The name layout list.
        /// </summary>
        private void nameLayoutComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected.
            fileNameFormat = nameLayoutComboBox.SelectedIndex;
        }

        private void bottomLogoPictureBox_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens a web page with the system's default handler; a failure to start it is
                // ignored.
                System.Diagnostics.Process.Start("http://vendor.example/trial.htm");
            }
            catch
            {
            }
        }

        private void saveDialog_FileOk(object sender, CancelEventArgs e)
        {
        }

        private void messageGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        #endregion
    }
}

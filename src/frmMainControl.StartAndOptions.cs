/*
 * Start button, output destination and option combos of the main form, plus a helper that shows a
 * message box in front of other windows. The option handlers write shared fields (outputFolderBox
 * text, outputKind set to "MBOX" or "CRM", FormatIndex, FilterIndex, ExportFormatIndex and the
 * saveDialog state), and StartButtonClick reads these later to choose a worker thread. "MBOX"
 * means the box holds a folder path, built as a timestamped folder. "CRM" means it holds a file
 * path from saveDialog or built from it. While a worker runs, the same button pauses it to ask
 * whether to abort and records the answer in cancelRequested.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using System.Threading;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        public delegate void CloseDelagate();
        private delegate void ActionDelegate();
        private delegate void ProgressDelegate(int Total);
        private delegate void MaximumDelegate(int Total);

        /// <summary>
        /// The button has two roles: its text "Running", set only when this method starts a worker,
        /// turns the next click into an abort prompt.
        /// </summary>
        private void StartButtonClick(object sender, EventArgs e)
        {
            try
            {
                if (startButton.Text == "Running")
                {
                    // The worker thread is paused while the dialog is open so it makes no progress
                    // while the user decides. It is resumed whatever the answer, so stopping
                    // depends only on what reads cancelRequested.
                    if (worker != null)
                        worker.Suspend();
                    String strMsg = "Are you sure you want to abort the process?";
                    MessageBoxButtons messageBoxButtons = MessageBoxButtons.YesNo;
                    DialogResult result = MessageBox.Show(strMsg, strMessageBoxCaption, messageBoxButtons, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        cancelRequested = true;
                    }
                    else
                        cancelRequested = false;

                    if (worker != null)
                        worker.Resume();
                    // Returning here keeps a click during a run from starting a second worker.
                    return;
                }
                else
                {
                    // A new run starts uncancelled, also after an aborted one.
                    cancelRequested = false;
                    // The maximum is set before the empty check; with 3 source files the bar runs
                    // to 3.
                    progressBar.Maximum = this.srcMboxFiles.Count;
                    if (this.srcMboxFiles.Count == 0)
                    {
                        String strMsg = "No files to extract emails from.";
                        MessageBoxButtons messageBoxButtons = MessageBoxButtons.OK;
                        DialogResult result = MessageBox.Show(strMsg, strMessageBoxCaption, messageBoxButtons, MessageBoxIcon.Warning);
                        return;
                    }

                    // A path of only spaces counts as empty and falls through to the destination
                    // warning.
                    if (outputFolderBox.Text.Trim() != String.Empty)
                    {
                        // The copy and clone radios win over outputKind and FormatIndex and always
                        // run Mode2.
                        if (copyRadio.Checked || cloneRadio.Checked)
                        {
                            // Directory.CreateDirectory also creates any missing parent folders.
                            if (!Directory.Exists(outputFolderBox.Text))
                            {
                                DirectoryInfo dInfo = Directory.CreateDirectory(outputFolderBox.Text);
                            }

                            worker = new Thread(new ThreadStart(this.ExtractMailboxesMode2));

                            if (worker != null)
                            {
                                // Locks the output and option controls so they cannot change
                                // mid-run; this method does not unlock them.
                                startButton.Text = "Running";
                                browseOutputButton.Enabled = false;
                                fullArchiveRadio.Enabled = false;
                                copyRadio.Enabled = false;
                                cloneRadio.Enabled = false;
                                nameLayoutComboBox.Enabled = false;
                                formatComboBox.Enabled = false;
                            }

                            worker.Start();
                        }
                        else if (outputKind == "MBOX")
                        {
                            if (!Directory.Exists(outputFolderBox.Text))
                            {
                                DirectoryInfo dInfo = Directory.CreateDirectory(outputFolderBox.Text);
                            }


                            // Mode indexes map to worker methods out of numeric order (4 runs
                            // Mode5, 5 runs Mode4). An index with no branch, such as 0, leaves
                            // worker null.
                            worker = null;
                            // FormatIndex holds formatComboBox.SelectedIndex as of the last
                            // ModeChanged call; for example, index 7 runs Mode3, the same as 6.
                            if (FormatIndex == 2 || FormatIndex == 3)
                                worker = new Thread(new ThreadStart(this.ExtractMailboxesMode2));
                            else if (FormatIndex == 1)
                                worker = new Thread(new ThreadStart(this.ExtractMailboxesMode1));
                            else if (FormatIndex == 4)
                                worker = new Thread(new ThreadStart(this.ExtractMailboxesMode5));
                            else if (FormatIndex == 5)
                                worker = new Thread(new ThreadStart(this.ExtractMailboxesMode4));
                            else if (FormatIndex == 6 || FormatIndex == 7)
                                worker = new Thread(new ThreadStart(this.ExtractMailboxesMode3));
                            else if (FormatIndex == 8)
                                worker = new Thread(new ThreadStart(this.ExtractMailboxesMode6));
                            else if (FormatIndex == 9)
                                worker = new Thread(new ThreadStart(this.ExtractMailboxesWordMode7));
                            else if (FormatIndex == 10)
                                worker = new Thread(new ThreadStart(this.ExtractMailboxesWordMode8));

                            if (worker != null)
                            {
                                startButton.Text = "Running";
                                browseOutputButton.Enabled = false;
                                fullArchiveRadio.Enabled = false;
                                copyRadio.Enabled = false;
                                cloneRadio.Enabled = false;
                                nameLayoutComboBox.Enabled = false;
                                formatComboBox.Enabled = false;
                            }

                            worker.Start();
                        }
                        else if (outputKind == "CRM")
                        {
                            // No folder is created in this branch, since the output path here is a
                            // file path.
                            worker = new Thread(new ThreadStart(this.ConvertMboxFiles));

                            if (worker != null)
                            {
                                // Besides the format controls, this branch also locks the combine
                                // and detail options; the browse button is left as it is.
                                startButton.Text = "Running";
                                fullArchiveRadio.Enabled = false;
                                copyRadio.Enabled = false;
                                cloneRadio.Enabled = false;
                                nameLayoutComboBox.Enabled = false;
                                formatComboBox.Enabled = false;
                                combineCheckBox.Enabled = false;
                                detailCheckBox.Enabled = false;
                                detailComboBox.Enabled = false;
                            }

                            worker.Start();
                        }
                    }
                    else
                    {
                        String strMsg = "Please provide valid destination to save the data.";
                        MessageBoxButtons messageBoxButtons = MessageBoxButtons.OK;
                        DialogResult result = MessageBox.Show(strMsg, strMessageBoxCaption, messageBoxButtons, MessageBoxIcon.Warning);
                        return;
                    }
                }
            }
            catch (Exception ex2)
            {
                // Any exception from either branch, such as a failed folder creation, is shown as
                // its full text.
                DialogResult result = MessageBox.Show(ex2.ToString());
            }
        }

        /// <summary>
        /// Copy/clone or a nonzero FormatIndex picks a folder and creates a timestamped subfolder
        /// in it ("MBOX"). FormatIndex 0 asks for a save file name instead ("CRM").
        /// </summary>
        private void BrowseOutputClick(object sender, EventArgs e)
        {
            string strCurrDate, strPath, strFileName;
            int index;
            string sDir;

            if (copyRadio.Checked || cloneRadio.Checked)
            {
                // The box is cleared before the dialog, so cancelling leaves it empty and a later
                // start shows the destination warning.
                outputFolderBox.Text = string.Empty;
                folderBrowserDialog.SelectedPath = string.Empty;

                if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                DateTime currDate = System.DateTime.Now;

                // HH is the 24-hour clock, so 9 AM and 9 PM give different stamps, for example
                // 05_03_2024_09_15_00 and 05_03_2024_21_15_00.
                strCurrDate = currDate.ToString("dd_MM_yyyy_HH_mm_ss");
                sDir = folderBrowserDialog.SelectedPath;
                // For a chosen folder C:\Out the result is C:\Out\ followed by the stamp. The
                // folder is created at once, so each browse makes a new empty folder.
                sDir += "\\" + strCurrDate;

                System.IO.Directory.CreateDirectory(sDir);

                outputFolderBox.Text = sDir;
                outputKind = "MBOX";
            }
            else if (FormatIndex != 0)
            {
                outputFolderBox.Text = string.Empty;
                folderBrowserDialog.SelectedPath = string.Empty;

                if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                DateTime currDate = System.DateTime.Now;

                strCurrDate = currDate.ToString("dd_MM_yyyy_HH_mm_ss");
                sDir = folderBrowserDialog.SelectedPath;
                sDir += "\\" + strCurrDate;

                System.IO.Directory.CreateDirectory(sDir);

                outputFolderBox.Text = sDir;
                outputKind = "MBOX";
            }
            else if (FormatIndex == 0)
            {
                strFileName = string.Empty;
                DateTime currDate = System.DateTime.Now;
                strCurrDate = currDate.ToString("dd_MM_yyyy_HH_mm_ss");

                // With one source file the suggestion is the stamp, "_Export_" and the file name
                // without folder and extension; a path with no backslash leaves the suggestion
                // empty.
                if (srcMboxFiles.Count == 1)
                {
                    string newName = string.Empty;
                    index = (srcMboxFiles[0]).ToString().LastIndexOf('\\');
                    if (index != -1)
                    {
                        newName = (srcMboxFiles[0]).ToString().Substring(index + 1);
                        // Drops the extension, such as ".mbx".
                        newName = Path.GetFileNameWithoutExtension(newName);
                        strFileName = strCurrDate + "_" + "Export_" + newName;
                        saveDialog.FileName = strFileName;
                    }
                }
                else if (combineCheckBox.Checked)
                {
                    strFileName = strCurrDate;
                    saveDialog.FileName = strFileName;
                }
                else
                {
                    strFileName = "Export_" + strCurrDate;
                    saveDialog.FileName = strFileName;
                }

                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    // Remembering the chosen folder as InitialDirectory makes the next dialog, and
                    // the paths built in ModeChanged and UpdateOutputPath, start there.
                    index = saveDialog.FileName.ToString().LastIndexOf('\\');
                    if (index != -1)
                    {                        
                        strPath = saveDialog.FileName.Substring(0, index);
                        saveDialog.InitialDirectory = strPath;
                    }
                    outputFolderBox.Text = saveDialog.FileName;
                    // The chosen full path is kept in the box, while the dialog's FileName goes
                    // back to the generated suggestion.
                    saveDialog.FileName = strFileName;
                    outputKind = "CRM";
                }
            }
        }

        /// <summary>
        /// Rebuilds the multi-file name (the stamp alone when combining, "Export_" plus the stamp
        /// otherwise) under saveDialog.InitialDirectory, with a trailing backslash. The single-file
        /// name form and outputKind are left alone.
        /// </summary>
        private void UpdateOutputPath(object sender, EventArgs e)
        {
            string strCurrDate, strPath;
            DateTime currDate = System.DateTime.Now;
            strCurrDate = currDate.ToString("dd_MM_yyyy_HH_mm_ss");

            if (combineCheckBox.Checked == false)
            {
                strPath = "Export_" + strCurrDate;
            }
            else
            {
                strPath = strCurrDate;
            }
            saveDialog.FileName = strPath;
            outputFolderBox.Text = saveDialog.InitialDirectory + "\\" + strPath + "\\";
        }

        /// <summary>
        /// Applies a new format choice: it hides the category combo, stores the index in
        /// FormatIndex and fills in a default destination on the Desktop. No folder is created
        /// here; StartButtonClick creates it for MBOX output.
        /// </summary>
        private void ModeChanged(object sender, EventArgs e)
        {
            formatComboBox.Enabled = true;
            nameLayoutComboBox.Enabled = true;

            categoryComboBox.Visible = false;

            outputFolderBox.Text = string.Empty;
            FormatIndex = formatComboBox.SelectedIndex;
            string strCurrDate, strPath;
            int index;

            // Index 0 is the CRM case. A SelectedIndex of -1, with nothing selected, goes to the
            // else branch as MBOX.
            if (FormatIndex == 0)
            {
                nameLayoutComboBox.Enabled = false;
                outputFolderBox.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // Setting InitialDirectory to the Desktop makes the combined case below build the
                // same base path as the other cases.
                saveDialog.InitialDirectory = outputFolderBox.Text;


                outputKind = "CRM";

                DateTime currDate = System.DateTime.Now;
                strCurrDate = currDate.ToString("dd_MM_yyyy_HH_mm_ss");
                if (srcMboxFiles.Count == 1)
                {
                    string newName = string.Empty;
                    index = (srcMboxFiles[0]).ToString().LastIndexOf('\\');
                    if (index != -1)
                    {
                        newName = (srcMboxFiles[0]).ToString().Substring(index + 1);
                        // Like BrowseOutputClick, this drops the extension.
                        newName = Path.GetFileNameWithoutExtension(newName);
                        strPath = strCurrDate + "_" + "Export_" + newName;
                        saveDialog.FileName = strPath;
                        // For a single source ...\inbox.mbx this gives
                        // Desktop\<stamp>_Export_inbox\ with a trailing backslash.
                        outputFolderBox.Text = outputFolderBox.Text + "\\" + strPath + "\\";
                    }
                }
                else
                {
                    if (combineCheckBox.Checked == false)
                    {
                        strPath = "Export_" + strCurrDate;
                        saveDialog.FileName = strPath;
                        outputFolderBox.Text = outputFolderBox.Text + "\\" + strPath + "\\";
                    }
                    else
                    {
                        strPath = strCurrDate;
                        saveDialog.FileName = strPath;
                        outputFolderBox.Text = saveDialog.InitialDirectory + "\\" + strPath + "\\";
                    }
                }



                // Only the CRM output offers combining several sources into one.
                combineCheckBox.Visible = true;

            }
            else
            {
                combineCheckBox.Visible = false;
                // Index 5, which StartButtonClick runs as Mode4, has no name layout choice.
                if (FormatIndex == 5)
                    nameLayoutComboBox.Enabled = false;
                else
                    nameLayoutComboBox.Enabled = true;
                DateTime currDate = System.DateTime.Now;
                strCurrDate = currDate.ToString("dd_MM_yyyy_HH_mm_ss");
                strPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                strPath += "\\" + strCurrDate;
                outputFolderBox.Text = strPath;
                outputKind = "MBOX";
            }


        }

        /// <summary>
        /// Switches to the category list: it locks the format and name combos and fills the
        /// category combo with five output choices, the first preselected. StoreOptionsIndex copies
        /// its selection into FilterIndex.
        /// </summary>
        private void ShowFormatOptions(object sender, EventArgs e)
        {
            formatComboBox.Enabled = false;
            nameLayoutComboBox.Enabled = false;

            categoryComboBox.Visible = true;

            categoryComboBox.Items.Clear();
            categoryComboBox.Items.Add("As separate MBOX files");
            categoryComboBox.Items.Add("As one combined MBOX file");
            categoryComboBox.Items.Add("As separate EML files");
            categoryComboBox.Items.Add("As separate MSG files");
            categoryComboBox.Items.Add("As separate HTML files");
            categoryComboBox.SelectedIndex = 0;

            string strCurrDate, strPath;
            DateTime currDate = System.DateTime.Now;
            strCurrDate = currDate.ToString("dd_MM_yyyy_HH_mm_ss");
            strPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            strPath += "\\" + strCurrDate;
            // As in ModeChanged's MBOX case, the default is a Desktop folder named by the current
            // stamp.
            outputFolderBox.Text = strPath;
            outputKind = "MBOX";

        }

        /// <summary>
        /// Like ShowFormatOptions but offers only RTF output. The combo is filled before it is made
        /// visible.
        /// </summary>
        private void ShowSingleOption(object sender, EventArgs e)
        {
            formatComboBox.Enabled = false;
            nameLayoutComboBox.Enabled = false;

            categoryComboBox.Items.Clear();
            categoryComboBox.Items.Add("As separate RTF files");
            categoryComboBox.SelectedIndex = 0;
            categoryComboBox.Visible = true;

            string strCurrDate, strPath;
            DateTime currDate = System.DateTime.Now;
            strCurrDate = currDate.ToString("dd_MM_yyyy_HH_mm_ss");
            strPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            strPath += "\\" + strCurrDate;
            outputFolderBox.Text = strPath;
            outputKind = "MBOX";

        }

        private void StoreOptionsIndex(object sender, EventArgs e)
        {
            // FilterIndex keeps the category position; its meaning depends on which list filled
            // the combo.
            FilterIndex = categoryComboBox.SelectedIndex;
        }

        private void DetailCheckChanged(object sender, EventArgs e)
        {
            // The detail format combo is usable only while its checkbox is ticked.
            if (detailCheckBox.Checked)
            {
                detailComboBox.Enabled = true;
            }
            else
                detailComboBox.Enabled = false;
        }

        private void StoreDetailIndex(object sender, EventArgs e)
        {
            // ExportFormatIndex stores detailComboBox's position.
            ExportFormatIndex = detailComboBox.SelectedIndex;
        }

    }


    /// <summary>
    /// Shows a standard message box owned by a throwaway topmost form, so the box comes up in front
    /// of other windows. The two shorter overloads default to an empty title and an OK button.
    /// </summary>
    public static class TopMostMessageBox
    {
        public static DialogResult Show(string message)
        {
            return Show(message, string.Empty, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string message, string title)
        {
            return Show(message, title, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string message, string title, MessageBoxButtons buttons)
        {
            // The 1x1 owner is placed using the virtual screen's edge values plus 10 pixels.
            Form topmostForm = new Form();
            topmostForm.Size = new Size(1, 1);
            topmostForm.StartPosition = FormStartPosition.Manual;
            Rectangle rect = SystemInformation.VirtualScreen;
            topmostForm.Location = new Point(rect.Bottom + 10, rect.Right + 10);
            // The owner form is shown, focused and made topmost before the modal box opens under
            // it.
            topmostForm.Show();
            topmostForm.Focus();
            topmostForm.BringToFront();
            topmostForm.TopMost = true;
            DialogResult result = MessageBox.Show(topmostForm, message, title, buttons);
            // The owner is disposed once the user answers; only the result is kept.
            topmostForm.Dispose();

            return result;
        }
    }
}

/*
 * Maps source mailbox extensions to output extensions and converts a list of source mailbox files
 * into Outlook PST storage using Aspose.Email. ConvertMboxFiles walks srcMboxFiles in order. When
 * combineCheckBox is unchecked, every mailbox becomes a subfolder of one PST at the path in
 * outputFolderBox. When it is checked, each mailbox gets its own PST, named from that path. Each
 * mailbox's contents are written by ReadFolderStructure into the chosen FolderInfo.
 * cancelRequested is polled between files, and at the end the form re-enables its buttons, reports
 * the result and opens the output folder.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using Aspose.Email;
using Aspose.Email.Outlook.Pst;
using Aspose.Email.Outlook;
using Aspose.Email.Mime;

namespace QuadeRio
{
	public partial class frmMainControl: System.Windows.Forms.Form
	{
        /// <summary>
        /// Returns the extension for an exported file, chosen by ExportFormatIndex (0 to 3) and the
        /// source name's extension, compared after ToLower. An unlisted extension or an index
        /// outside 0 to 3 gives an empty string. For index 0 the result depends on the source type:
        /// Backup.TBB gives .pst and Inbox.mbx gives .emlx. For 1, 2 and 3 every listed type maps
        /// to .mbox, .msg or .pdf.
        /// </summary>
        private string GetOutputExtension(string strFileName_)
        {
            string outputFormatTypeStr = string.Empty;
            if(ExportFormatIndex == 0)
            {
                if(strFileName_.ToLower().EndsWith(".tbb")) outputFormatTypeStr = ".pst"; 
                else if(strFileName_.ToLower().EndsWith(".mbx")) outputFormatTypeStr = ".emlx";
                else if(strFileName_.ToLower().EndsWith(".mbb")) outputFormatTypeStr = ".emlx";
                else if(strFileName_.ToLower().EndsWith(".mix")) outputFormatTypeStr = ".emlx";
                else if(strFileName_.ToLower().EndsWith(".ebx") || strFileName_.ToLower().EndsWith(".ebz")) outputFormatTypeStr = ".eml";
                else if(strFileName_.ToLower().EndsWith(".bk1")) outputFormatTypeStr = ".eml";
                else if(strFileName_.ToLower().EndsWith(".tb1")) outputFormatTypeStr = ".eml";
                else if(strFileName_.ToLower().EndsWith(".m1")) outputFormatTypeStr = ".eml";
                else if(strFileName_.ToLower().EndsWith(".mcc")) outputFormatTypeStr = ".eml";

            } 
            else if(ExportFormatIndex == 1)
            {
                if(strFileName_.ToLower().EndsWith(".tbb")) outputFormatTypeStr = ".mbox"; 
                else if(strFileName_.ToLower().EndsWith(".mbx")) outputFormatTypeStr = ".mbox";
                else if(strFileName_.ToLower().EndsWith(".mbb")) outputFormatTypeStr = ".mbox";
                else if(strFileName_.ToLower().EndsWith(".mix")) outputFormatTypeStr = ".mbox";
                else if(strFileName_.ToLower().EndsWith(".ebx") || strFileName_.ToLower().EndsWith(".ebz")) outputFormatTypeStr = ".mbox";
                else if(strFileName_.ToLower().EndsWith(".bk1")) outputFormatTypeStr = ".mbox";
                else if(strFileName_.ToLower().EndsWith(".tb1")) outputFormatTypeStr = ".mbox";
                else if(strFileName_.ToLower().EndsWith(".m1")) outputFormatTypeStr = ".mbox";
                else if(strFileName_.ToLower().EndsWith(".mcc")) outputFormatTypeStr = ".mbox";

            }
            else if(ExportFormatIndex == 2)
            {
                if(strFileName_.ToLower().EndsWith(".tbb")) outputFormatTypeStr = ".msg"; 
                else if(strFileName_.ToLower().EndsWith(".mbx")) outputFormatTypeStr = ".msg";
                else if(strFileName_.ToLower().EndsWith(".mbb")) outputFormatTypeStr = ".msg";
                else if(strFileName_.ToLower().EndsWith(".mix")) outputFormatTypeStr = ".msg";
                else if(strFileName_.ToLower().EndsWith(".ebx") || strFileName_.ToLower().EndsWith(".ebz")) outputFormatTypeStr = ".msg";
                else if(strFileName_.ToLower().EndsWith(".bk1")) outputFormatTypeStr = ".msg";
                else if(strFileName_.ToLower().EndsWith(".tb1")) outputFormatTypeStr = ".msg";
                else if(strFileName_.ToLower().EndsWith(".m1")) outputFormatTypeStr = ".msg";
                else if(strFileName_.ToLower().EndsWith(".mcc")) outputFormatTypeStr = ".msg";

            }
            else if(ExportFormatIndex == 3)
            {
                if (strFileName_.ToLower().EndsWith(".tbb")) outputFormatTypeStr = ".pdf";
                else if (strFileName_.ToLower().EndsWith(".mbx")) outputFormatTypeStr = ".pdf";
                else if (strFileName_.ToLower().EndsWith(".mbb")) outputFormatTypeStr = ".pdf";
                else if (strFileName_.ToLower().EndsWith(".mix")) outputFormatTypeStr = ".pdf";
                else if (strFileName_.ToLower().EndsWith(".ebx") || strFileName_.ToLower().EndsWith(".ebz")) outputFormatTypeStr = ".pdf";
                else if (strFileName_.ToLower().EndsWith(".bk1")) outputFormatTypeStr = ".pdf";
                else if (strFileName_.ToLower().EndsWith(".tb1")) outputFormatTypeStr = ".pdf";
                else if (strFileName_.ToLower().EndsWith(".m1")) outputFormatTypeStr = ".pdf";
                else if (strFileName_.ToLower().EndsWith(".mcc")) outputFormatTypeStr = ".pdf";

            }
            return outputFormatTypeStr;

        }
		/// <summary>
		/// Runs the whole batch and the final reporting. An exception outside the per-file handler,
		/// such as a failure creating the single PST, is shown in a plain message box and the
		/// buttons are re-enabled. No summary or folder window follows in that case.
		/// </summary>
		private void ConvertMboxFiles()
		{
		    try
			{
                PersonalStorage pstFile = null;
                string failedFiles = string.Empty, pstNames = string.Empty;
                // In single-PST mode the PST is created once, before the loop, at the typed output
                // path, and its display name is the save dialog's file name.
                if(combineCheckBox.Checked==false)
				{
                    pstFile = PersonalStorage.Create(outputFolderBox.Text.Trim(), FileFormatVersion.Unicode);
                    
                    pstFile.Store.ChangeDisplayName(saveDialog.FileName);
				}
                int mboxFilesCount = 0;
				while(mboxFilesCount < srcMboxFiles.Count)
				{
					// Errors for one file are recorded so the rest of the batch still runs and the
					// summary names the file. That file's items may be partly written or missing.
					try
					{
                        string srcMboxFileName = string.Empty;
                        // Cancellation is checked here before each file starts. Breaking skips the
                        // remaining files, but the PST is still disposed and a summary is still
                        // shown.
                        if(cancelRequested == true)
                        {
                            break;
                        }

                        int lastFileIndex = srcMboxFiles[mboxFilesCount].ToString().LastIndexOf('\\');
                        // Tip - Extract mailbox file name from file path.
                        if(lastFileIndex != -1)
                        {
                            srcMboxFileName = srcMboxFiles[mboxFilesCount].ToString().Substring(lastFileIndex + 1);
                            // Removes the extension, so C:\mail\Inbox.mbx gives Inbox. A path with
                            // no backslash leaves the name empty.
                            srcMboxFileName = Path.GetFileNameWithoutExtension(srcMboxFileName);
                        }

                        // Aspose.Email.Outlook.Pst.FolderInfo
                        FolderInfo mailboxFolder = null;
                        if(combineCheckBox.Checked == true)
                        {
                            // Closes the previous mailbox's PST before a new one is created. On
                            // the first pass pstFile is still null.
                            pstFile?.Dispose();

                            // Drops the last four characters of the output path and appends _ and
                            // the mailbox name, so C:\out\Mail.pst with mailbox Inbox gives
                            // C:\out\Mail_Inbox.pst. A path shorter than four characters throws,
                            // and the per-file handler catches it.
                            string pstName = outputFolderBox.Text.Substring(0, outputFolderBox.Text.Length - 4);
                            pstName = pstName + "_" + srcMboxFileName + ".pst";
                            if(File.Exists(pstName))
                            {
                                string baseMboxFileName = srcMboxFileName;
                                // If that name exists, suffixes _0 to _99 are tried in turn, e.g.
                                // Mail_Inbox_0.pst. If all exist, the loop ends on the _99 name
                                // anyway. srcMboxFileName keeps the suffix, so the display name
                                // below matches.
                                for(int fileNamesCount = 0; fileNamesCount < 100; fileNamesCount++)
                                {
                                    pstName = outputFolderBox.Text.Substring(0, outputFolderBox.Text.Length - 4);
                                    srcMboxFileName = baseMboxFileName + "_" + fileNamesCount.ToString();
                                    pstName = pstName + "_" + srcMboxFileName + ".pst";
                                    if(File.Exists(pstName) == false)
                                        break;

                                }

                            }

                            string pstFileName = saveDialog.FileName + "_" + srcMboxFileName;

                            pstFile = PersonalStorage.Create(pstName.Trim(), FileFormatVersion.Unicode);
                            // Collects each created PST path, comma-separated, for the summary
                            // message.
                            pstNames += (pstNames.Length > 0 ? ", " : "") + pstName.Trim();
                            pstFile.Store.ChangeDisplayName(pstFileName);
                            // Each mailbox's items go straight into the root folder of its own
                            // PST.
                            mailboxFolder = pstFile.RootFolder;

                        } else
                        {
                            try
                            {
                                mailboxFolder = pstFile.RootFolder.AddSubFolder(srcMboxFileName);
                                
                            } catch
                            {
                                // If the first AddSubFolder call throws, the file's index is
                                // appended, so Inbox at position 3 becomes Inbox_3. A second
                                // failure reaches the per-file handler.
                                srcMboxFileName = srcMboxFileName + "_" + mboxFilesCount.ToString();
                                mailboxFolder = pstFile.RootFolder.AddSubFolder(srcMboxFileName);
                            }
                        }

                        // Hands the source path and the target folder to ReadFolderStructure, with
                        // 0 and empty strings for its other arguments.
                        ReadFolderStructure(0, mailboxFolder,  "", srcMboxFiles[mboxFilesCount].ToString(), "");                        
                    } catch
					{
						failedFiles += "\n" + srcMboxFiles[mboxFilesCount].ToString();
					}
					// The increment sits outside the try, so a failed file still advances the
					// loop.
					mboxFilesCount++;
				}
				// Disposes whichever PST is still open: the single one, or the last per-mailbox
				// one.
				if(pstFile != null)
                    pstFile.Dispose();

				string msg;
				// Cancellation takes precedence over recorded failures in the summary.
				if(cancelRequested == true)
					msg = "Conversion Stopped at user request. \n\n";		
				else if(failedFiles.Length > 0)
					msg = "Conversion Completed with errors. These mailboxes could not be converted:" + failedFiles + "\n\n";
				else
					msg = "Conversion Completed Successfully. \n\n";

                // With one PST per mailbox, the message names each PST that was created.
                string pstPath = outputFolderBox.Text.Trim();
                if(combineCheckBox.Checked == true)
                {
                    pstPath = pstNames;
                }                    

				
				msg = msg + "All mailbox items were saved to PST File : " + pstPath;
				string pathToShow = string.Empty;
				
				// Keeps the folder part of the output path including its trailing backslash, so
				// C:\out\Mail.pst gives C:\out\. Without a backslash pathToShow stays empty,
				// Directory.Exists is false and no Explorer window opens.
				int tempValue = outputFolderBox.Text.LastIndexOf('\\');
				if(tempValue != -1)
				{
					pathToShow = outputFolderBox.Text.Substring(0);
					pathToShow = pathToShow.Remove(tempValue + 1, pathToShow.Length - (tempValue + 1));
				}

                // Buttons are re-enabled before the summary box appears.
                EnableButtons();
				DialogResult dr = TopMostMessageBox.Show(msg, strMessageBoxCaption);
				// In demo mode a second message follows the summary.
				if(blDemo == true)
				{
					msg = "For Full Version of this software, Please visit.\n\n";
					msg = msg + @"http://vendor.example/trial.htm";
					DialogResult tempRes;
					tempRes = TopMostMessageBox.Show(msg, strMessageBoxCaption);	
				}
								
				if(Directory.Exists(pathToShow))
					System.Diagnostics.Process.Start("explorer.exe",pathToShow);

				// Also tries to open the output path returned by ReturnValidPath. Any failure to
				// start it is ignored.
				try
				{
					System.Diagnostics.Process.Start(ReturnValidPath(outputFolderBox.Text.Trim()));
				} catch
				{
				}
			} catch(Exception conversionEx)
			{
				DialogResult dr = MessageBox.Show(conversionEx.Message);
				EnableButtons();
			}
		}
    }
}

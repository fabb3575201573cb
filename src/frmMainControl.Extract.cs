/*
 * Converts each mailbox file listed in srcMboxFiles into its own folder under the folder typed in
 * outputFolderBox, with one method per conversion mode. Each method walks the list in order and
 * creates a destination folder named after the source file's last path segment. It passes that
 * folder and the source path to ReadFolderStructure along with the method's mode number, from 1 to
 * 8. The shared cancelRequested flag is read between files. After the loop each method saves
 * settings through StoreTempDataToRegistry, re-enables the buttons, reports the outcome, adds a
 * notice when blDemo is set, and opens the output folder. Modes 7 and 8 also start Word through
 * officeApp before the loop and close it afterwards.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;

namespace QuadeRio
{
	public partial class frmMainControl : System.Windows.Forms.Form
	{
		/// <summary>
		/// Mode 2 batch. Apart from their loop style, the other non-Word mode methods differ from
		/// this one only in the first argument given to ReadFolderStructure.
		/// </summary>
		private void ExtractMailboxesMode2()
		{
			try
			{
				// The index advances only at the bottom of the body, so a break on cancel leaves
				// it at the first file that was not started.
				int intCurrentSrcPath = 0;
				while (intCurrentSrcPath < srcMboxFiles.Count)
				{
					// The flag is read only here, before a file starts, so a cancel takes effect
					// between files and the summary below then reports an interruption.
					if (cancelRequested == true)
						break;

					string finalDestPath = string.Empty;
					// Example: for "C:\mail\Inbox.mbox" the last backslash is at index 7, so
					// Substring(8) gives "Inbox.mbox" and the output goes to outputFolderBox.Text
					// + "\Inbox.mbox".
					int slashIndex = srcMboxFiles[intCurrentSrcPath].ToString().LastIndexOf('\\');
					// A path with no backslash leaves finalDestPath empty, so destPathLocal
					// becomes the output folder plus a trailing backslash and the file is written
					// straight into that folder.
					if (slashIndex != -1)
						finalDestPath = srcMboxFiles[intCurrentSrcPath].ToString().Substring(slashIndex + 1);
					string destPathLocal = outputFolderBox.Text + @"\" + finalDestPath;
					// CreateDirectory also succeeds when the folder already exists, so a rerun
					// into the same output folder reuses it. An invalid path throws into the outer
					// catch.
					DirectoryInfo info = Directory.CreateDirectory(destPathLocal);
					// The null second argument and empty last argument are the same in every mode
					// method; only the leading number changes between them.
					ReadFolderStructure(2, null, destPathLocal, srcMboxFiles[intCurrentSrcPath].ToString(), "");
					intCurrentSrcPath++;
				}

				string strDisplayMessage = string.Empty;
				// Both outcomes share the same second line naming the trimmed output folder.
				if (cancelRequested == true)
					strDisplayMessage = "Operation interrupted by user";
				else
					strDisplayMessage = "Operation completed";
				strDisplayMessage += "\n" + "Conversion output is written in folder: " + outputFolderBox.Text.Trim();


				string copyDestPath = outputFolderBox.Text;
				// Settings are saved and the buttons re-enabled before the modal box is shown, so
				// neither waits on the user. Both steps run for completed and cancelled batches,
				// but they are skipped when the outer catch is taken.
				StoreTempDataToRegistry();
				EnableButtons();

				System.Windows.Forms.DialogResult opResult = TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);

				// The demo notice is a second modal box and appears only after the first one is
				// dismissed.
				if (blDemo == true)
				{
					strDisplayMessage = "A limited edition version is now completed. Please buy the full version to proceed further";
					System.Windows.Forms.DialogResult opResult1 = TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);

				}
				// Explorer is launched only when the folder exists; otherwise this step is skipped
				// without a message.
				if (Directory.Exists(copyDestPath))
					System.Diagnostics.Process.Start("explorer.exe", copyDestPath);

				// Any failure to resolve or start the preferred viewer is swallowed, so the batch
				// still ends without an error box.
				try
				{
					System.Diagnostics.Process obProc = System.Diagnostics.Process.Start(GetPreferredViewer(outputFolderBox.Text.Trim()));
				}
				catch
				{}
			}
			catch(Exception ex)
			{
				// Any exception from folder creation or conversion ends the whole batch here. The
				// remaining files are skipped, settings are not stored, and only the buttons are
				// restored.
				System.Windows.Forms.DialogResult opResult = System.Windows.Forms.MessageBox.Show(ex.Message);
				EnableButtons();
			}
		}
		/// <summary>
		/// Mode 1 batch, with the same flow as mode 2 but driven by a for loop whose counter g
		/// stands in for intCurrentSrcPath.
		/// </summary>
		private void ExtractMailboxesMode1()
		{
			try
			{
				for (int g = 0; g < srcMboxFiles.Count; g++)
				{
					// Because the break exits the for loop, cancelling skips every file from g
					// onward.
					if (cancelRequested == true)
						break;

					string finalDestPath = string.Empty;
					int slashIndex = srcMboxFiles[g].ToString().LastIndexOf('\\');
					if (slashIndex != -1)
						finalDestPath = srcMboxFiles[g].ToString().Substring(slashIndex + 1);
					string destPathLocal = outputFolderBox.Text + @"\" + finalDestPath;
					DirectoryInfo info = Directory.CreateDirectory(destPathLocal);
					// Mode 1 is the only difference from the other plain mode methods.
					ReadFolderStructure(1, null, destPathLocal, srcMboxFiles[g].ToString(), "");
				}

				string strDisplayMessage = string.Empty;
				if (cancelRequested == true)
					strDisplayMessage = "Operation interrupted by user";
				else
					strDisplayMessage = "Operation completed";
				strDisplayMessage += "\n" + "Conversion output is written in folder: " + outputFolderBox.Text.Trim();
				string copyDestPath = outputFolderBox.Text;
				// The same ordering holds here: storing and re-enabling happen before the modal
				// summary appears.
				StoreTempDataToRegistry();
				EnableButtons();
				System.Windows.Forms.DialogResult opResult = TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				if (blDemo == true)
				{
					strDisplayMessage = "A limited edition version is now completed. Please buy the full version to proceed further";
					System.Windows.Forms.DialogResult opResult1 = TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				}
				if (Directory.Exists(copyDestPath))
				{
					System.Diagnostics.Process obProc = System.Diagnostics.Process.Start("explorer.exe", copyDestPath);
				}

				try
				{
					System.Diagnostics.Process obProc = System.Diagnostics.Process.Start(GetPreferredViewer(outputFolderBox.Text.Trim()));
				}
				catch
				{}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.DialogResult opResult = System.Windows.Forms.MessageBox.Show(ex.Message);
				EnableButtons();
			}
		}
		/// <summary>
		/// Mode 5 batch, with the same loop, summary and folder-opening sequence as mode 2.
		/// </summary>
		private void ExtractMailboxesMode5()
		{
			try
			{
				int intCurrentSrcPath = 0;
				while (intCurrentSrcPath < srcMboxFiles.Count)
				{
					if (cancelRequested == true)
						break;

					string finalDestPath = string.Empty;
					int slashIndex = srcMboxFiles[intCurrentSrcPath].ToString().LastIndexOf('\\');
					if (slashIndex != -1)
						finalDestPath = srcMboxFiles[intCurrentSrcPath].ToString().Substring(slashIndex + 1);
					string destPathLocal = outputFolderBox.Text + @"\" + finalDestPath;
					DirectoryInfo info = Directory.CreateDirectory(destPathLocal);
					// Mode 5 is passed; each file gets its own destination folder, created just
					// above.
					ReadFolderStructure(5, null, destPathLocal, srcMboxFiles[intCurrentSrcPath].ToString(), "");
					intCurrentSrcPath++;
				}
				string strDisplayMessage = string.Empty;
				if (cancelRequested == true)
				{
					strDisplayMessage = "Operation interrupted by user";
				}
				else
				{
					strDisplayMessage = "Operation completed";
				}
				strDisplayMessage += "\n" + "Conversion output is written in folder: " + outputFolderBox.Text.Trim();


				string copyDestPath = outputFolderBox.Text;
				StoreTempDataToRegistry();
				EnableButtons();
				System.Windows.Forms.DialogResult opResult = TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				// Shown only after the summary box is closed.
				if (blDemo == true)
				{
					strDisplayMessage = "A limited edition version is now completed. Please buy the full version to proceed further";
					System.Windows.Forms.DialogResult opResult1 = TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				}
				if (Directory.Exists(copyDestPath))
				{
					System.Diagnostics.Process obProc = System.Diagnostics.Process.Start("explorer.exe", copyDestPath);
				}

				try
				{
					System.Diagnostics.Process.Start(GetPreferredViewer(outputFolderBox.Text.Trim()));
				}
				catch
				{}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.DialogResult opResult = System.Windows.Forms.MessageBox.Show(ex.Message);
				EnableButtons();
			}
		}
		/// <summary>
		/// Mode 6 batch, identical in flow to mode 5 apart from the number passed on.
		/// </summary>
		private void ExtractMailboxesMode6()
		{
			try
			{
				int intCurrentSrcPath = 0;
				while (intCurrentSrcPath < srcMboxFiles.Count)
				{
					if (cancelRequested == true)
						break;

					string finalDestPath = string.Empty;
					int slashIndex = srcMboxFiles[intCurrentSrcPath].ToString().LastIndexOf('\\');
					if (slashIndex != -1)
					{
						finalDestPath = srcMboxFiles[intCurrentSrcPath].ToString().Substring(slashIndex + 1);
					}
					string destPathLocal = outputFolderBox.Text + @"\" + finalDestPath;
					DirectoryInfo info = Directory.CreateDirectory(destPathLocal);
					// Mode 6 is passed to ReadFolderStructure for each file.
					ReadFolderStructure(6, null, destPathLocal, srcMboxFiles[intCurrentSrcPath].ToString(), "");
					intCurrentSrcPath++;
				}
				string strDisplayMessage = string.Empty;
				if (cancelRequested == true)
				{
					strDisplayMessage = "Operation interrupted by user";
				}
				else
				{
					strDisplayMessage = "Operation completed";
				}
				strDisplayMessage += "\n" + "Conversion output is written in folder: " + outputFolderBox.Text.Trim();


				string copyDestPath = outputFolderBox.Text;
				StoreTempDataToRegistry();
				EnableButtons();
				System.Windows.Forms.DialogResult opResult = TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				if (blDemo == true)
				{
					strDisplayMessage = "A limited edition version is now completed. Please buy the full version to proceed further";
					TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				}
				if (Directory.Exists(copyDestPath))
					System.Diagnostics.Process.Start("explorer.exe", copyDestPath);
				try
				{
					System.Diagnostics.Process.Start(GetPreferredViewer(outputFolderBox.Text.Trim()));
				}
				catch
				{}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.DialogResult opResult = System.Windows.Forms.MessageBox.Show(ex.Message);
				EnableButtons();
			}
		}

		/// <summary>
		/// Mode 7 batch, which needs Word. It prepares officeApp, checks that Word can start, runs
		/// the same per-file loop with mode 7, and closes Word before reporting.
		/// </summary>
		private void ExtractMailboxesWordMode7()
		{
			try
			{
				try
				{
					// A new UseOffice instance replaces whatever officeApp held. If construction
					// throws, the assignment does not happen and the error is ignored, so InitWord
					// below runs on the previous value.
					officeApp = new SautinSoft.UseOffice();
					officeApp.Serial = "YOUR-USEOFFICE-SERIAL";
				}
				catch
				{}
				int result;
				string displayMessage;
				try
				{
					// A result of 4 is taken to mean Office is unavailable. The helper's message
					// is shown and the method returns before any mailbox is read. Other results
					// continue, and any exception from InitWord is swallowed.
					result = officeApp.InitWord();
					if (result == 4)
					{
						displayMessage = ApplicationHelper.strOfficeNotFoundErrorMgs;
						System.Windows.Forms.DialogResult dr = TopMostMessageBox.Show(displayMessage, strMessageBoxCaption);
						return;
					}
				}
				catch { }

				int intCurrentSrcPath = 0;
				while (intCurrentSrcPath < srcMboxFiles.Count)
				{
					if (cancelRequested == true)
						break;

					string finalDestPath = string.Empty;
					int slashIndex = srcMboxFiles[intCurrentSrcPath].ToString().LastIndexOf('\\');
					if (slashIndex != -1)
						finalDestPath = srcMboxFiles[intCurrentSrcPath].ToString().Substring(slashIndex + 1);
					string destPathLocal = outputFolderBox.Text + @"\" + finalDestPath;
					DirectoryInfo info = Directory.CreateDirectory(destPathLocal);
					// Mode 7 runs while Word is open, so every file in the batch shares the single
					// Word session started above.
					ReadFolderStructure(7, null, destPathLocal, srcMboxFiles[intCurrentSrcPath].ToString(), "");
					intCurrentSrcPath++;
				}

				try
				{
					// This call is reached after the loop whether it finished or stopped on
					// cancel, so Word is closed in both cases; errors while closing are ignored.
					officeApp.CloseWord();
				}
				catch { }

				string strDisplayMessage = string.Empty;
				if (cancelRequested == true)
					strDisplayMessage = "Operation interrupted by user";
				else
					strDisplayMessage = "Operation completed";
				strDisplayMessage += "\n" + "Conversion output is written in folder: " + outputFolderBox.Text.Trim();


				string copyDestPath = outputFolderBox.Text;
				StoreTempDataToRegistry();
				// The buttons come back only after Word has been closed.
				EnableButtons();
				System.Windows.Forms.DialogResult opResult = TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				if (blDemo == true)
				{
					strDisplayMessage = "A limited edition version is now completed. Please buy the full version to proceed further";
					System.Windows.Forms.DialogResult opResult1 = TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				}
				if (Directory.Exists(copyDestPath))
				{
					System.Diagnostics.Process obProc = System.Diagnostics.Process.Start("explorer.exe", copyDestPath);
				}

				try
				{
					System.Diagnostics.Process obProc = System.Diagnostics.Process.Start(GetPreferredViewer(outputFolderBox.Text.Trim()));
				}
				catch
				{}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
				EnableButtons();
			}
		}

		/// <summary>
		/// Mode 8 batch, with the same Word setup, loop and teardown as mode 7 and only the mode
		/// number changed.
		/// </summary>
		private void ExtractMailboxesWordMode8()
		{
			try
			{
				try
				{
					officeApp = new SautinSoft.UseOffice();
					officeApp.Serial = "YOUR-USEOFFICE-SERIAL";
				}
				catch
				{}
				int result;
				string displayMessage;
				try
				{
					// The same rule as mode 7 applies: 4 stops the method with the
					// Office-not-found message, and any other result or exception lets the batch
					// go on.
					result = officeApp.InitWord();
					if (result == 4)
					{
						displayMessage = ApplicationHelper.strOfficeNotFoundErrorMgs;
						TopMostMessageBox.Show(displayMessage, strMessageBoxCaption);
						return;
					}
				}
				catch { }

				int intCurrentSrcPath = 0;
				while (intCurrentSrcPath < srcMboxFiles.Count)
				{
					if (cancelRequested == true)
						break;

					string finalDestPath = string.Empty;
					int slashIndex = srcMboxFiles[intCurrentSrcPath].ToString().LastIndexOf('\\');
					if (slashIndex != -1)
						finalDestPath = srcMboxFiles[intCurrentSrcPath].ToString().Substring(slashIndex + 1);
					string destPathLocal = outputFolderBox.Text + @"\" + finalDestPath;
					DirectoryInfo info = Directory.CreateDirectory(destPathLocal);
					// Mode 8 is passed while Word stays open across all files.
					ReadFolderStructure(8, null, destPathLocal, srcMboxFiles[intCurrentSrcPath].ToString(), "");
					intCurrentSrcPath++;
				}

				try
				{
					// Word is closed after a cancelled run as well as after a completed one.
					officeApp.CloseWord();
				}
				catch { }

				string strDisplayMessage = string.Empty;
				if (cancelRequested == true)
					strDisplayMessage = "Operation interrupted by user";
				else
					strDisplayMessage = "Operation completed";
				strDisplayMessage += "\n" + "Conversion output is written in folder: " + outputFolderBox.Text.Trim();

				string copyDestPath = outputFolderBox.Text;
				StoreTempDataToRegistry();
				EnableButtons();
				System.Windows.Forms.DialogResult opResult = TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				if (blDemo == true)
				{
					strDisplayMessage = "A limited edition version is now completed. Please buy the full version to proceed further";
					TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				}
				if (Directory.Exists(copyDestPath))
					System.Diagnostics.Process.Start("explorer.exe", copyDestPath);

				try
				{
					System.Diagnostics.Process obProc = System.Diagnostics.Process.Start(GetPreferredViewer(outputFolderBox.Text.Trim()));
				}
				catch
				{}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.DialogResult opResult = System.Windows.Forms.MessageBox.Show(ex.Message);
				EnableButtons();
			}
		}

		/// <summary>
		/// Mode 4 batch, using a for loop like mode 1.
		/// </summary>
		private void ExtractMailboxesMode4()
		{
			try
			{
				for (int g = 0; g < srcMboxFiles.Count; g++)
				{
					if (cancelRequested == true)
						break;

					string finalDestPath = string.Empty;
					int slashIndex = srcMboxFiles[g].ToString().LastIndexOf('\\');
					if (slashIndex != -1)
					{
						finalDestPath = srcMboxFiles[g].ToString().Substring(slashIndex + 1);
					}
					string destPathLocal = outputFolderBox.Text + @"\" + finalDestPath;
					DirectoryInfo info = Directory.CreateDirectory(destPathLocal);
					// Mode 4 is passed; the destination folder has already been created by the
					// line above.
					ReadFolderStructure(4, null, destPathLocal, srcMboxFiles[g].ToString(), "");
				}
				string strDisplayMessage = string.Empty;
				if (cancelRequested == true)
				{
					strDisplayMessage = "Operation interrupted by user";
				}
				else
				{
					strDisplayMessage = "Operation completed";
				}
				strDisplayMessage += "\n" + "Conversion output is written in folder: " + outputFolderBox.Text.Trim();
				string copyDestPath = outputFolderBox.Text;
				StoreTempDataToRegistry();
				EnableButtons();
				System.Windows.Forms.DialogResult opResult = TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				if (blDemo == true)
				{
					strDisplayMessage = "A limited edition version is now completed. Please buy the full version to proceed further";
					TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				}
				if (Directory.Exists(copyDestPath))
				{
					System.Diagnostics.Process obProc = System.Diagnostics.Process.Start("explorer.exe", copyDestPath);
				}
				try
				{
					System.Diagnostics.Process.Start(GetPreferredViewer(outputFolderBox.Text.Trim()));
				}
				catch
				{}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.DialogResult opResult = System.Windows.Forms.MessageBox.Show(ex.Message);
				EnableButtons();
			}
		}
		/// <summary>
		/// Mode 3 batch, with the same structure as the other while-loop modes.
		/// </summary>
		private void ExtractMailboxesMode3()
		{
			try
			{
				int intCurrentSrcPath = 0;
				while (intCurrentSrcPath < srcMboxFiles.Count)
				{
					// Cancellation is honoured only here, before the next file starts.
					if (cancelRequested == true)
					{
						break;
					}
					string finalDestPath = string.Empty;
					int slashIndex = srcMboxFiles[intCurrentSrcPath].ToString().LastIndexOf('\\');
					if (slashIndex != -1)
					{
						finalDestPath = srcMboxFiles[intCurrentSrcPath].ToString().Substring(slashIndex + 1);
					}
					string destPathLocal = outputFolderBox.Text + @"\" + finalDestPath;
					DirectoryInfo info = Directory.CreateDirectory(destPathLocal);

					// Mode 3 is passed with the freshly created per-file folder.
					ReadFolderStructure(3, null, destPathLocal, srcMboxFiles[intCurrentSrcPath].ToString(), "");
					intCurrentSrcPath++;
				}
				string strDisplayMessage = string.Empty;
				if (cancelRequested == true)
					strDisplayMessage = "Operation interrupted by user";
				else
					strDisplayMessage = "Operation completed";
				strDisplayMessage += "\n" + "Conversion output is written in folder: " + outputFolderBox.Text.Trim();

				string copyDestPath = outputFolderBox.Text;
				// Settings are stored once per batch rather than once per file.
				StoreTempDataToRegistry();
				EnableButtons();
				System.Windows.Forms.DialogResult opResult = TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				if (blDemo == true)
				{
					strDisplayMessage = "A limited edition version is now completed. Please buy the full version to proceed further";
					TopMostMessageBox.Show(strDisplayMessage, strMessageBoxCaption);
				}
				if (Directory.Exists(copyDestPath))
				{
					System.Diagnostics.Process obProc = System.Diagnostics.Process.Start("explorer.exe", copyDestPath);
				}

				try
				{
					System.Diagnostics.Process.Start(GetPreferredViewer(outputFolderBox.Text.Trim()));
				}
				catch
				{}
			}
			catch (Exception ex)
			{
				// Failures from any file end the batch here; the remaining files are not
				// attempted.
				System.Windows.Forms.DialogResult opResult = System.Windows.Forms.MessageBox.Show(ex.Message);
				EnableButtons();
			}
		}
	}
}

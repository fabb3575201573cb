/*
 * Shows a preview of one selected item, which can be a task, a calendar entry, a contact or a mail
 * message. The item comes from mapiTasks, from one block of a multi-entry file, or from a whole
 * message file in fileNames. The method first sets which mode applies from folderHasTasks, the
 * ending of inputPath and selectedImageIndex. It turns the source into a MapiTask, MapiCalendar or
 * MapiMessage, then fills the subject, to, from and cc labels, writes HTML into pageBrowser and
 * lists attachments in fileList. Each stage has its own try, so a failed stage leaves later stages
 * running; the outer catch reports anything else in a message box.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;
using GridPainting;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// index selects both the source (fileNames or mapiTasks) and the row in contentGrid, so
        /// the three must stay aligned. entryIndex is a zero-based count of which block to take
        /// inside a calendar or contact file.
        /// </summary>
        private void RenderMessage(int index, int entryIndex, int reserved)
        {
            try
            {
                // At most one source kind is filled per call: mail and msg together for messages
                // and contacts, calendar for calendar files, task for task folders; the later
                // stages test these for null to pick their layout.
                MailMessage mail = null;
                MapiMessage msg = null;
                MapiCalendar calendar = null;
                MapiTask task = null;
                // Set only in the contact branch; it later selects the photo layout of the preview
                // pane.
                bool hasPhoto = false;

                // Task mode is checked first, so a task folder wins over any file-ending test.
                if (folderHasTasks)
                {
                    task = mapiTasks[index];
                }
                else if (inputPath.ToLower().EndsWith(StringTable.GetString(410)) || selectedImageIndex == 2) //check  if the item is ics without display
                {

                    bool flag = true;
                    int count = 0;
                    try
                    {
                        // The whole file is decoded as UTF-8 and searched as text, so the blocks
                        // are found by string markers rather than by a calendar parser.
                        byte[] data = System.IO.File.ReadAllBytes(fileNames[index]);
                        string content = System.Text.Encoding.UTF8.GetString(data);
                        // With start marker S and end marker E, content "S a E S b E" and
                        // entryIndex 1: pass one takes "S a ", leaves "E S b E" and counts 1; pass
                        // two takes "S b " and matches. The end marker itself is never part of the
                        // block that is written out.
                        while (flag)
                        {
                            int first = content.IndexOf(StringTable.GetString(19399), 0);
                            if (first == -1) break;
                            int last = content.IndexOf(StringTable.GetString(20131), first);
                            if (last == -1) break;
                            string vcalendar = content.Substring(first, last - first);
                            // Removing only up to the end marker keeps it at position 0, so the
                            // next search for a start marker begins after the block just taken.
                            content = content.Remove(0, last);
                            // Earlier blocks are skipped; if the file holds fewer blocks than
                            // entryIndex + 1, a marker search fails, the loop breaks and calendar
                            // stays null.
                            if (count == entryIndex)
                            {
                                string tempFile = System.IO.Path.GetTempPath();
                                tempFile = tempFile + StringTable.GetString(11655) + StringTable.GetString(19225);
                                // Any file left under the same temp name by an earlier preview is
                                // removed before the selected block is written.
                                if (System.IO.File.Exists(tempFile)) System.IO.File.Delete(tempFile);
                                try
                                {
                                    System.IO.File.WriteAllBytes(tempFile, System.Text.Encoding.UTF8.GetBytes(vcalendar));
                                    if (System.IO.File.Exists(tempFile))
                                    {

                                        // The library parses the single block from disk, which is
                                        // why it is first written to a temp file.
                                        Aspose.Email.Mail.Appointment appointment = Aspose.Email.Mail.Appointment.Load(tempFile);

                                        if (appointment != null)
                                        {
                                            // Location, summary, description, start and end are
                                            // the only appointment fields copied; attendees and
                                            // other properties are not carried over.
                                            calendar = new MapiCalendar(appointment.Location, appointment.Summary, appointment.Description, appointment.StartDate, appointment.EndDate);
                                            // If this id is not known on the machine,
                                            // FindSystemTimeZoneById throws, the inner catch
                                            // breaks, and calendar stays set but without a start
                                            // time zone.
                                            TimeZoneInfo timeZone = TimeZoneInfo.FindSystemTimeZoneById(StringTable.GetString(3670));
                                            MapiCalendarTimeZone calendarTimeZone = new MapiCalendarTimeZone(timeZone);
                                            calendar.StartDateTimeZone = calendarTimeZone;
                                        }
                                    }
                                    // Once the selected block has been handled, the loop always
                                    // stops, whether or not an appointment was loaded.
                                    break;
                                }
                                catch
                                {
                                    // A failed write or load ends the loop with calendar still
                                    // null, so no calendar subject or calendar pane is produced.
                                    break;
                                }
                            }
                            count++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A read failure is reported here and rendering goes on with calendar
                        // null.
                        MessageBox.Show(ex.Message);
                    }

                }
                else if (inputPath.ToLower().EndsWith(StringTable.GetString(362)) || inputPath.ToLower().EndsWith(StringTable.GetString(26475)) || inputPath.ToLower().EndsWith(StringTable.GetString(26494)) || selectedImageIndex == 3) //check if item is vcard without display
                {
                    string tempFile = string.Empty;
                    // Unlike the calendar branch, this branch has no inner try, so a read or parse
                    // failure jumps to the outer catch and nothing is shown.
                    byte[] data = System.IO.File.ReadAllBytes(fileNames[index]);
                    string content = System.Text.Encoding.UTF8.GetString(data);
                    bool blFlag = true;
                    int count = 0;
                    while (blFlag)
                    {
                        // Blocks are located and counted with the same marker scheme as the
                        // calendar branch, using a different pair of markers.
                        int first = content.IndexOf(StringTable.GetString(10865), 0);
                        if (first == -1) break;
                        int last = content.IndexOf(StringTable.GetString(11384), first);
                        if (last == -1) break;
                        string vcard = content.Substring(first, last - first);
                        content = content.Remove(0, last);
                        if (count == entryIndex)
                        {
                            tempFile = System.IO.Path.GetTempPath();
                            tempFile = tempFile + StringTable.GetString(11655) + StringTable.GetString(10305);
                            if (System.IO.File.Exists(tempFile)) System.IO.File.Delete(tempFile);
                            System.IO.File.WriteAllBytes(tempFile, System.Text.Encoding.UTF8.GetBytes(vcard));
                            break;
                        }
                        count++;
                    }
                    // tempFile is only assigned when a block matched entryIndex, so when none did
                    // the method returns here before any label or pane changes.
                    if (!System.IO.File.Exists(tempFile)) return;
                    byte[] cardData = System.IO.File.ReadAllBytes(tempFile);
                    string cardText = System.Text.Encoding.UTF8.GetString(cardData);
                    // hasPhoto is decided by a plain substring search of the raw card text.
                    if (cardText.IndexOf(StringTable.GetString(26455), 0) != -1) hasPhoto = true;
                    string tmpMsg = System.IO.Path.GetTempPath();
                    tmpMsg = tmpMsg + StringTable.GetString(11695) + StringTable.GetString(11710);
                    if (System.IO.File.Exists(tmpMsg)) System.IO.File.Delete(tmpMsg);
                    // The contact is saved as a Msg file and loaded back as a mail, so the later
                    // subject, recipient and attachment stages read it through msg like any
                    // message.
                    MapiContact contact = Aspose.Email.Outlook.MapiContact.FromVCard(tempFile);
                    contact.Save(tmpMsg, Aspose.Email.Outlook.ContactSaveFormat.Msg);
                    mail = Aspose.Email.Mail.MailMessage.Load(tmpMsg);
                    msg = Aspose.Email.Outlook.MapiMessage.FromMailMessage(mail, Aspose.Email.Outlook.MapiConversionOptions.UnicodeFormat);
                }
                else
                {
                    //check if the item id some other kind item not iems, tasks
                    mail = Aspose.Email.Mail.MailMessage.Load(fileNames[index]);
                    // Any file not caught by the earlier tests is loaded as a mail and converted
                    // to a MAPI message with Unicode options.
                    msg = Aspose.Email.Outlook.MapiMessage.FromMailMessage(mail, Aspose.Email.Outlook.MapiConversionOptions.UnicodeFormat);
                }

                // The subject goes both into the entries list and into subjectLabel; if the
                // selected source is null (for example msg in a failed path), the empty catch
                // leaves both unchanged.
                try
                {
                    if (inputPath.ToLower().EndsWith(StringTable.GetString(410)) || selectedImageIndex == 2)
                    {
                        if (calendar != null)
                        {
                            int row = entries.Add(calendar.Subject);
                            subjectLabel.Text = calendar.Subject;
                            clear(ref subjectLabel);
                        }
                    }
                    else if (task != null)
                    {
                        if (task != null)
                        {
                            int row = entries.Add(task.Subject);
                            subjectLabel.Text = task.Subject;
                            clear(ref subjectLabel);
                        }
                    }
                    else
                    {
                        int row = entries.Add(msg.Subject);
                        subjectLabel.Text = msg.Subject;
                        clear(ref subjectLabel);
                    }
                }
                catch { }
                try //same for display to
                {
                    // To, from and cc are shown only for message-like items; calendar mode and
                    // tasks skip these three stages.
                    if (!inputPath.ToLower().EndsWith(StringTable.GetString(410)) && selectedImageIndex != 2 && task == null)
                    {
                        toLabel.Text = msg.DisplayTo;
                        clear(ref toLabel);
                    }
                }
                catch { }
                try //same for from
                {
                    if (!inputPath.ToLower().EndsWith(StringTable.GetString(410)) && selectedImageIndex != 2 && task == null)
                    {
                        fromLabel.Text = msg.SenderEmailAddress;
                        clear(ref fromLabel);
                    }
                }
                catch { }

                try // same for display cc
                {
                    if (!inputPath.ToLower().EndsWith(StringTable.GetString(410)) && selectedImageIndex != 2 && task == null)
                    {
                        ccLabel.Text = msg.DisplayCc;
                        clear(ref ccLabel);
                    }
                }
                catch { }

                try
                {
                    // Reading the grid row first means an index outside contentGrid.Rows aborts
                    // the whole pane stage, even for calendars and tasks that never read the row.
                    DataGridViewRow dataGridViewRow = contentGrid.Rows[index];
                    if ((inputPath.ToLower().EndsWith(StringTable.GetString(410)) || selectedImageIndex == 2) && calendar != null)
                    {
                        detailsTextBox.Visible = false;

                        // The page is assembled from StringTable fragments; text values go through
                        // HtmlEncode, while dates use DateTime.ToString and so follow the current
                        // culture.
                        StringBuilder vEvent = new StringBuilder();
                        vEvent.Append(StringTable.GetString(28824));
                        vEvent.Append(StringTable.GetString(12202));
                        vEvent.Append(StringTable.GetString(28887));
                        vEvent.Append(StringTable.GetString(28896) + System.Net.WebUtility.HtmlEncode(calendar.Subject));
                        vEvent.Append(StringTable.GetString(12369));
                        vEvent.Append(StringTable.GetString(12438));
                        vEvent.Append(StringTable.GetString(12202));
                        vEvent.Append(StringTable.GetString(28887));
                        vEvent.Append(StringTable.GetString(28917) + System.Net.WebUtility.HtmlEncode(calendar.Body));
                        vEvent.Append(StringTable.GetString(12369));
                        vEvent.Append(StringTable.GetString(12438));
                        vEvent.Append(StringTable.GetString(12202));
                        vEvent.Append(StringTable.GetString(28887));
                        vEvent.Append(StringTable.GetString(28946) + calendar.StartDate.ToString());
                        vEvent.Append(StringTable.GetString(12369));
                        vEvent.Append(StringTable.GetString(12438));
                        vEvent.Append(StringTable.GetString(12202));
                        vEvent.Append(StringTable.GetString(28887));
                        vEvent.Append(StringTable.GetString(28979) + calendar.EndDate.ToString());
                        vEvent.Append(StringTable.GetString(12369));
                        vEvent.Append(StringTable.GetString(12438));
                        // This row only marks that a recurrence pattern exists; its text is fixed
                        // and does not describe the pattern.
                        if (calendar.Recurrence.RecurrencePattern != null)
                        {
                            vEvent.Append(StringTable.GetString(12202));
                            vEvent.Append(StringTable.GetString(28887));
                            vEvent.Append(StringTable.GetString(29008) + StringTable.GetString(29035));
                            vEvent.Append(StringTable.GetString(12369));
                            vEvent.Append(StringTable.GetString(12438));
                        }

                        vEvent.Append(StringTable.GetString(12769));
                        // After navigating, OpenNew(false) and Write replace the browser's
                        // document with the built HTML, and Refresh redraws it.
                        pageBrowser.Navigate(StringTable.GetString(29044));
                        HtmlDocument doc = pageBrowser.Document.OpenNew(false);
                        pageBrowser.Document.Write(vEvent.ToString());
                        pageBrowser.Refresh();
                    }
                    else if (task != null)
                    {
                        detailsTextBox.Visible = false;

                        StringBuilder vTask = new StringBuilder();
                        vTask.Append(StringTable.GetString(28824));
                        vTask.Append(StringTable.GetString(12202));
                        vTask.Append(StringTable.GetString(28887));
                        vTask.Append(StringTable.GetString(28896) + System.Net.WebUtility.HtmlEncode(task.Subject));
                        vTask.Append(StringTable.GetString(12369));
                        vTask.Append(StringTable.GetString(12438));
                        vTask.Append(StringTable.GetString(12202));
                        vTask.Append(StringTable.GetString(28887));
                        vTask.Append(StringTable.GetString(28946) + task.StartDate.ToString());
                        vTask.Append(StringTable.GetString(12369));
                        vTask.Append(StringTable.GetString(12438));
                        vTask.Append(StringTable.GetString(12202));
                        vTask.Append(StringTable.GetString(28887));
                        vTask.Append(StringTable.GetString(29067) + task.DueDate.ToString());
                        vTask.Append(StringTable.GetString(12369));
                        vTask.Append(StringTable.GetString(12438));
                        string status = string.Empty;
                        // Five task states map to a label; any other value leaves status empty.
                        if (task.Status == Aspose.Email.Outlook.MapiTaskStatus.Completed) status = StringTable.GetString(29090);
                        else if (task.Status == Aspose.Email.Outlook.MapiTaskStatus.Deferred) status = StringTable.GetString(29107);
                        else if (task.Status == Aspose.Email.Outlook.MapiTaskStatus.InProgress) status = StringTable.GetString(29124);
                        else if (task.Status == Aspose.Email.Outlook.MapiTaskStatus.NotStarted) status = StringTable.GetString(29145);
                        else if (task.Status == Aspose.Email.Outlook.MapiTaskStatus.WaitingOnOthers) status = StringTable.GetString(29166);
                        // An empty status adds no row, so unmapped states simply do not appear.
                        if (status.Length > 0)
                        {
                            vTask.Append(StringTable.GetString(12202));
                            vTask.Append(StringTable.GetString(28887));
                            vTask.Append(StringTable.GetString(29181) + status);
                            vTask.Append(StringTable.GetString(12369));
                            vTask.Append(StringTable.GetString(12438));
                        }
                        // The body row is added only when the task has a body; it is converted
                        // with ToString and then encoded.
                        if (task.Body != null)
                        {
                            vTask.Append(StringTable.GetString(12202));
                            vTask.Append(StringTable.GetString(28887));
                            vTask.Append(StringTable.GetString(29200) + System.Net.WebUtility.HtmlEncode(task.Body.ToString()));
                            vTask.Append(StringTable.GetString(12369));
                            vTask.Append(StringTable.GetString(12438));
                        }
                        vTask.Append(StringTable.GetString(12769));
                        pageBrowser.Navigate(StringTable.GetString(29044));
                        pageBrowser.Document.OpenNew(false);
                        pageBrowser.Document.Write(vTask.ToString());
                        pageBrowser.Refresh();

                    }
                    else if (!contentGrid.Columns.Contains(StringTable.GetString(25998))) //check for the item, if the item is not the mandatory valuse load  the data from the MapiMessage
                    {
                        pageBrowser.Navigate(StringTable.GetString(29044));
                        HtmlDocument doc = pageBrowser.Document.OpenNew(false);
                        pageBrowser.Document.Write(msg.BodyHtml);
                        pageBrowser.Refresh();
                        // A body with only whitespace hides the browser and shows detailsTextBox
                        // instead; this method does not set the text box content.
                        if (msg.BodyHtml.ToString().Trim() != string.Empty)
                        {
                            detailsTextBox.Visible = false;
                            pageBrowser.Visible = true;
                        }
                        else
                        {
                            detailsTextBox.Visible = true;
                            pageBrowser.Visible = false;
                        }

                    }
                    else if (hasPhoto)
                    {
                        // This layout applies only when the grid has the column checked above and
                        // the card contained the photo marker.
                        detailsTextBox.Visible = false;

                        StringBuilder vCard = new StringBuilder();
                        vCard.Append(StringTable.GetString(28824));
                        vCard.Append(StringTable.GetString(12202));
                        vCard.Append(StringTable.GetString(28887));
                        vCard.Append(StringTable.GetString(29215) + System.Net.WebUtility.HtmlEncode(dataGridViewRow.Cells[1].Value.ToString()));
                        vCard.Append(StringTable.GetString(12438));
                        vCard.Append(StringTable.GetString(12202));
                        vCard.Append(StringTable.GetString(12380));
                        string imgtag = dataGridViewRow.Cells[2].Value.ToString();
                        // Each angle bracket becomes a double quote, so a cell value "<abc>" is
                        // appended as "\"abc\""; apart from that, cell 2 is added without HTML
                        // encoding.
                        imgtag = imgtag.Replace('<', '"');
                        imgtag = imgtag.Replace('>', '"');
                        vCard.Append(StringTable.GetString(12449) + imgtag);
                        vCard.Append(StringTable.GetString(12438));
                        vCard.Append(StringTable.GetString(12369));
                        pageBrowser.Navigate(StringTable.GetString(29044));
                        HtmlDocument doc = pageBrowser.Document.OpenNew(false);
                        pageBrowser.Document.Write(vCard.ToString());
                        pageBrowser.Refresh();
                    }
                    else
                    {
                        // Cells 1 to 11 of the grid row are laid out mostly in pairs (1–2, 4–5,
                        // 6–7, 8–9, 10–11), with cell 3 alone behind a different opening fragment.
                        detailsTextBox.Visible = false;

                        StringBuilder header = new StringBuilder();
                        header.Append(StringTable.GetString(28824));
                        header.Append(StringTable.GetString(12202));
                        header.Append(StringTable.GetString(28887));
                        // Value.ToString on an empty cell throws, which the stage's empty catch
                        // absorbs before the browser is touched.
                        header.Append(StringTable.GetString(12413) + System.Net.WebUtility.HtmlEncode(dataGridViewRow.Cells[1].Value.ToString()));
                        header.Append(StringTable.GetString(12438));
                        header.Append(StringTable.GetString(28887));
                        header.Append(StringTable.GetString(12449) + System.Net.WebUtility.HtmlEncode(dataGridViewRow.Cells[2].Value.ToString()));
                        header.Append(StringTable.GetString(12438));
                        header.Append(StringTable.GetString(12369));
                        header.Append(StringTable.GetString(12202));
                        header.Append(StringTable.GetString(12380));
                        header.Append(StringTable.GetString(12466) + System.Net.WebUtility.HtmlEncode(dataGridViewRow.Cells[3].Value.ToString()));
                        header.Append(StringTable.GetString(12438));
                        header.Append(StringTable.GetString(12369));
                        header.Append(StringTable.GetString(12202));
                        header.Append(StringTable.GetString(28887));
                        header.Append(StringTable.GetString(12487) + System.Net.WebUtility.HtmlEncode(dataGridViewRow.Cells[4].Value.ToString()));
                        header.Append(StringTable.GetString(12438));
                        header.Append(StringTable.GetString(28887));
                        header.Append(StringTable.GetString(12512) + System.Net.WebUtility.HtmlEncode(dataGridViewRow.Cells[5].Value.ToString()));
                        header.Append(StringTable.GetString(12438));
                        header.Append(StringTable.GetString(12369));
                        header.Append(StringTable.GetString(12202));
                        header.Append(StringTable.GetString(28887));
                        header.Append(StringTable.GetString(12551) + System.Net.WebUtility.HtmlEncode(dataGridViewRow.Cells[6].Value.ToString()));
                        header.Append(StringTable.GetString(12438));
                        header.Append(StringTable.GetString(28887));
                        header.Append(StringTable.GetString(12590) + System.Net.WebUtility.HtmlEncode(dataGridViewRow.Cells[7].Value.ToString()));
                        header.Append(StringTable.GetString(12438));
                        header.Append(StringTable.GetString(12369));
                        header.Append(StringTable.GetString(12202));
                        header.Append(StringTable.GetString(28887));
                        header.Append(StringTable.GetString(29242) + System.Net.WebUtility.HtmlEncode(dataGridViewRow.Cells[8].Value.ToString()));
                        header.Append(StringTable.GetString(12438));
                        header.Append(StringTable.GetString(28887));
                        header.Append(StringTable.GetString(29271) + System.Net.WebUtility.HtmlEncode(dataGridViewRow.Cells[9].Value.ToString()));
                        header.Append(StringTable.GetString(12438));
                        header.Append(StringTable.GetString(12369));
                        header.Append(StringTable.GetString(12202));
                        header.Append(StringTable.GetString(28887));
                        header.Append(StringTable.GetString(29304) + System.Net.WebUtility.HtmlEncode(dataGridViewRow.Cells[10].Value.ToString()));
                        header.Append(StringTable.GetString(12438));
                        header.Append(StringTable.GetString(28887));
                        header.Append(StringTable.GetString(29337) + System.Net.WebUtility.HtmlEncode(dataGridViewRow.Cells[11].Value.ToString()));
                        header.Append(StringTable.GetString(12438));
                        header.Append(StringTable.GetString(12369));
                        header.Append(StringTable.GetString(12769));
                        pageBrowser.Navigate(StringTable.GetString(29044));

                        HtmlDocument doc = pageBrowser.Document.OpenNew(false);
                        pageBrowser.Document.Write(header.ToString());
                        pageBrowser.Refresh();
                    }
                }
                catch { }

                try
                {
                    // Attachments are listed only for message-like items, using the same mode test
                    // as the label stages.
                    if (!inputPath.ToLower().EndsWith(StringTable.GetString(410)) && selectedImageIndex != 2 && task == null)
                    {
                        fileList.Items.Clear();

                        foreach (MapiAttachment attach in msg.Attachments)
                        {
                            // A failure on one attachment is written to the console and does not
                            // stop the rest of the list.
                            try
                            {
                                int row = fileList.Items.Add(attach.LongFileName);
                            }
                            catch (Exception ef)
                            { Console.WriteLine(ef.Message); }

                        }

                        // An empty list hides fileList and shows searchTextBox in its place; any
                        // attachment reverses this.
                        if (fileList.Items.Count != 0)
                        {
                            searchTextBox.Visible = false;
                            fileList.Visible = true;
                        }
                        else
                        {
                            searchTextBox.Visible = true;
                            fileList.Visible = false;
                        }
                        // The first attachment is selected so the list starts with a current item.
                        if (fileList.Items.Count > 0) fileList.SelectedIndex = 0;
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                // Errors outside the inner stages, such as a failed load in the contact or message
                // branch, end up here and are shown as a message box.
                MessageBox.Show(ex.Message);
            }
        }
    }
}

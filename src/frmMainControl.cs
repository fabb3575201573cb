/*
 * Sets up the main window for processing a list of source mail files and names the files made from
 * each message. When OnFormLoad runs, ResetControls reads srcMboxFiles and the edition flags to
 * pick default settings, an output folder and a save-file name stamped with the current time. That
 * means those fields must be filled before the form loads. BuildMessageFileName builds a message's
 * file name from its subject, sender and date in the layout chosen by fileNameFormat, which
 * ResetControls sets back to 0. SetCenteredTitle pads the caption on the left with a repeated
 * string from StringTable until the text sits near the middle.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Linq;
using Aspose.Email.Mail;
using SautinSoft;
using Aspose.Email.Outlook;
using Aspose.Email;
using GridPainting;



namespace QuadeRio
{
    public partial class frmMainControl : Form
    {

        private int ExportFormatIndex;
        private int FilterIndex;
        public bool blEnterpriseEd;         //blEnterpriseEd is set according to the edition
        /// <summary>
        /// Read once by ResetControls: when false, seven entries are removed from formatComboBox,
        /// so it must be set before the form loads.
        /// </summary>
        public bool blProfessionalEd;
        public int iTotalNodes;
        private int selectedPageIndex;
        public Wizard WizardForm;             //object for frmWizard
        private SautinSoft.UseOffice officeApp;
        public List<string> ListSelectedPath;//for Mbox selected path
        public string strApplicationTitle;      //set the application title according to product edition
        public string strMessageBoxCaption;     //set message box caption
        private string cachedSourcePath;

        /// <summary>
        /// ResetControls hides demoButton when this is true; otherwise it shows demoButton and
        /// disables logoPictureBox.
        /// </summary>
        public bool blDemo;   //true for demo edition
        private bool cancelRequested = false;// Flag to Cancel the Processing
        private Thread worker;
        private string lastOutputPath;
        /// <summary>
        /// Picks the branch in BuildMessageFileName; values 0 to 9 are handled and any other value
        /// gives an empty file name.
        /// </summary>
        private int fileNameFormat = 0;     //Option for Naming the Date Format 
        private int FormatIndex = 0;             //Selected output format
        public string strSourceDirectory;    //this is source folder in which we save emails
        #region Form Controls
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar mainProgressBar;
        /// <summary>
        /// Mbox File Open Dialog
        /// </summary>
        private System.Windows.Forms.OpenFileDialog openMboxDialog;
        private System.Windows.Forms.TextBox outputFolderBox;
        /// <summary>
        /// Mbox file save dialog box
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveDialog;
        private System.Windows.Forms.RadioButton sourceRadioButton;
        private System.Windows.Forms.TextBox sourcePathTextBox;
        private System.Windows.Forms.Label sourceLabel;
        private System.Windows.Forms.Label outputLabel;
        private System.Windows.Forms.Button browseSourceButton;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label progressLabel;
        private System.Windows.Forms.Label countLabel;
        private System.Windows.Forms.DataGridView messageGrid;
        private System.Windows.Forms.GroupBox optionsGroupBox;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.PictureBox bottomLogoPictureBox;
        private System.Windows.Forms.Button demoButton;
        private System.Windows.Forms.ComboBox nameLayoutComboBox;
        private System.Windows.Forms.ComboBox formatComboBox;
        private System.Windows.Forms.Label formatLabel;
        private System.Windows.Forms.Label layoutLabel;
        private System.Windows.Forms.Button startButton;
        private System.Windows.Forms.Label outputFolderLabel;
        private System.Windows.Forms.PictureBox footerPictureBox;
        private System.Windows.Forms.CheckBox combineCheckBox;
        private System.Windows.Forms.RadioButton fullArchiveRadio;
        private System.Windows.Forms.RadioButton copyRadio;
        private System.Windows.Forms.RadioButton cloneRadio;
        private System.Windows.Forms.ComboBox categoryComboBox;
        private System.Windows.Forms.ComboBox detailComboBox;
        private System.Windows.Forms.CheckBox detailCheckBox;
        private System.Windows.Forms.Button browseOutputButton;
        #endregion
        private List<Aspose.Email.Outlook.MapiTask> mapiTasks = new List<Aspose.Email.Outlook.MapiTask>();
        private string subjectText = string.Empty;
        private string senderText = string.Empty;
        private string dateText = string.Empty;
        private string outputKind = string.Empty;
        /// <summary>
        /// Holds the source paths as plain objects; ResetControls uses only the count and, when
        /// there is exactly one, the text of the first entry.
        /// </summary>
        public ArrayList srcMboxFiles = new ArrayList();    //Source Mbox Files
        public string GlobalFolderName=string.Empty;
        private ArrayList selectedItems = new ArrayList();
        private int fileCounter = 1; //File count
        private ArrayList skippedItems = new ArrayList();

        /// <summary>
        /// Constructor of the Form
        /// </summary>
        public frmMainControl()
        {
            InitializeComponent();
            FormClosing += new FormClosingEventHandler(frmMainControl_FormClosing);
        }
        #region Form Events

        /// <summary>
        /// Pads the title with leading spaces so that it appears centered
        /// </summary>
        private void SetCenteredTitle()
        {
            // The Graphics object from CreateGraphics is disposed after its last measure.
            // MeasureString depends on the current Font, so this must run after the font and
            // title text are final.
            Graphics grfx = this.CreateGraphics();
            // Integer division happens before the conversion to float, so a width of 601 gives a
            // centre of 300, not 300.5.
            float centerX = this.Width / 2;
            //Calculate the size of the complete title
            SizeF CompleteTextSize = grfx.MeasureString(this.Text.Trim(), this.Font);
            //Calculate the width from center point to position of the title
            double dblLengthFromCenter = centerX - CompleteTextSize.Width / 2;

            // One unit of padding is measured here, and the total padding is built up from it.
            SizeF StringSize = grfx.MeasureString(StringTable.sMsg(72), this.Font);
            grfx.Dispose();
            double dblWidthOfTextSize = StringSize.Width;
            string paddedTitle = StringTable.sMsg(72);

            // The string starts with one unit, and one more is added for each step that still fits
            // before the title's left edge. For example, with a 100-pixel gap and a 4-pixel unit,
            // i runs 0, 4 … 92, adding 24 units to make 25, or 100 pixels. If the gap is smaller
            // than one unit, or negative, only the first unit is kept.
            for (double i = 0; i + dblWidthOfTextSize < dblLengthFromCenter; i = i + dblWidthOfTextSize)
            {
                paddedTitle = paddedTitle + StringTable.sMsg(72);
            }

            this.Text = paddedTitle + this.Text.Trim();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void OnFormLoad(object sender
                                         , System.EventArgs e)
        {

            // Defaults are applied first, so the language pass afterwards works on controls that
            // are already filled and have their items removed.
            bool blResult = ResetControls();

            SetLanguageForControls();
            // Mono stacks the footer picture over the start button; the button goes back on top.
            startButton.BringToFront();
        }

        private bool ResetControls()
        {
            // With blDemo true only the button is hidden. The else branch also disables the logo
            // picture.
            if (blDemo == true)

                demoButton.Visible = false;
            else
            {
                demoButton.Visible = true;
                logoPictureBox.Enabled = false;
            }
            // Every combo box goes back to its first entry, and the matching fields are zeroed so
            // they agree with what is shown.
            detailComboBox.SelectedIndex = 0;    //Set Default Selected Index
            fileNameFormat = 0;

            nameLayoutComboBox.SelectedIndex = 0; //Set Default Selected Index

            formatComboBox.SelectedIndex = 0;    //Set Default Selected Index
            FormatIndex = 0;

            // The naming-layout box starts disabled even though fileNameFormat is 0, which is
            // still used by BuildMessageFileName.
            nameLayoutComboBox.Enabled = false;   //Disable the Combobox
            // The output folder starts as the Desktop, and the save dialog opens in that same
            // place before the folder text is extended below.
            outputFolderBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            this.saveDialog.InitialDirectory = outputFolderBox.Text;
                            
            outputKind = StringTable.sMsg(75);
            // This timestamp uses a pattern taken from StringTable and forms the start of both the
            // save-file name and the output subfolder name.
            string currentTime = System.DateTime.Now.ToString(StringTable.sMsg(88));
                       
            if (srcMboxFiles.Count == 1)
            {
                string strFile = "";
                // With one source, the name after its last backslash is added to the timestamp.
                // For example, "C:\mail\inbox.mbx" gives "inbox.mbx", and dropping the last four
                // characters leaves "inbox". If the path has no backslash, neither the dialog name
                // nor the folder text is changed.
                int iPos = srcMboxFiles[0].ToString().LastIndexOf('\\');
                if (iPos != -1)
                {
                    strFile = srcMboxFiles[0].ToString().Substring(iPos + 1);
                    if (strFile.Length >= 4)
                        strFile = strFile.Substring(0, strFile.Length - 4);
                    string Oper = currentTime + StringTable.sMsg(121) + strFile;
                    saveDialog.FileName = Oper;
                    outputFolderBox.Text = outputFolderBox.Text + StringTable.sMsg(124) + Oper + StringTable.sMsg(127);
                }
            }
            else
            {
                // Covers both several sources and none: only the timestamp is used, with no source
                // name.
                string Oper = currentTime.ToString();
                saveDialog.FileName = Oper;
                outputFolderBox.Text = outputFolderBox.Text + StringTable.sMsg(124) + Oper + StringTable.sMsg(127);
            }

            if (!blProfessionalEd)
            {
                // Each call removes whatever now sits at index 4, so the seven calls remove the
                // original entries 4 through 10 and keep 0–3 plus anything after 10. The list
                // needs at least 11 items, or RemoveAt throws. Running this a second time would
                // remove entries that were meant to stay, so ResetControls must run only once.
                formatComboBox.Items.RemoveAt(4);                 //Professional Edition options
                formatComboBox.Items.RemoveAt(4);                 //Removing from the combo list
                formatComboBox.Items.RemoveAt(4);                 //Removing from the combo list
                formatComboBox.Items.RemoveAt(4);                 //Removing from the combo list
                formatComboBox.Items.RemoveAt(4);                 //Removing from the combo list
                formatComboBox.Items.RemoveAt(4);                 //Removing from the combo list
                formatComboBox.Items.RemoveAt(4);                 //Removing from the combo list
            }
            // Combining is offered, and selected by default, only for more than one source. With
            // zero or one it is disabled and its checked state is left as it was.
            if (srcMboxFiles.Count > 1)
            {
                combineCheckBox.Enabled = true;
                combineCheckBox.Checked = true;
            }
            else
                combineCheckBox.Enabled = false;
            return true;
        }

        #endregion
        #region FileNaming
        /// <summary>
        /// This Method is used for Naming the Message File
        /// </summary>
        /// <param name="MboxMessage"></param>
        /// <param name="iIndex"></param>
       

        private string BuildMessageFileName(Aspose.Email.Mail.MailMessage MboxMessage, int iIndex)
        {
           
                // Each part of the message is read in its own try block, so a failure on one part
                // leaves that part empty and the name is still built from the rest.
                string strFilename = string.Empty;
                string strSubject = string.Empty;
                string strFrom = string.Empty;
                
                string strDay = string.Empty;
                string strMonth = string.Empty;
                string strYear = string.Empty;
                string strHour = string.Empty;
                string strMin = string.Empty;
                string strSec = string.Empty;
                try
                {
                    // A null Subject makes ToString throw, which the empty catch absorbs, so
                    // strSubject stays empty rather than stopping the export.
                    if (MboxMessage.Subject.ToString().Length > 0)
                    {
                        strSubject = MboxMessage.Subject.ToString();
                        string temSubject = strSubject.Trim();
                        // The characters Windows does not allow in file names, plus tab and line
                        // feed, become '_' so the subject can be used as part of a path.
                        strSubject = strSubject.Replace(':', '_');
                        strSubject = strSubject.Replace('*', '_');
                        strSubject = strSubject.Replace('?', '_');
                        strSubject = strSubject.Replace('>', '_');
                        strSubject = strSubject.Replace('<', '_');
                        strSubject = strSubject.Replace('|', '_');
                        strSubject = strSubject.Replace('"', '_');
                        strSubject = strSubject.Replace('\\', '_');
                        strSubject = strSubject.Replace('/', '_');
                        strSubject = strSubject.Replace('\t', '_');
                        strSubject = strSubject.Replace('\n', '_');

                    }

                }
                catch { }
                try
                {
                    // The sender goes through the same replacement, so the angle brackets and
                    // quotes in an address also turn into '_'.
                    if (MboxMessage.From.ToString().Length > 0)
                    {
                        strFrom = MboxMessage.From.ToString();
                        string temFrom = strFrom.Trim();
                        strFrom = strFrom.Replace(':', '_');
                        strFrom = strFrom.Replace('*', '_');
                        strFrom = strFrom.Replace('?', '_');
                        strFrom = strFrom.Replace('>', '_');
                        strFrom = strFrom.Replace('<', '_');
                        strFrom = strFrom.Replace('|', '_');
                        strFrom = strFrom.Replace('"', '_');
                        strFrom = strFrom.Replace('\\', '_');
                        strFrom = strFrom.Replace('/', '_');
                        strFrom = strFrom.Replace('\t', '_');
                        strFrom = strFrom.Replace('\n', '_');

                    }
                }
                catch { }
                try
                {
                    // The parts are not zero-padded: day 5 and month 3 give "5" and "3", not "05"
                    // and "03", so names with these parts do not sort by date as plain text.
                    strDay = MboxMessage.Date.Day.ToString();
                    strMonth = MboxMessage.Date.Month.ToString();
                    strYear = MboxMessage.Date.Year.ToString();
                    strHour = MboxMessage.Date.Hour.ToString();
                    strMin = MboxMessage.Date.Minute.ToString();
                    strSec = MboxMessage.Date.Second.ToString();
                }
                catch { }
                #region Based on the Combo Selection
                // The separators come from StringTable entries 121 and 136, so the layouts below
                // differ only in the order of the parts and which of these joiners sits between
                // them.
                if (fileNameFormat == 0)
                {
                    strFilename = strSubject + StringTable.sMsg(121) + strDay + StringTable.sMsg(136) + strMonth + StringTable.sMsg(136) + strYear;

                }
                else if (fileNameFormat == 1)
                {
                    strFilename = strFrom + StringTable.sMsg(121) + strSubject + StringTable.sMsg(121) + strYear + StringTable.sMsg(136) + strMonth + StringTable.sMsg(136) + strDay;
                }
                else if (fileNameFormat == 2)
                {
                    strFilename = strFrom + StringTable.sMsg(121) + strSubject + StringTable.sMsg(121) + strDay + StringTable.sMsg(136) + strMonth + StringTable.sMsg(136) + strYear;
                }
                else if (fileNameFormat == 3)
                {
                    strFilename = strDay + StringTable.sMsg(136) + strMonth + StringTable.sMsg(136) + strYear + StringTable.sMsg(121) + strFrom + StringTable.sMsg(121) + strSubject;
                }
                else if (fileNameFormat == 4)
                {
                    // This layout alone adds the time, placing StringTable entry 72 between the
                    // date and the hour and 121 between the hour, minute and second.
                    strFilename = strYear + StringTable.sMsg(136) + strMonth + StringTable.sMsg(136) + strDay + StringTable.sMsg(72) + strHour + StringTable.sMsg(121) + strMin + StringTable.sMsg(121) + strSec + StringTable.sMsg(121) + strFrom + StringTable.sMsg(121) + strSubject;
                }
                else if (fileNameFormat == 5)
                {
                    // Hour and minute are joined with no separator, so 1:15 and 11:05 both give
                    // "115". A name can therefore match another message's name from the same day.
                    strFilename = strYear + StringTable.sMsg(136) + strMonth + StringTable.sMsg(136) + strDay + StringTable.sMsg(136) + strHour + strMin;
                }
                else if (fileNameFormat == 6)
                {
                    strFilename = strFrom + StringTable.sMsg(121) + strYear + StringTable.sMsg(136) + strMonth + StringTable.sMsg(136) + strDay + StringTable.sMsg(136) + strHour + strMin;
                }
                else if (fileNameFormat == 7)
                {
                    strFilename = strMonth + StringTable.sMsg(136) + strDay + StringTable.sMsg(136) + strYear + StringTable.sMsg(121) + strSubject + StringTable.sMsg(121) + strFrom;

                }
                else if (fileNameFormat == 8)
                {
                    strFilename = strYear + StringTable.sMsg(136) + strMonth + StringTable.sMsg(136) + strDay + StringTable.sMsg(121) + strFrom + StringTable.sMsg(121) + strSubject;

                }     
                else if (fileNameFormat == 9)
                {
                    // Only the running index is used, which keeps names distinct for different
                    // index values but drops all message details.
                    strFilename = iIndex.ToString();
                }
                #endregion
                // If fileNameFormat is outside 0–9, no branch matches and an empty string is
                // returned. Callers get no file name in that case.
                return strFilename;

        }
        #endregion
    }
}

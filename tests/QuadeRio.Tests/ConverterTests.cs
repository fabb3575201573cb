/*
 * Drives the converter form end to end. Each test builds a frmMainControl over archives that Mail
 * writes into a fresh folder, sets the form's controls, found by name through Private, and calls
 * its start handler. It then waits for the worker thread to end and checks the files and ZIP
 * entries written under that folder. Ui.Run runs a handler while answering the dialogs and message
 * boxes it raises, and returns the texts of those boxes in the order shown; the assertions compare
 * against them. Every form created is kept so that Dispose can dispose it and then delete the
 * folder with all outputs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using MimeKit;
using Xunit;

namespace QuadeRio.Tests
{
    /// <summary>
    /// The converter's tasks, through its own handlers and worker methods.
    /// </summary>
    public class ConverterTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own folder
        /// and its own list of forms.
        /// </summary>
        readonly string folder = Mail.NewFolder();
        readonly List<frmMainControl> converters = new List<frmMainControl>();

        public void Dispose()
        {
            foreach (frmMainControl converter in converters)
                converter.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The converter as "Join" opens it: the demo edition, on archive paths as the tree
        /// gives them.
        /// </summary>
        frmMainControl Converter(bool professional, params string[] archives)
        {
            frmMainControl converter = new frmMainControl();
            converters.Add(converter);
            // Only the file name of each archive is kept and joined to the test folder with a
            // backslash, as the tree gives paths, so every archive passed must lie directly in
            // folder.
            foreach (string archive in archives)
                converter.srcMboxFiles.Add(folder + "\\" + Path.GetFileName(archive));
            converter.strApplicationTitle = converter.Text;
            converter.strMessageBoxCaption = converter.Text;
            // blDemo is always true, so a finished run ends with the demo edition's extra message;
            // several tests check for it as the last or second text.
            converter.blDemo = true;
            converter.blProfessionalEd = professional;
            converter.Show();
            // Lets the messages queued by Show be handled before the test starts setting controls.
            Application.DoEvents();
            return converter;
        }

        /// <summary>
        /// Picks a format in the format list and writes into a new output folder.
        /// </summary>
        string ChooseFormat(frmMainControl converter, int format)
        {
            // The output folder is always folder\out; each test calls this once, so the name never
            // clashes.
            Private.Get<ComboBox>(converter, "formatComboBox").SelectedIndex = format;
            string output = Path.Combine(folder, "out");
            Private.Get<TextBox>(converter, "outputFolderBox").Text = output;
            return output;
        }

        /// <summary>
        /// "Scheduled" in format 0: answers the save dialog with a new store in the test folder.
        /// </summary>
        string ChooseStore(frmMainControl converter)
        {
            string store = Path.Combine(folder, "store.pst");
            // The browse handler opens the save dialog in format 0, the format the form starts in
            // here. The callback answers that dialog with the store path, so the store lands in
            // the test folder.
            Ui.Run(() => Private.Call(converter, "BrowseOutputClick", null, EventArgs.Empty),
                dialog => Ui.Open(Private.Get<SaveFileDialog>(converter, "saveDialog"), store));
            return store;
        }

        /// <summary>
        /// Presses the start button and waits for the run, answering its message boxes.
        /// </summary>
        static List<string> Start(frmMainControl converter)
        {
            return Ui.Run(delegate
            {
                Private.Call(converter, "StartButtonClick", null, EventArgs.Empty);
                // The worker is read after the click because the start handler is what starts it.
                // The wait ends only once that thread is no longer alive.
                Thread worker = Private.Get<Thread>(converter, "worker");
                Ui.Pump(() => !worker.IsAlive);
            });
        }

        static string[] Files(string path)
        {
            // Cutting path.Length + 1 characters drops the root and its separator: for example,
            // out\box.zip\Inbox\1.eml becomes box.zip\Inbox\1.eml. Sorting gives the fixed arrays
            // in the tests a stable order to compare against.
            return Directory.GetFiles(path, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(path.Length + 1)).OrderBy(f => f).ToArray();
        }

        static MimeMessage Eml(string path)
        {
            return MimeMessage.Load(path);
        }

        static MimeMessage Msg(string path)
        {
            // MsgKit turns the MSG back into EML. The stream is rewound because the conversion
            // leaves its position at the end, where MimeKit would find nothing to load.
            MemoryStream eml = new MemoryStream();
            using (FileStream msg = File.OpenRead(path))
                MsgKit.Converter.ConvertMsgToEml(msg, eml);
            eml.Position = 0;
            return MimeMessage.Load(eml);
        }

        /// <summary>
        /// These are the fields of the first message in the archives Mail builds. Either body is
        /// accepted because some formats keep the HTML part and others only the text.
        /// </summary>
        static void AssertFirstMessage(MimeMessage message)
        {
            Assert.Equal("Hello Bob", message.Subject);
            Assert.Equal("alice@example.com", message.From.Mailboxes.Single().Address);
            Assert.Equal("bob@example.com", message.To.Mailboxes.Single().Address);
            Assert.Contains("First body", message.HtmlBody ?? message.TextBody);
            Assert.Equal("notes.txt", ((MimePart)message.Attachments.Single()).FileName);
        }

        /// <summary>
        /// Folder entries end in "/", as in "a/Inbox/", so they sort just ahead of the items they
        /// hold.
        /// </summary>
        static string[] Entries(string zipFile)
        {
            using (ZipArchive zip = ZipFile.OpenRead(zipFile))
                return zip.Entries.Select(e => e.FullName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void Pst_HoldsEverySourceAsAFolder()
        {
            frmMainControl converter = Converter(false, Mail.Archive(folder, "a.zip"), Mail.Archive(folder, "b.zip"));
            // With combining off, one store holds every source, each as a top-level folder named
            // after its archive.
            Private.Get<CheckBox>(converter, "combineCheckBox").Checked = false;
            string store = ChooseStore(converter);

            List<string> messages = Start(converter);

            Assert.StartsWith("Conversion Completed Successfully.", messages[0]);
            Assert.StartsWith("For Full Version of this software", messages[1]);
            // Each folder numbers its items from 1, so a/Inbox holds 1.msg and 2.msg while
            // a/Inbox/Sub and a/Sent each hold 1.msg. The same layout repeats for b.
            Assert.Equal(new[] { "a/", "a/Inbox/", "a/Inbox/1.msg", "a/Inbox/2.msg", "a/Inbox/Sub/", "a/Inbox/Sub/1.msg", "a/Sent/", "a/Sent/1.msg",
                "b/", "b/Inbox/", "b/Inbox/1.msg", "b/Inbox/2.msg", "b/Inbox/Sub/", "b/Inbox/Sub/1.msg", "b/Sent/", "b/Sent/1.msg" }, Entries(store));
            using (ZipArchive zip = ZipFile.OpenRead(store))
            using (Stream item = zip.GetEntry("a/Inbox/1.msg").Open())
            {
                // The entry is copied out to a file because Msg reads from a path.
                string msg = Path.Combine(folder, "item.msg");
                using (FileStream copy = File.Create(msg))
                    item.CopyTo(copy);
                AssertFirstMessage(Msg(msg));
            }
        }

        [Fact]
        public void Pst_NamesTheSourcesThatCouldNotBeRead()
        {
            // broken.zip holds plain text, so it cannot be opened as an archive. The run still
            // goes on, and the error text lists its path as Converter built it.
            File.WriteAllText(Path.Combine(folder, "broken.zip"), "not an archive");
            frmMainControl converter = Converter(false, Mail.Archive(folder, "a.zip"), Path.Combine(folder, "broken.zip"));
            Private.Get<CheckBox>(converter, "combineCheckBox").Checked = false;
            string store = ChooseStore(converter);

            List<string> messages = Start(converter);

            Assert.StartsWith("Conversion Completed with errors. These mailboxes could not be converted:\n" + folder + "\\broken.zip\n", messages[0]);
            // The readable source is still written to the store despite the failure of the other
            // one.
            Assert.Contains("a/Inbox/1.msg", Entries(store));
        }

        [Fact]
        public void Pst_CombinedGivesEachSourceAStoreOfAFreeName()
        {
            frmMainControl converter = Converter(false, Mail.Archive(folder, "a.zip"), Mail.Archive(folder, "b.zip"));
            File.WriteAllText(Path.Combine(folder, "store_a.pst"), "taken");
            // combineCheckBox is left as the form sets it, and the assertions expect one store per
            // source, named after the chosen store plus "_" and the source name. Here store_a.pst
            // is taken, so the first source goes to store_a_0.pst, while b gets store_b.pst. The
            // taken file keeps its content.
            ChooseStore(converter);

            Start(converter);

            Assert.Equal("taken", File.ReadAllText(Path.Combine(folder, "store_a.pst")));
            Assert.Contains("Inbox/Sub/1.msg", Entries(Path.Combine(folder, "store_a_0.pst")));
            Assert.Contains("Sent/1.msg", Entries(Path.Combine(folder, "store_b.pst")));
        }

        [Theory]
        [InlineData(1, "box.zip/Inbox/Hello Bob121513631362024.eml")]
        [InlineData(2, "box.zip/Inbox.mbox")]
        [InlineData(4, "box.zip/Inbox/Hello Bob121513631362024.html")]
        [InlineData(5, "box.zip/Inbox.mbox")]
        [InlineData(6, "box.zip/Inbox/Hello Bob121513631362024.msg")]
        [InlineData(8, "box.zip/Inbox/Hello Bob121513631362024.pdf")]
        [InlineData(9, "box.zip/Inbox/Hello Bob121513631362024.rtf")]
        [InlineData(10, "box.zip/Inbox/Hello Bob121513631362024.doc")]
        public void FileFormats_WriteOneFilePerMessageInEveryFolder(int format, string firstFile)
        {
            frmMainControl converter = Converter(true, Mail.Archive(folder, "box.zip"));
            string output = ChooseFormat(converter, format);

            Start(converter);

            string[] files = Files(output);
            Assert.Contains(firstFile.Replace('/', Path.DirectorySeparatorChar), files);
            string written = Path.Combine(output, firstFile);
            string extension = Path.GetExtension(written);
            // For mbox formats the Inbox file must hold both Inbox messages. For the other formats
            // there are four files in all: two in Inbox, one in Inbox\Sub and one in Sent.
            if (extension == ".mbox")
                Assert.Equal(2, Mbox(written).Count);
            else
                Assert.Equal(4, files.Length);
            if (extension == ".eml")
                AssertFirstMessage(Eml(written));
            else if (extension == ".msg")
                AssertFirstMessage(Msg(written));
            else if (extension == ".mbox")
                AssertFirstMessage(Mbox(written)[0]);
            else if (extension == ".html")
                Assert.Contains("<p>First body</p>", File.ReadAllText(written));
            else if (extension == ".pdf")
                Assert.StartsWith("%PDF", File.ReadAllText(written));
            else
                Assert.Matches(@"^\{\\rtf1.*First body.*\}$", File.ReadAllText(written));
        }

        static List<MimeMessage> Mbox(string path)
        {
            List<MimeMessage> messages = new List<MimeMessage>();
            using (FileStream stream = File.OpenRead(path))
            {
                // Parses the file as mbox, adding one message per loop until the parser reaches
                // the end of the stream.
                MimeParser parser = new MimeParser(stream, MimeFormat.Mbox);
                while (!parser.IsEndOfStream)
                    messages.Add(parser.ParseMessage());
            }
            return messages;
        }

        [Fact]
        public void FormatList_OffersFormatsFourToTenOnlyToTheProfessionalEdition()
        {
            // The demo edition lists four formats, and the professional one eleven.
            Assert.Equal(4, Private.Get<ComboBox>(Converter(false), "formatComboBox").Items.Count);
            Assert.Equal(11, Private.Get<ComboBox>(Converter(true), "formatComboBox").Items.Count);
        }

        [Theory]
        [InlineData("copyRadio", 1, "out.mbox")]
        [InlineData("cloneRadio", 0, "box.zip/Inbox/Hello Bob121513631362024.rtf")]
        public void CopyAndClone_WriteTheChosenCategory(string radio, int category, string firstFile)
        {
            frmMainControl converter = Converter(false, Mail.Archive(folder, "box.zip"));
            Private.Get<RadioButton>(converter, radio).Checked = true;
            // The category index is set after the radio button. With copyRadio, category 1 gives a
            // single out.mbox holding all four messages; with cloneRadio, category 0 gives one
            // .rtf per message.
            Private.Get<ComboBox>(converter, "categoryComboBox").SelectedIndex = category;
            string output = Path.Combine(folder, "out");
            Private.Get<TextBox>(converter, "outputFolderBox").Text = output;

            Start(converter);

            Assert.Contains(firstFile.Replace('/', Path.DirectorySeparatorChar), Files(output));
            if (category == 1)
                Assert.Equal(4, Mbox(Path.Combine(output, firstFile)).Count);
        }

        [Fact]
        public void Scheduled_CreatesADatedOutputFolder()
        {
            frmMainControl converter = Converter(false, Mail.Archive(folder, "box.zip"));
            Private.Get<ComboBox>(converter, "formatComboBox").SelectedIndex = 1;
            FolderBrowserDialog browser = Private.Get<FolderBrowserDialog>(converter, "folderBrowserDialog");

            Ui.Run(() => Private.Call(converter, "BrowseOutputClick", null, EventArgs.Empty), dialog =>
            {
                // The folder browser is answered by setting its path, then pressing OK.
                browser.SelectedPath = folder;
                Ui.Press(dialog, "OK");
            });

            string output = Private.Get<TextBox>(converter, "outputFolderBox").Text;
            // The new folder must sit directly in the chosen folder and be named in the pattern
            // dd_dd_yyyy_dd_dd_dd.
            Assert.Matches("^" + folder + @"\\\d\d_\d\d_\d{4}_\d\d_\d\d_\d\d$", output);
            Assert.True(Directory.Exists(output));
            Assert.Equal("MBOX", Private.Get<string>(converter, "outputKind"));
            // Directory.Delete without recursion only removes an empty folder, so this also
            // asserts that browsing wrote nothing into the folder.
            Directory.Delete(output);
        }

        [Theory]
        [InlineData(3, "513631362024121_Alice_ _alice@example.com_121Hello Bob.eml")]
        [InlineData(9, "1.eml")]
        public void NameLayouts_NameTheFiles(int layout, string firstName)
        {
            frmMainControl converter = Converter(true, Mail.Archive(folder, "box.zip"));
            string output = ChooseFormat(converter, 1);
            Private.Get<ComboBox>(converter, "nameLayoutComboBox").SelectedIndex = layout;

            Start(converter);

            // Layout 9 names files by a running number, so the first Inbox message is 1.eml.
            Assert.Contains(Path.Combine("box.zip", "Inbox", firstName), Files(output));
        }

        [Theory]
        [InlineData("box.mbx", 2, "box.mbx/Inbox/Hello Bob121513631362024.msg")]
        [InlineData("box.tbb", 0, "box.mbx/Inbox.pst")]
        public void DetailOption_TakesTheExtensionOfTheSourceType(string archive, int detail, string firstFile)
        {
            frmMainControl converter = Converter(false, Mail.Archive(folder, archive));
            string output = ChooseFormat(converter, 1);
            // Although format 1 is chosen, with detailCheckBox checked the output follows
            // detailComboBox. Index 2 writes a .msg per message; index 0 writes a .pst per folder,
            // which Entries opens as a ZIP.
            Private.Get<CheckBox>(converter, "detailCheckBox").Checked = true;
            Private.Get<ComboBox>(converter, "detailComboBox").SelectedIndex = detail;

            Start(converter);

            // The expected path is written with box.mbx and switched to the archive under test, so
            // the .tbb case looks for box.tbb\Inbox.pst.
            string written = Path.Combine(output, firstFile.Replace("box.mbx", archive));
            if (detail == 0)
                Assert.Equal(new[] { "1.msg", "2.msg" }, Entries(written));
            else
                AssertFirstMessage(Msg(written));
        }

        [Fact]
        public void StartAgainWhileRunning_AbortsBetweenMessages()
        {
            Dictionary<string, string> entries = new Dictionary<string, string> { { "Inbox/", null } };
            // 400 messages keep the run busy long enough for the second click to land while the
            // worker is still writing.
            for (int i = 0; i < 400; i++)
                entries.Add("Inbox/" + i + ".eml", Mail.Message("Item " + i, "a@example.com", "b@example.com", null, "Body", null));
            frmMainControl converter = Converter(false, Mail.Archive(folder, "big.zip", entries));
            string output = ChooseFormat(converter, 1);
            // Numbered names let the files be counted, and a later run overwrite them under the
            // same names.
            Private.Get<ComboBox>(converter, "nameLayoutComboBox").SelectedIndex = 9;

            List<string> messages = Ui.Run(delegate
            {
                Private.Call(converter, "StartButtonClick", null, EventArgs.Empty);
                Thread worker = Private.Get<Thread>(converter, "worker");
                // Waits until the Inbox folder holds at least one file, so the abort comes in the
                // middle of the run.
                Ui.Pump(() => Directory.Exists(Path.Combine(output, "big.zip", "Inbox")) && Directory.GetFiles(Path.Combine(output, "big.zip", "Inbox")).Length > 0);
                Private.Call(converter, "StartButtonClick", null, EventArgs.Empty);
                Ui.Pump(() => !worker.IsAlive);
            }, null, "Yes");

            Assert.Equal("Are you sure you want to abort the process?", messages[0]);
            Assert.StartsWith("Operation interrupted by user", messages[1]);
            // Stopping between messages leaves some files but not all of them.
            Assert.InRange(Directory.GetFiles(Path.Combine(output, "big.zip", "Inbox")).Length, 1, 399);

            // A fresh run after the abort must complete and end with exactly 400 files, so it
            // rewrites the same numbered names rather than adding to them.
            Assert.StartsWith("Operation completed", Start(converter)[0]);
            Assert.Equal(400, Directory.GetFiles(Path.Combine(output, "big.zip", "Inbox")).Length);
        }

        [Fact]
        public void HeaderItems_AreSkippedAndTaskItemsWrittenAsTasks()
        {
            // The markers are the stand-in string table's numbers; the tasks carry their dates
            // 16 characters after the date markers and have no entry block.
            const string dates = "9777............2024/1/5" + "9810............2024/1/9";
            Dictionary<string, string> entries = new Dictionary<string, string>
            {
                { "Inbox/", null },
                { "Inbox/header.txt", "9694970397099706" + "97129703Subject9706" + "97279703Start9706" + "97369703End9706" },
                { "Inbox/short.txt", "Subject: Header\r\n\r\n" + "9694970397099706" + "97129703Subject9706" + "97279703Start9706" },
                { "Inbox/task.txt", "9694970397499706" + "97129703Plan trip9706" + "9754970309706" + dates },
                { "Inbox/untitled.txt", "9694970397499706" + "9754970309706" + dates },
                { "Inbox/mail.eml", Mail.Message("Hello Bob", "alice@example.com", "bob@example.com", null, "Body", null) },
            };
            frmMainControl converter = Converter(false, Mail.Archive(folder, "box.zip", entries));
            string output = ChooseFormat(converter, 1);
            Private.Get<ComboBox>(converter, "nameLayoutComboBox").SelectedIndex = 9;

            Start(converter);

            // Entries go in their listed order. Both header entries are skipped without taking a
            // number, the two task entries become 1.msg and 2.msg, and the mail becomes 3.eml.
            Assert.Equal(new[] { "1.msg", "2.msg", "3.eml" }.Select(f => Path.Combine("box.zip", "Inbox", f)), Files(output));
            Assert.Equal("Plan trip", Msg(Path.Combine(output, "box.zip", "Inbox", "1.msg")).Subject);
        }

        [Fact]
        public void AfterARun_ReportsOpensTheFolderAndKeepsItInTheRegistry()
        {
            frmMainControl converter = Converter(false, Mail.Archive(folder, "box.zip"));
            string output = ChooseFormat(converter, 1);

            List<string> messages = Start(converter);

            // With no errors only two texts appear: the completion with the output folder, then
            // the demo edition note.
            Assert.Equal(new[] { "Operation completed\nConversion output is written in folder: " + output,
                "A limited edition version is now completed. Please buy the full version to proceed further" }, messages);
            // The run stores its output folder under HKEY_CURRENT_USER\Software\QuadeRio as
            // OutputFolder.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\QuadeRio"))
                Assert.Equal(output, key.GetValue("OutputFolder"));
            // After a finished run the start button reads "Close".
            Assert.Equal("Close", Private.Get<Button>(converter, "startButton").Text);
        }
    }
}

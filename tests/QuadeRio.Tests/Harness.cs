/*
 * Helpers that drive the program's Windows Forms code from tests without a user. Private reads,
 * writes and calls members by name through reflection. Ui.Run runs an action on the test thread
 * while a background watcher polls the open windows: it reads and dismisses each message box and
 * hands each other new window to a callback, which runs on that window's own thread. Ui.Pump waits
 * for background work by handling window messages until a condition holds. Mail builds the
 * archives the tests load: ZIP files of MIME message entries, written to a fresh temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The forms share one display and their dialogs are modal, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuadeRio.Tests
{
    /// <summary>
    /// Reaches the forms' private fields and handlers, as their own events do.
    /// </summary>
    static class Private
    {
        /// <summary>
        /// Public and NonPublic together let the helpers reach private members. Without Static,
        /// only instance members are found.
        /// </summary>
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Looks the field up on the target's runtime type. A private field declared only on a base
        /// class is not found with these flags, and GetField returns null for a missing name, so
        /// the call then fails with a NullReferenceException.
        /// </summary>
        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, All).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, All).SetValue(target, value);
        }

        /// <summary>
        /// Calls a method by name. Tests pass the handler's usual (sender, EventArgs) pair, so the
        /// handler runs just as when its event fires.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, All).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps whatever the invoked method throws. Rethrowing the inner
                // exception lets a test see the handler's own exception type.
                throw e.InnerException;
            }
        }
    }

    /// <summary>
    /// Runs the program's handlers on the test thread and answers the windows they open.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Handles window messages until done() holds (at most a minute).
        /// </summary>
        public static void Pump(Func<bool> done)
        {
            // A one-minute deadline keeps a condition that never holds from hanging the test run.
            DateTime end = DateTime.Now.AddMinutes(1);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                // Processing messages here lets BackgroundWorker completion events and Invoke
                // calls reach the UI thread while the test waits.
                Application.DoEvents();
                // The short sleep keeps the loop from spinning the CPU between checks.
                Thread.Sleep(10);
            }
            // One last pass handles the messages posted just as done() became true, such as a
            // completion handler's updates.
            Application.DoEvents();
        }

        /// <summary>
        /// Runs action; while it runs, each message box that opens is read and closed (or
        /// answered with the button named by reply), and each other window is handed to answer
        /// on its own thread. Returns the message boxes' texts.
        /// </summary>
        public static List<string> Run(Action action, Action<Form> answer = null, string reply = null)
        {
            // Message-box texts, in the order the boxes were seen.
            List<string> messages = new List<string>();
            // Seeded with the forms already open, so the wizard and any window open before the
            // action are never answered.
            HashSet<Form> handled = new HashSet<Form>(OpenForms());
            bool running = true;
            Thread watcher = new Thread(delegate ()
            {
                // Polls every 50 ms until the action returns.
                while (running)
                {
                    Thread.Sleep(50);
                    foreach (Form form in OpenForms())
                    {
                        // Skips hidden windows, windows already handed out, and any window whose
                        // type is exactly Form.
                        if (!form.Visible || handled.Contains(form) || form.GetType() == typeof(Form))
                            continue;
                        // The form is marked before its reply is posted, so a later poll does not
                        // hand it out a second time.
                        handled.Add(form);
                        Form shown = form;
                        // BeginInvoke posts the reply to the thread that owns the form. A modal
                        // dialog handles messages on that thread while the action waits inside
                        // ShowDialog, so the reply runs there and the watcher keeps polling.
                        shown.BeginInvoke((MethodInvoker)delegate
                        {
                            // A message box is recognized by its type name, and its text is read
                            // from a private field of that type.
                            if (shown.GetType().Name == "MessageBoxForm")
                            {
                                lock (messages)
                                    messages.Add(Private.Get<string>(shown, "msgbox_text"));
                                // When reply is null, or no button carries that text, Find returns
                                // null and the box is closed instead.
                                Button button = Find<Button>(shown, reply);
                                if (button != null)
                                    button.PerformClick();
                                else
                                    shown.Close();
                            }
                            else if (answer != null)
                                answer(shown);
                        });
                    }
                }
            });
            // A background thread cannot keep the test process alive if it is still running.
            watcher.IsBackground = true;
            watcher.Start();
            try
            {
                action();
            }
            finally
            {
                // The finally block stops the watcher even when the action throws. Join waits for
                // the watcher's current poll to end before the texts are returned.
                running = false;
                watcher.Join();
            }
            return messages;
        }

        /// <summary>
        /// Presses a dialog's button.
        /// </summary>
        public static void Press(Form dialog, string text)
        {
            // If the dialog has no button with this text, Find returns null and the click fails
            // with a NullReferenceException.
            Find<Button>(dialog, text).PerformClick();
        }

        /// <summary>
        /// Answers an open file dialog with the given files.
        /// </summary>
        public static void Open(FileDialog dialog, params string[] files)
        {
            // These fields are private instance fields declared on FileDialog itself, so they are
            // looked up on that type and not on the dialog's runtime type.
            const BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic;
            ComboBox name = (ComboBox)typeof(FileDialog).GetField("fileNameComboBox", All).GetValue(dialog);
            // Several files are typed as a quoted, space-separated list. For example, a.zip and
            // b.zip become "a.zip" "b.zip", and the open button is then pressed as a user would.
            name.Text = files.Length == 1 ? files[0] : "\"" + string.Join("\" \"", files) + "\"";
            ((Button)typeof(FileDialog).GetField("openSaveButton", All).GetValue(dialog)).PerformClick();
        }

        /// <summary>
        /// Searches depth-first in Controls order, nested containers included, and returns the
        /// first match. A null text matches only a control whose Text is null.
        /// </summary>
        public static T Find<T>(Control parent, string text) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T && control.Text == text)
                    return (T)control;
                T inner = Find<T>(control, text);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        static List<Form> OpenForms()
        {
            // Enumerating Application.OpenForms throws InvalidOperationException when a window
            // opens or closes during the loop, so the copy is retried until it completes once.
            while (true)
            {
                try
                {
                    List<Form> forms = new List<Form>();
                    foreach (Form form in Application.OpenForms)
                        forms.Add(form);
                    return forms;
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
    }

    /// <summary>
    /// Mail archives for the tests: folders Inbox, Inbox/Sub and Sent, four messages, the first
    /// of them with an attachment.
    /// </summary>
    static class Mail
    {
        /// <summary>
        /// Each call gives a new, empty folder under a shared temporary parent. The tests delete it
        /// when they are done.
        /// </summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "QuadeRio.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Builds a multipart MIME message with an HTML body and, when attachment is not null, a
        /// plain-text attachment part with that file name. A null cc leaves out the Cc header.
        /// </summary>
        public static string Message(string subject, string from, string to, string cc, string body, string attachment)
        {
            StringBuilder text = new StringBuilder();
            text.Append("From: " + from + "\r\nTo: " + to + "\r\n");
            if (cc != null)
                text.Append("Cc: " + cc + "\r\n");
            // The date is fixed, so every message carries the same Date header.
            text.Append("Subject: " + subject + "\r\nDate: Tue, 05 Mar 2024 09:15:00 +0000\r\nMIME-Version: 1.0\r\n");
            text.Append("Content-Type: multipart/mixed; boundary=\"part\"\r\n\r\n");
            text.Append("--part\r\nContent-Type: text/html; charset=utf-8\r\n\r\n<p>" + body + "</p>\r\n");
            if (attachment != null)
            {
                text.Append("--part\r\nContent-Type: text/plain; name=\"" + attachment + "\"\r\n");
                text.Append("Content-Disposition: attachment; filename=\"" + attachment + "\"\r\n\r\nattached notes\r\n");
            }
            // The closing boundary ends the multipart body in both cases.
            return text.Append("--part--\r\n").ToString();
        }

        /// <summary>
        /// Writes the test archive (a ZIP file, whatever the name) and returns its path.
        /// </summary>
        public static string Archive(string folder, string name)
        {
            return Archive(folder, name, new Dictionary<string, string>
            {
                { "Inbox/", null },
                { "Inbox/first.eml", Message("Hello Bob", "Alice <alice@example.com>", "Bob <bob@example.com>", "Carol <carol@example.com>", "First body", "notes.txt") },
                { "Inbox/second.eml", Message("Second mail", "dave@example.com", "bob@example.com", null, "Second body", null) },
                { "Inbox/Sub/", null },
                { "Inbox/Sub/deep.eml", Message("Deep one", "erin@example.com", "bob@example.com", null, "Deep body", null) },
                { "Sent/", null },
                { "Sent/sent.eml", Message("Sent item", "bob@example.com", "alice@example.com", null, "Sent body", null) },
            });
        }

        /// <summary>
        /// Writes each key as a ZIP entry. A key ending in "/" with a null value becomes a folder
        /// entry, and a null value writes no content.
        /// </summary>
        public static string Archive(string folder, string name, Dictionary<string, string> entries)
        {
            string path = Path.Combine(folder, name);
            // Disposing the archive also closes the file stream, which completes the ZIP file
            // before its path is returned.
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, string> entry in entries)
                {
                    ZipArchiveEntry zipEntry = zip.CreateEntry(entry.Key);
                    if (entry.Value != null)
                        using (StreamWriter writer = new StreamWriter(zipEntry.Open()))
                            writer.Write(entry.Value);
                }
            }
            return path;
        }
    }
}

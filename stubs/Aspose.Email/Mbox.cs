// Stand-in for Aspose.Email (a paid library, not used here): the mbox writer this program calls.
// Messages are written as MIME by MimeKit and framed here in the mboxrd form.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email.Mail;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
    /// <summary>
    /// Writes messages to an mbox file: each starts with a "From " line, and a ">" goes before
    /// every line of it that reads "From " after any number of ">".
    /// </summary>
    public class MboxrdStorageWriter : IDisposable
    {
        static readonly Encoding Bytes = Encoding.GetEncoding(28591);
        readonly StreamWriter writer;

        public MboxrdStorageWriter(string path, bool append)
        {
            writer = new StreamWriter(path, append, Bytes);
            writer.NewLine = "\n";
        }

        public void WriteMessage(MailMessage message)
        {
            MailboxAddress sender = message.Mime.From.Mailboxes.FirstOrDefault();
            DateTime date = message.Mime.Date == DateTimeOffset.MinValue ? DateTime.Now : message.Date;
            writer.WriteLine("From " + (sender == null ? "MAILER-DAEMON" : sender.Address) + " " + date.ToString("ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture));
            using (MemoryStream stream = new MemoryStream())
            {
                FormatOptions options = FormatOptions.Default.Clone();
                options.NewLineFormat = NewLineFormat.Unix;
                message.Mime.WriteTo(options, stream);
                foreach (string line in Bytes.GetString(stream.ToArray()).TrimEnd('\n').Split('\n'))
                    writer.WriteLine(line.TrimStart('>').StartsWith("From ") ? ">" + line : line);
            }
            writer.WriteLine();
        }

        public void Dispose()
        {
            writer.Dispose();
        }
    }
}

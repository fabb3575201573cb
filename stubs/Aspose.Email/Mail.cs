// Stand-in for Aspose.Email (a paid library, not used here): the Aspose.Email.Mail types this
// program calls, and only their called members. Messages are read and written with MimeKit;
// MSG files are turned into MIME with MsgKit first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MimeKit;

namespace Aspose.Email.Mail
{
    public class MailMessage
    {
        internal readonly MimeMessage Mime;

        public MailMessage() : this(new MimeMessage())
        {
        }

        internal MailMessage(MimeMessage mime)
        {
            Mime = mime;
            Attachments = new AttachmentCollection(this);
        }

        /// <summary>
        /// Loads an EML file, or an MSG file (told apart by the compound file signature).
        /// </summary>
        public static MailMessage Load(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            MemoryStream stream = new MemoryStream(data);
            if (data.Length > 8 && data[0] == 0xD0 && data[1] == 0xCF && data[2] == 0x11 && data[3] == 0xE0)
            {
                MemoryStream eml = new MemoryStream();
                MsgKit.Converter.ConvertMsgToEml(stream, eml);
                stream = new MemoryStream(eml.ToArray());
            }
            return new MailMessage(MimeMessage.Load(stream));
        }

        public string Subject
        {
            get { return Mime.Subject ?? string.Empty; }
            set { Mime.Subject = value; }
        }

        /// <summary>
        /// From and To are strings in this stub, unlike Aspose.Email, where From is a MailAddress
        /// and To a MailAddressCollection; here a value that does not parse as addresses leaves the
        /// list empty.
        /// </summary>
        public string From
        {
            get { return Mime.From.ToString(); }
            set { SetAddresses(Mime.From, value); }
        }

        public string To
        {
            get { return Mime.To.ToString(); }
            set { SetAddresses(Mime.To, value); }
        }

        public DateTime Date
        {
            get { return Mime.Date.DateTime; }
            set { Mime.Date = value; }
        }

        public AttachmentCollection Attachments { get; private set; }

        public void AddAttachment(Attachment attachment)
        {
            Attachments.Add(attachment);
        }

        /// <summary>
        /// Writes the message as EML.
        /// </summary>
        public void Save(string path)
        {
            Mime.WriteTo(path);
        }

        static void SetAddresses(InternetAddressList list, string value)
        {
            list.Clear();
            InternetAddressList parsed;
            if (!string.IsNullOrEmpty(value) && InternetAddressList.TryParse(value, out parsed))
                list.AddRange(parsed);
        }
    }

    public class Attachment
    {
        internal readonly MimePart Part;

        public Attachment(string path)
        {
            Part = new MimePart(MimeTypes.GetMimeType(path))
            {
                Content = new MimeContent(new MemoryStream(File.ReadAllBytes(path))),
                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                ContentTransferEncoding = ContentEncoding.Base64,
                FileName = Path.GetFileName(path)
            };
        }

        internal Attachment(MimePart part)
        {
            Part = part;
        }

        public string Name
        {
            get { return Part.FileName; }
        }
    }

    /// <summary>
    /// The attachments of a message, kept in its MIME tree: adding one turns the body into a
    /// multipart/mixed that holds the old body and the new part.
    /// </summary>
    public class AttachmentCollection : IEnumerable<Attachment>
    {
        readonly MailMessage message;

        internal AttachmentCollection(MailMessage message)
        {
            this.message = message;
        }

        public int Count
        {
            get { return List().Count; }
        }

        public void Add(Attachment attachment)
        {
            MimeMessage mime = message.Mime;
            Multipart mixed = mime.Body as Multipart;
            if (mixed == null || mixed.ContentType.MediaSubtype != "mixed")
            {
                mixed = new Multipart("mixed");
                if (mime.Body != null)
                    mixed.Add(mime.Body);
                mime.Body = mixed;
            }
            mixed.Add(attachment.Part);
        }

        public IEnumerator<Attachment> GetEnumerator()
        {
            return List().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        List<Attachment> List()
        {
            List<Attachment> list = new List<Attachment>();
            foreach (MimeEntity entity in message.Mime.Attachments)
            {
                MimePart part = entity as MimePart;
                if (part != null)
                    list.Add(new Attachment(part));
            }
            return list;
        }
    }

    /// <summary>
    /// The first event of an iCalendar (.ics) file, read with a small parser of its own.
    /// </summary>
    public class Appointment
    {
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Returns null when the file holds no VEVENT.
        /// </summary>
        public static Appointment Load(string path)
        {
            Appointment appointment = null;
            foreach (ContentLine line in ContentLine.Read(File.ReadAllText(path)))
            {
                if (line.Name == "BEGIN" && line.Value.ToUpperInvariant() == "VEVENT" && appointment == null)
                    appointment = new Appointment();
                else if (line.Name == "END" && line.Value.ToUpperInvariant() == "VEVENT" && appointment != null)
                    break;
                else if (appointment == null)
                    continue;
                else if (line.Name == "SUMMARY")
                    appointment.Summary = line.Text;
                else if (line.Name == "DESCRIPTION")
                    appointment.Description = line.Text;
                else if (line.Name == "LOCATION")
                    appointment.Location = line.Text;
                else if (line.Name == "DTSTART")
                    appointment.StartDate = ParseDate(line.Value);
                else if (line.Name == "DTEND")
                    appointment.EndDate = ParseDate(line.Value);
            }
            return appointment;
        }

        /// <summary>
        /// Reads 20240105, 20240105T093000 and 20240105T093000Z (UTC, turned into local time).
        /// </summary>
        static DateTime ParseDate(string value)
        {
            string[] formats = { "yyyyMMdd'T'HHmmss", "yyyyMMdd'T'HHmm", "yyyyMMdd" };
            bool utc = value.EndsWith("Z", StringComparison.OrdinalIgnoreCase);
            DateTime date = DateTime.ParseExact(value.TrimEnd('Z', 'z'), formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
            return utc ? DateTime.SpecifyKind(date, DateTimeKind.Utc).ToLocalTime() : date;
        }
    }

    /// <summary>
    /// One unfolded "NAME;PARAMS:VALUE" line of a vCard or iCalendar file (RFC 6350, RFC 5545).
    /// </summary>
    internal class ContentLine
    {
        public string Name;
        public string Parameters;
        public string Value;

        /// <summary>
        /// The value with its backslash escapes undone.
        /// </summary>
        public string Text
        {
            get
            {
                return Value.Replace("\\n", "\n").Replace("\\N", "\n").Replace("\\,", ",").Replace("\\;", ";").Replace("\\\\", "\\");
            }
        }

        public static List<ContentLine> Read(string text)
        {
            List<ContentLine> lines = new List<ContentLine>();
            string unfolded = text.Replace("\r\n", "\n").Replace("\n ", "").Replace("\n\t", "");
            foreach (string raw in unfolded.Split('\n'))
            {
                int colon = raw.IndexOf(':');
                if (colon <= 0)
                    continue;
                string head = raw.Substring(0, colon);
                int semicolon = head.IndexOf(';');
                ContentLine line = new ContentLine();
                line.Name = (semicolon == -1 ? head : head.Substring(0, semicolon)).Trim().ToUpperInvariant();
                int dot = line.Name.IndexOf('.');
                if (dot != -1)
                    line.Name = line.Name.Substring(dot + 1);
                line.Parameters = semicolon == -1 ? string.Empty : head.Substring(semicolon + 1).ToUpperInvariant();
                line.Value = raw.Substring(colon + 1).TrimEnd('\r');
                lines.Add(line);
            }
            return lines;
        }
    }
}

// Stand-in for Aspose.Email (a paid library, not used here): the Aspose.Email.Outlook types this
// program calls, and only their called members. MSG files are written with MsgKit; vCard files
// are read with a small parser of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email.Mail;
using MimeKit;

namespace Aspose.Email.Outlook
{
    public class MapiConversionOptions
    {
        public static MapiConversionOptions UnicodeFormat
        {
            get { return new MapiConversionOptions(); }
        }
    }

    /// <summary>
    /// The Outlook view of a loaded message.
    /// </summary>
    public class MapiMessage
    {
        readonly MimeMessage mime;

        MapiMessage(MailMessage message)
        {
            mime = message.Mime;
            // Each attachment keeps only its name here. An Aspose.Email MapiAttachment also
            // carries the attachment's content.
            Attachments = new List<MapiAttachment>();
            foreach (Attachment attachment in message.Attachments)
                Attachments.Add(new MapiAttachment { LongFileName = attachment.Name });
        }

        /// <summary>
        /// The options argument is ignored in this stub. In Aspose.Email, UnicodeFormat makes the
        /// message store its string properties as Unicode.
        /// </summary>
        public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options)
        {
            return new MapiMessage(message);
        }

        public string Subject
        {
            get { return mime.Subject ?? string.Empty; }
        }

        public string DisplayTo
        {
            get { return DisplayNames(mime.To); }
        }

        public string DisplayCc
        {
            get { return DisplayNames(mime.Cc); }
        }

        public string SenderEmailAddress
        {
            get
            {
                MailboxAddress sender = mime.From.Mailboxes.FirstOrDefault();
                return sender == null ? string.Empty : sender.Address;
            }
        }

        /// <summary>
        /// The HTML body, or the text body turned into HTML when there is no HTML part.
        /// </summary>
        public string BodyHtml
        {
            get
            {
                if (mime.HtmlBody != null)
                    return mime.HtmlBody;
                return new MimeKit.Text.TextToHtml().Convert(mime.TextBody ?? string.Empty);
            }
        }

        public List<MapiAttachment> Attachments { get; private set; }

        /// <summary>
        /// Writes the message as an Outlook MSG file.
        /// </summary>
        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
                Save(stream);
        }

        public void Save(Stream stream)
        {
            using (MemoryStream eml = new MemoryStream())
            {
                mime.WriteTo(eml);
                eml.Position = 0;
                MsgKit.Converter.ConvertEmlToMsg(eml, stream);
            }
        }

        static string DisplayNames(InternetAddressList list)
        {
            return string.Join("; ", list.Mailboxes.Select(m => string.IsNullOrEmpty(m.Name) ? m.Address : m.Name));
        }
    }

    public class MapiAttachment
    {
        public string LongFileName { get; set; }
    }

    public enum MapiTaskStatus
    {
        NotStarted = 0,
        InProgress = 1,
        Complete = 2,
        Completed = Complete,
        Waiting = 3,
        WaitingOnOthers = Waiting,
        Deferred = 4
    }

    public class MapiTask
    {
        public MapiTask(string subject, string body, DateTime startDate, DateTime dueDate)
        {
            Subject = subject;
            Body = body;
            StartDate = startDate;
            DueDate = dueDate;
            Status = MapiTaskStatus.NotStarted;
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime DueDate { get; set; }
        public MapiTaskStatus Status { get; set; }
        public DateTime ReminderTime { get; set; }
        public DateTime LastUpdate { get; set; }
        public int PercentComplete { get; set; }

        /// <summary>
        /// Writes the task as an Outlook MSG file.
        /// </summary>
        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
                Save(stream);
        }

        /// <summary>
        /// ReminderTime and LastUpdate are never written by this stub, though Aspose.Email saves
        /// them with the task.
        /// </summary>
        public void Save(Stream stream)
        {
            using (MsgKit.Task task = new MsgKit.Task(new MsgKit.Sender(string.Empty, string.Empty), Subject ?? string.Empty))
            {
                task.BodyText = Body;
                task.StartDate = StartDate;
                task.DueDate = DueDate;
                task.PercentageComplete = PercentComplete / 100.0;
                task.Status = (MsgKit.Enums.TaskStatus)Enum.Parse(typeof(MsgKit.Enums.TaskStatus), Status == MapiTaskStatus.Complete ? "Completed" : Status.ToString());
                task.Save(stream);
            }
        }
    }

    public class MapiCalendarTimeZone
    {
        public MapiCalendarTimeZone(TimeZoneInfo timeZone)
        {
            TimeZone = timeZone;
        }

        public TimeZoneInfo TimeZone { get; private set; }
    }

    public class MapiCalendarRecurrence
    {
        /// <summary>
        /// Null for a single event.
        /// </summary>
        public object RecurrencePattern { get; set; }
    }

    public class MapiCalendar
    {
        public MapiCalendar(string location, string subject, string body, DateTime startDate, DateTime endDate)
        {
            Location = location;
            Subject = subject;
            Body = body;
            StartDate = startDate;
            EndDate = endDate;
            Recurrence = new MapiCalendarRecurrence();
        }

        public string Location { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public MapiCalendarTimeZone StartDateTimeZone { get; set; }
        public MapiCalendarRecurrence Recurrence { get; private set; }
    }

    public enum ContactSaveFormat
    {
        VCard = 1,
        Msg = 2
    }

    public class MapiContactNamePropertySet
    {
        public string DisplayName { get; set; }
    }

    public class MapiContactProfessionalPropertySet
    {
        public string CompanyName { get; set; }
        public string Title { get; set; }
    }

    public class MapiContactElectronicAddress
    {
        public string EmailAddress { get; set; }
        public string FaxNumber { get; set; }
    }

    public class MapiContactElectronicAddressPropertySet
    {
        public MapiContactElectronicAddress Email1 { get; set; }
        public MapiContactElectronicAddress Email2 { get; set; }
        public MapiContactElectronicAddress Email3 { get; set; }
        public MapiContactElectronicAddress BusinessFax { get; set; }
    }

    public class MapiContactPersonalInfoPropertySet
    {
        public string BusinessHomePage { get; set; }
    }

    public class MapiContactPhysicalAddress
    {
        public string Address { get; set; }
    }

    public class MapiContactPhysicalAddressPropertySet
    {
        public MapiContactPhysicalAddress WorkAddress { get; set; }
        public MapiContactPhysicalAddress HomeAddress { get; set; }
    }

    public class MapiContactTelephonePropertySet
    {
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
    }

    /// <summary>
    /// A contact read from the first vCard of a file. Fields the card lacks stay null.
    /// </summary>
    public class MapiContact
    {
        public MapiContact()
        {
            NameInfo = new MapiContactNamePropertySet();
            ProfessionalInfo = new MapiContactProfessionalPropertySet();
            ElectronicAddresses = new MapiContactElectronicAddressPropertySet();
            PersonalInfo = new MapiContactPersonalInfoPropertySet();
            PhysicalAddresses = new MapiContactPhysicalAddressPropertySet();
            Telephones = new MapiContactTelephonePropertySet();
        }

        public MapiContactNamePropertySet NameInfo { get; private set; }
        public MapiContactProfessionalPropertySet ProfessionalInfo { get; private set; }
        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; private set; }
        public MapiContactPersonalInfoPropertySet PersonalInfo { get; private set; }
        public MapiContactPhysicalAddressPropertySet PhysicalAddresses { get; private set; }
        public MapiContactTelephonePropertySet Telephones { get; private set; }

        public static MapiContact FromVCard(string path)
        {
            return FromVCard(path, Encoding.UTF8);
        }

        public static MapiContact FromVCard(string path, Encoding encoding)
        {
            MapiContact contact = new MapiContact();
            string givenName = null, familyName = null;
            foreach (ContentLine line in ContentLine.Read(File.ReadAllText(path, encoding)))
            {
                if (line.Name == "END")
                    break;
                string[] types = line.Parameters.Split(';', ',', '=');
                if (line.Name == "FN")
                    contact.NameInfo.DisplayName = line.Text;
                else if (line.Name == "N")
                {
                    string[] parts = line.Value.Split(';');
                    familyName = parts[0];
                    givenName = parts.Length > 1 ? parts[1] : null;
                }
                else if (line.Name == "ORG")
                    contact.ProfessionalInfo.CompanyName = line.Value.Split(';')[0];
                else if (line.Name == "TITLE")
                    contact.ProfessionalInfo.Title = line.Text;
                else if (line.Name == "URL")
                    contact.PersonalInfo.BusinessHomePage = line.Value;
                else if (line.Name == "EMAIL")
                {
                    MapiContactElectronicAddressPropertySet emails = contact.ElectronicAddresses;
                    MapiContactElectronicAddress email = new MapiContactElectronicAddress { EmailAddress = line.Value };
                    if (emails.Email1 == null) emails.Email1 = email;
                    else if (emails.Email2 == null) emails.Email2 = email;
                    else if (emails.Email3 == null) emails.Email3 = email;
                }
                else if (line.Name == "ADR")
                {
                    string address = string.Join(", ", line.Value.Split(';').Where(p => p.Trim().Length > 0));
                    MapiContactPhysicalAddress physical = new MapiContactPhysicalAddress { Address = address };
                    if (types.Contains("WORK")) contact.PhysicalAddresses.WorkAddress = physical;
                    else contact.PhysicalAddresses.HomeAddress = physical;
                }
                else if (line.Name == "TEL")
                {
                    MapiContactTelephonePropertySet phones = contact.Telephones;
                    if (types.Contains("FAX"))
                        contact.ElectronicAddresses.BusinessFax = new MapiContactElectronicAddress { FaxNumber = line.Value };
                    else if (types.Contains("CELL"))
                        phones.MobileTelephoneNumber = line.Value;
                    else if (types.Contains("WORK"))
                    {
                        if (phones.BusinessTelephoneNumber == null) phones.BusinessTelephoneNumber = line.Value;
                        else phones.Business2TelephoneNumber = line.Value;
                    }
                    else if (phones.HomeTelephoneNumber == null) phones.HomeTelephoneNumber = line.Value;
                    else phones.Home2TelephoneNumber = line.Value;
                }
            }
            if (contact.NameInfo.DisplayName == null && (givenName != null || familyName != null))
                contact.NameInfo.DisplayName = ((givenName ?? string.Empty) + " " + (familyName ?? string.Empty)).Trim();
            return contact;
        }

        /// <summary>
        /// Writes the contact as an Outlook MSG file (the only format this stand-in writes).
        /// </summary>
        public void Save(string path, ContactSaveFormat format)
        {
            // Aspose.Email also saves a contact as a vCard. This stub rejects every format but Msg
            // with NotSupportedException.
            if (format != ContactSaveFormat.Msg)
                throw new NotSupportedException(format.ToString());
            using (MsgKit.Contact contact = new MsgKit.Contact(new MsgKit.Sender(string.Empty, string.Empty), NameInfo.DisplayName ?? string.Empty))
            {
                // Only the display name, company, title, up to three e-mail addresses and the
                // mobile number reach the MSG. The addresses, other phones, fax and home page that
                // FromVCard fills are dropped, unlike Aspose.Email, which saves all of them.
                contact.CompanyMain = new MsgKit.ContactCompanyMain { Name = ProfessionalInfo.CompanyName };
                contact.Title = ProfessionalInfo.Title;
                MapiContactElectronicAddressPropertySet emails = ElectronicAddresses;
                if (emails.Email1 != null) contact.Email1 = new MsgKit.Address(emails.Email1.EmailAddress, NameInfo.DisplayName);
                if (emails.Email2 != null) contact.Email2 = new MsgKit.Address(emails.Email2.EmailAddress, NameInfo.DisplayName);
                if (emails.Email3 != null) contact.Email3 = new MsgKit.Address(emails.Email3.EmailAddress, NameInfo.DisplayName);
                contact.MobileTelephoneNumber = Telephones.MobileTelephoneNumber;
                contact.Save(path);
            }
        }
    }
}

// Stand-in for Aspose.Email, which is not served here: messages are read with MsgReader, written as MSG
// with MsgKit and as EML with MimeKit (the RTF body turned into HTML by RtfPipe). No served package writes
// Outlook's PST: PersonalStorage writes one compound file (OpenMcdf) with one stream a message, as MSG.
using System;
using System.Collections.Generic;
using System.IO;
using MimeKit;

namespace Aspose.Email
{
    public class SaveOptions
    {
        public static readonly SaveOptions DefaultEml = new SaveOptions();
        public static readonly SaveOptions DefaultMsgUnicode = new SaveOptions();
    }

    public class MailMessage
    {
        internal Mapi.MapiMessage Message;

        public DateTime Date { get; set; }
        public string From { get; set; }

        public static MailMessage Load(string strPath)
        {
            // Reads only an MSG file and keeps only its subject and RTF body; From and Date stay
            // unset, though Aspose.Email's Load fills them from the message.
            return new MailMessage { Message = Mapi.MapiMessage.FromFile(strPath) };
        }

        public void Save(string strPath, SaveOptions options)
        {
            // Any other SaveOptions gives EML with only sender, date, subject and an HTML body,
            // dropping the recipients and attachments that Aspose.Email keeps.
            if (options == SaveOptions.DefaultMsgUnicode)
            {
                Mapi.MapiMessage.FromMailMessage(this).Save(strPath);
                return;
            }
            MimeMessage message = new MimeMessage();
            if (!string.IsNullOrEmpty(From))
                message.From.Add(MailboxAddress.Parse(From));
            message.Date = Date;
            message.Subject = Message.Subject;
            message.Body = new TextPart("html") { Text = RtfPipe.Rtf.ToHtml(Message.BodyRtf) };
            message.WriteTo(strPath);
        }
    }
}

namespace Aspose.Email.Mapi
{
    public enum MapiMessageFlags
    {
        MSGFLAG_SUBMIT = 4
    }

    public class MapiMessage
    {
        private string strFrom;
        private DateTime? dateSent;
        private bool blnDraft;

        public string BodyRtf { get; set; }
        public string Subject { get; set; }

        public static MapiMessage FromFile(string strPath)
        {
            using (MsgReader.Outlook.Storage.Message message = new MsgReader.Outlook.Storage.Message(strPath))
                return new MapiMessage { Subject = message.Subject, BodyRtf = message.BodyRtf };
        }

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            return new MapiMessage { Subject = message.Message.Subject, BodyRtf = message.Message.BodyRtf, strFrom = message.From, dateSent = message.Date };
        }

        public void SetMessageFlags(MapiMessageFlags flags)
        {
            blnDraft = flags.HasFlag(MapiMessageFlags.MSGFLAG_SUBMIT);
        }

        public void Save(string strPath)
        {
            using (FileStream stream = File.Create(strPath))
                Save(stream);
        }

        internal void Save(Stream stream)
        {
            using (MsgKit.Email email = new MsgKit.Email(new MsgKit.Sender(strFrom ?? "", strFrom ?? ""), Subject ?? "", blnDraft))
            {
                email.BodyRtf = BodyRtf;
                email.SentOn = dateSent;
                email.Save(stream);
            }
        }
    }
}

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public class FolderInfo
    {
        internal readonly List<Mapi.MapiMessage> Messages = new List<Mapi.MapiMessage>();

        public void AddMessage(Mapi.MapiMessage message)
        {
            Messages.Add(message);
        }
    }

    public class PersonalStorage : IDisposable
    {
        private string strPath;

        public FolderInfo RootFolder { get; } = new FolderInfo();

        public static PersonalStorage Create(string strPath, FileFormatVersion version)
        {
            // The version is ignored and nothing is written until Dispose saves all added
            // messages, unlike Aspose.Email, which creates the file here.
            return new PersonalStorage { strPath = strPath };
        }

        public void Dispose()
        {
            using (OpenMcdf.RootStorage root = OpenMcdf.RootStorage.Create(strPath))
            {
                for (int i = 0; i < RootFolder.Messages.Count; i++)
                {
                    using (OpenMcdf.CfbStream stream = root.CreateStream("Message" + (i + 1)))
                        RootFolder.Messages[i].Save(stream);
                }
            }
        }
    }
}

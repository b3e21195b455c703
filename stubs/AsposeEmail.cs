// Stand-in for Aspose.Email, which is not served here.
using System;

namespace Aspose.Email
{
    public class SaveOptions
    {
        public static readonly SaveOptions DefaultEml = new SaveOptions();
        public static readonly SaveOptions DefaultMsgUnicode = new SaveOptions();
    }

    public class MailMessage
    {
        public DateTime Date { get; set; }
        public string From { get; set; }

        public static MailMessage Load(string strPath)
        {
            throw new NotImplementedException();
        }

        public void Save(string strPath, SaveOptions options)
        {
            throw new NotImplementedException();
        }
    }
}

namespace Aspose.Email.Mapi
{
    public enum MapiMessageFlags
    {
        MSGFLAG_SUBMIT
    }

    public class MapiMessage
    {
        public string BodyRtf { get; set; }
        public string Subject { get; set; }

        public static MapiMessage FromFile(string strPath)
        {
            throw new NotImplementedException();
        }

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            throw new NotImplementedException();
        }

        public void SetMessageFlags(MapiMessageFlags flags)
        {
        }

        public void Save(string strPath)
        {
            throw new NotImplementedException();
        }
    }
}

namespace Aspose.Email.Storage.Pst
{
    public class FolderInfo
    {
        public void AddMessage(Aspose.Email.Mapi.MapiMessage message)
        {
            throw new NotImplementedException();
        }
    }
}

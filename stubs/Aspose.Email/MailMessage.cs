// Stand-in for Aspose.Email's MailMessage, EmlLoadOptions and SaveOptions: messages are parsed
// and written with MimeKit, and converted to Outlook .msg with MsgKit.
using System;
using System.IO;
using System.Text;
using MimeKit;
using MimeKit.Text;

namespace Aspose.Email
{
    public class EmlLoadOptions
    {
    }

    public class SaveOptions
    {
        public static readonly SaveOptions DefaultEml = new SaveOptions((message, path) => message.WriteTo(path));
        public static readonly SaveOptions DefaultMsg = new SaveOptions(SaveMsg);
        public static readonly SaveOptions DefaultMhtml = new SaveOptions(SaveMhtml);

        internal readonly Action<MimeMessage, string> Save;

        private SaveOptions(Action<MimeMessage, string> save)
        {
            Save = save;
        }

        private static void SaveMsg(MimeMessage message, string path)
        {
            using (MemoryStream eml = new MemoryStream())
            using (FileStream msg = File.Create(path))
            {
                message.WriteTo(eml);
                eml.Position = 0;
                MsgKit.Converter.ConvertEmlToMsg(eml, msg);
            }
        }

        /// <summary>
        /// One text/html document with the message's From, To, Subject and Date; a message with
        /// no HTML body gets its text body converted to HTML.
        /// </summary>
        private static void SaveMhtml(MimeMessage message, string path)
        {
            MimeMessage document = new MimeMessage();
            document.From.AddRange(message.From);
            document.To.AddRange(message.To);
            document.Subject = message.Subject;
            document.Date = message.Date;
            document.Body = new TextPart(TextFormat.Html)
            {
                Text = message.HtmlBody ?? new TextToHtml().Convert(message.TextBody ?? string.Empty)
            };
            document.WriteTo(path);
        }
    }

    public class MailMessage
    {
        internal readonly MimeMessage Mime;

        private MailMessage(MimeMessage mime)
        {
            Mime = mime;
        }

        /// <summary>
        /// The options argument is ignored in this stub. In Aspose.Email, load options change how
        /// the message file is read; here MimeKit parses the file the same way whatever they hold.
        /// </summary>
        public static MailMessage Load(string path, EmlLoadOptions options)
        {
            return new MailMessage(MimeMessage.Load(path));
        }

        public string HtmlBody
        {
            get { return Mime.HtmlBody ?? string.Empty; }
        }

        /// <summary>
        /// The HTML body's text without its tags.
        /// </summary>
        public string HtmlBodyText
        {
            get
            {
                StringBuilder text = new StringBuilder();
                HtmlTokenizer tokenizer = new HtmlTokenizer(new StringReader(HtmlBody));
                HtmlToken token;
                while (tokenizer.ReadNextToken(out token))
                {
                    if (token.Kind == HtmlTokenKind.Data)
                    {
                        text.Append(((HtmlDataToken)token).Data);
                    }
                }
                return text.ToString();
            }
        }

        public string Body
        {
            get { return Mime.TextBody ?? string.Empty; }
        }

        public void Save(string path, SaveOptions options)
        {
            options.Save(Mime, path);
        }
    }
}

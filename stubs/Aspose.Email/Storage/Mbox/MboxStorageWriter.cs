// Stand-in for Aspose.Email's mbox writers: MboxrdStorageWriter writes mboxrd files itself, with
// each message as MimeKit writes it.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
    public abstract class MboxStorageWriter : IDisposable
    {
        public abstract void WriteMessage(MailMessage message);

        public abstract void Dispose();
    }

    public class MboxrdStorageWriter : MboxStorageWriter
    {
        // Latin-1 maps each byte to one character, so the message's bytes pass through unchanged.
        private static readonly Encoding Bytes = Encoding.GetEncoding("iso-8859-1");
        private readonly FileStream file;

        /// <summary>
        /// Creates the file, or with append adds to the end of an existing one.
        /// </summary>
        public MboxrdStorageWriter(string path, bool append)
        {
            file = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        /// <summary>
        /// Appends a "From " line with the sender and date, then the message with one more '>'
        /// before each line that matches ^>*From , and flushes it to disk.
        /// </summary>
        public override void WriteMessage(MailMessage message)
        {
            MimeMessage mime = message.Mime;
            MailboxAddress sender = mime.From.Mailboxes.FirstOrDefault();
            FormatOptions options = FormatOptions.Default.Clone();
            options.NewLineFormat = NewLineFormat.Unix;

            using (MemoryStream body = new MemoryStream())
            {
                mime.WriteTo(options, body);
                string text = Regex.Replace(Bytes.GetString(body.ToArray()), "^(>*From )", ">$1", RegexOptions.Multiline);
                if (text.EndsWith("\n") == false)
                {
                    text += "\n";
                }
                string from = "From " + (sender == null ? "MAILER-DAEMON" : sender.Address) + " " +
                    mime.Date.UtcDateTime.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "\n";
                byte[] entry = Bytes.GetBytes(from + text + "\n");
                file.Write(entry, 0, entry.Length);
            }
            file.Flush(true);
        }

        public override void Dispose()
        {
            file.Dispose();
        }
    }
}

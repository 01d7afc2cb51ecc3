// Stand-in for Aspose.Email's MapiMessage: the message as the PST stand-in lists it.
namespace Aspose.Email.Mapi
{
    public class MapiMessage
    {
        internal readonly MailMessage Message;

        private MapiMessage(MailMessage message)
        {
            Message = message;
        }

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            return new MapiMessage(message);
        }
    }

    /// <summary>
    /// A contact or an appointment, as a PST folder takes it.
    /// </summary>
    public interface IMapiMessageItem
    {
    }
}

// Stand-in for Aspose.Email's MapiCalendar: an appointment saved as an iCalendar file written here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Aspose.Email.Calendar;

namespace Aspose.Email.Mapi
{
    public class MapiCalendar : IMapiMessageItem
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Writes a VCALENDAR with one VEVENT; the times are written as they are, without a zone.
        /// </summary>
        public void Save(string path, AppointmentSaveFormat format)
        {
            // The format argument is ignored here and an iCalendar file is always written, unlike
            // Aspose.Email's MapiCalendar, which saves in the format it is given.
            List<string> lines = new List<string> { "BEGIN:VCALENDAR", "VERSION:2.0", "PRODID:-//TgzToPstConvertor//Aspose.Email stand-in//EN", "BEGIN:VEVENT" };
            lines.Add("UID:" + Guid.NewGuid());
            lines.Add("DTSTAMP:" + CardText.IcsTime(DateTime.UtcNow) + "Z");
            CardText.Add(lines, "SUMMARY", Subject);
            CardText.Add(lines, "DESCRIPTION", Body);
            lines.Add("DTSTART:" + CardText.IcsTime(StartDate));
            lines.Add("DTEND:" + CardText.IcsTime(EndDate));
            lines.Add("END:VEVENT");
            lines.Add("END:VCALENDAR");
            CardText.Save(path, lines);
        }
    }

    /// <summary>
    /// The text rules that vCard and iCalendar share.
    /// </summary>
    internal static class CardText
    {
        public static string Escape(string value)
        {
            return (value ?? string.Empty).Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
        }

        public static void Add(List<string> lines, string name, string value)
        {
            if (string.IsNullOrEmpty(value) == false)
            {
                lines.Add(name + ":" + Escape(value));
            }
        }

        public static string IcsTime(DateTime time)
        {
            return time.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
        }

        public static void Save(string path, List<string> lines)
        {
            File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n", new UTF8Encoding(false));
        }
    }
}

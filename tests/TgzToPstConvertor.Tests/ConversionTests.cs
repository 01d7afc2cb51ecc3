/*
 * Builds a small export on disk, sets Program's static fields as Main and Create Now set them, and
 * runs the form's conversion for each output type. Each test then checks the files written and
 * every text that txtCount showed. xUnit makes a new instance for each test, so each test gets its
 * own random output path and a fresh export. The fixture holds four files under the Inbox tree,
 * one Calendar .meta file and one Contacts .meta file, and the expected count lists follow from
 * those numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace TgzToPstConvertor.Tests
{
    /// <summary>
    /// Runs the form's own StartCreating on a small export, with Program's fields set as Main and
    /// Create Now set them.
    /// </summary>
    public class ConversionTests
    {
        /// <summary>
        /// This path is not created here. The pst and single-mbox tests add an extension and use it
        /// as a file name, and the other tests use it as the output folder.
        /// </summary>
        private readonly string output = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// Writes one key and its value in the bencode length:text form; for example, Meta("desc",
        /// "Bring The Slides") gives 4:desc16:Bring The Slides.
        /// </summary>
        private static string Meta(string key, string value)
        {
            return key.Length + ":" + key + value.Length + ":" + value;
        }

        private static string WriteExport()
        {
            string top = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(top, "Inbox", "Sub"));
            Directory.CreateDirectory(Path.Combine(top, "Calendar"));
            Directory.CreateDirectory(Path.Combine(top, "Contacts"));
            File.WriteAllText(Path.Combine(top, "Inbox", "a.eml"), "From: Alice Smith <alice@example.com>\nTo: bob@example.com\n" +
                "Subject: Quarterly Report\nDate: Mon, 05 Jan 2026 09:30:00 +0000\nContent-Type: text/html\n\n<p>Hello <b>Bob</b></p>\nFrom the desk of Alice\n");
            File.WriteAllText(Path.Combine(top, "Inbox", "Sub", "b.eml"), "From: carol@example.com\nTo: bob@example.com\n" +
                "Subject: Lunch Plans\nDate: Tue, 06 Jan 2026 12:00:00 +0000\n\nShall we meet at noon?\n");
            // Sorted among the others, bad.eml comes before Sub and z.emlx after it.
            File.WriteAllText(Path.Combine(top, "Inbox", "bad.eml"), string.Empty);
            File.WriteAllText(Path.Combine(top, "Inbox", "z.emlx"), "From: dave@example.com\nSubject: Zebra Notes\n\nStripes\n");
            // The st and et values carry a TZID prefix. The pst and ics tests expect that prefix
            // to be gone, with 10:00 and 11:30 kept as written.
            File.WriteAllText(Path.Combine(top, "Calendar", "ev.meta"), "{\"subject\":\"Team Meeting\",\"metadata\":\"d" + Meta("desc", "Bring The Slides") +
                Meta("st", "TZID=Europe/X:20260105T100000") + Meta("et", "TZID=Europe/X:20260105T113000") + "ee\",\"x\":1}");
            // The key fld maps to a nested dictionary that holds the five contact fields the pst
            // and vcf tests look for. After it comes the key v with the integer 10.
            File.WriteAllText(Path.Combine(top, "Contacts", "c.meta"), "{\"metadata\":\"d3:fldd" + Meta("fullname", "Alice Smith") + Meta("email", "alice@example.com") +
                Meta("homestreet", "1 Main Street") + Meta("homephone", "555-0123") + Meta("workfax", "555-0199") + "e1:vi10ee\"}");
            return top + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Converts a new export and gives every text that txtCount showed.
        /// </summary>
        private List<string> Convert(string outputType, string outputLocation, string mboxType = "multiple")
        {
            // Program's fields are static and shared by every test. xUnit runs the tests of one
            // class one after another, so the tests do not race on these fields.
            Program.TopFolder = WriteExport();
            // A new list is made here, where Main uses AddRange, so the folders of an earlier
            // test's export are not converted again.
            Program.arrSelectedFolders = new ArrayList(Directory.GetDirectories(Program.TopFolder));
            Program.outputType = outputType;
            Program.outputLocation = outputLocation;
            Program.MBoxType = mboxType;

            List<string> counts = new List<string>();
            using (ConvertFormEML form = new ConvertFormEML())
            {
                // txtCount and StartCreating are private. If either is renamed, GetField or
                // GetMethod returns null and every test fails with a NullReferenceException rather
                // than an assertion.
                TextBox txtCount = (TextBox)typeof(ConvertFormEML).GetField("txtCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                txtCount.TextChanged += (sender, e) => counts.Add(txtCount.Text);
                // The whole conversion runs synchronously on the test thread. An exception thrown
                // inside it reaches the test wrapped in a TargetInvocationException.
                typeof(ConvertFormEML).GetMethod("StartCreating", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
            }
            return counts;
        }

        private string Read(params string[] path)
        {
            return File.ReadAllText(Path.Combine(output, Path.Combine(path)));
        }

        [Fact]
        public void PstListsMessagesAppointmentsAndContactsInTheirFolders()
        {
            string pst = output + ".pst";
            List<string> counts = Convert("pst", pst);

            // StreamWriter.WriteLine ends each line with Environment.NewLine, which is \r\n on
            // Windows. The carriage returns are removed so the listing matches the \n in the
            // expected texts.
            string listing = File.ReadAllText(pst).Replace("\r", "");
            Assert.Contains("Inbox\n    Message: Quarterly Report", listing);
            Assert.Contains("Message: Lunch Plans", listing);
            Assert.Contains("Calendar\n    Appointment: Team Meeting | Start: 2026-01-05T10:00:00 | End: 2026-01-05T11:30:00", listing);
            Assert.Contains("Contacts\n    Contact: Alice Smith | E-mail: alice@example.com", listing);
            Assert.Contains("Message: Zebra Notes", listing);
            // Six counts: the four files under Inbox, the empty bad.eml among them, plus the
            // appointment and the contact.
            Assert.Equal(new[] { "Processed 1 messages", "Processed 2 messages", "Processed 3 messages", "Processed 4 messages", "Processed 5 messages",
                "Processed 6 messages", "Pst Successfully Created." }, counts);
        }

        [Theory]
        [InlineData("eml", "Subject: Quarterly Report")]
        [InlineData("emlx", "Subject: Quarterly Report")]
        [InlineData("html", "<p>Hello <b>Bob</b></p>")]
        [InlineData("mhtml", "Content-Type: text/html")]
        [InlineData("msg", "Quarterly Report")]
        public void MessageFilesMirrorTheFolderTree(string outputType, string expected)
        {
            List<string> counts = Convert(outputType, output);

            // A .msg file is binary and stores its strings as UTF-16, so only a Unicode read finds
            // the subject in it.
            Encoding encoding = outputType == "msg" ? Encoding.Unicode : Encoding.UTF8;
            Assert.Contains(expected, File.ReadAllText(Path.Combine(output, "Inbox", "a." + outputType), encoding));
            Assert.True(File.Exists(Path.Combine(output, "Inbox", "Sub", "b." + outputType)));
            Assert.True(File.Exists(Path.Combine(output, "Inbox", "z." + outputType)));
            Assert.False(Directory.Exists(Path.Combine(output, "Calendar")));
            // Four counts, one for each file under Inbox. Calendar and Contacts add no count when
            // the output is a message format.
            Assert.Equal(new[] { "Processed 1 messages", "Processed 2 messages", "Processed 3 messages", "Processed 4 messages", "Required Files Successfully Created." }, counts);
        }

        [Fact]
        public void VCardKeepsTheContactsCaseAndPhones()
        {
            List<string> counts = Convert("vcf", output);

            string vcard = Read("Contacts", "c.vcf");
            Assert.Contains("FN:Alice Smith", vcard);
            Assert.Contains("ADR;TYPE=HOME:;;1 Main Street;", vcard);
            Assert.Contains("TEL;TYPE=HOME,VOICE:555-0123", vcard);
            Assert.Contains("TEL;TYPE=WORK,FAX:555-0199", vcard);
            Assert.Equal(new[] { "Processed 1 messages", "Required Files Successfully Created." }, counts);
        }

        [Fact]
        public void IcsHoldsTheAppointment()
        {
            List<string> counts = Convert("ics", output);

            string ics = Read("Calendar", "ev.ics");
            Assert.Contains("SUMMARY:Team Meeting", ics);
            Assert.Contains("DESCRIPTION:Bring The Slides", ics);
            Assert.Contains("DTSTART:20260105T100000", ics);
            Assert.Contains("DTEND:20260105T113000", ics);
            Assert.Equal(new[] { "Processed 1 messages", "Required Files Successfully Created." }, counts);
        }

        [Fact]
        public void MultipleMboxWritesAnInboxInEachFolder()
        {
            Convert("mbox", output);

            string inbox = Read("Inbox", "inbox.mbox");
            // Traced from WriteExport: the sender is alice's address and the Date is 09:30:00
            // +0000, which is formatted in UTC as ddd MMM dd HH:mm:ss yyyy.
            Assert.StartsWith("From alice@example.com Mon Jan 05 09:30:00 2026\n", inbox);
            // The body line "From the desk of Alice" begins with "From ", so the mboxrd writer
            // quotes it with one '>'.
            Assert.Contains("\n>From the desk of Alice\n", inbox);
            // b.eml sits in Inbox/Sub, so it goes to that folder's own inbox.mbox, while z.emlx,
            // which is in Inbox, is written to Inbox's file.
            Assert.DoesNotContain("Lunch Plans", inbox);
            Assert.Contains("Subject: Zebra Notes", inbox);
            Assert.Contains("Subject: Lunch Plans", Read("Inbox", "Sub", "inbox.mbox"));
        }

        [Fact]
        public void SingleMboxHoldsEveryMessage()
        {
            // The file chosen in the save dialog may already exist; the dialog asks to replace it.
            string mbox = output + ".mbox";
            File.WriteAllText(mbox, "old");
            List<string> counts = Convert("mbox", mbox, "single");

            string text = File.ReadAllText(mbox);
            Assert.Contains("Subject: Quarterly Report", text);
            Assert.Contains("Subject: Lunch Plans", text);
            Assert.Contains("Subject: Zebra Notes", text);
            Assert.Equal(new[] { "Processed 1 messages", "Processed 2 messages", "Processed 3 messages", "Processed 4 messages", "Required Files Successfully Created." }, counts);
        }

        [Fact]
        public void GetBetweenStringTakesTheFirstStartAndTheNextEnd()
        {
            // In a[b]c[d], the [ is at index 1, so the text starts at index 2. The next ] is at
            // index 3, which gives Substring(2, 1), that is "b".
            Assert.Equal("b", Program.getBetweenString("a[b]c[d]", "[", "]"));
            Assert.Equal(string.Empty, Program.getBetweenString("a[b", "[", "]"));
            // A ] with no [ before it also gives an empty string, because the start is looked for
            // first.
            Assert.Equal(string.Empty, Program.getBetweenString("a]b", "[", "]"));
        }
    }
}
